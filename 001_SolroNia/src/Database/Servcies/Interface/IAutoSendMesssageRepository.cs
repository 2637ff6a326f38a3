/*
 * Declares the same set as its sibling repositories for AutoSendMesssage records keyed by a string
 * ID: get one, get all, insert, update, delete one and delete all. It extends IDisposable.
 */
using System;
using System.Collections.Generic;
using SolroNia.Model;


namespace SolroNia.Database.Servcies.Interface
{
    public interface IAutoSendMesssageRepository:IDisposable
    {
        List<AutoSendMesssage> GetAllAutoSendMesssagesData();
        AutoSendMesssage GetAutoSendMesssageData(string AutoSendMesssageID);
        void DeleteAllAutoSendMesssages();
        void DeleteAutoSendMesssage(string AutoSendMesssageID);
        void InsertAutoSendMesssage(AutoSendMesssage AutoSendMesssage);
        void UpdateAutoSendMesssage(AutoSendMesssage AutoSendMesssage);
    }
}
