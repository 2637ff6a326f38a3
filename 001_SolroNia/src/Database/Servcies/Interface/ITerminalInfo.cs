/*
 * Declares disposable CRUD access to TerminalInfo records keyed by a string ID. Unlike its sibling
 * interfaces it is internal, so only this assembly can reference it.
 */
using System;
using System.Collections.Generic;
using SolroNia.Model;


namespace SolroNia.Database.Servcies.Interface
{

    internal interface ITerminalInfo:IDisposable
    {
        List<TerminalInfo> GetAllTerminalInfosData();
        TerminalInfo GetTerminalInfoData(string TerminalInfoID);
        void DeleteAllTerminalInfos();
        void DeleteTerminalInfo(string TerminalInfoID);
        void InsertTerminalInfo(TerminalInfo TerminalInfo);
        void UpdateTerminalInfo(TerminalInfo TerminalInfo);
    }
}
