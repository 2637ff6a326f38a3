/*
 * Declares disposable CRUD access to TimeCategoryAndDetail records keyed by a string ID. Here the
 * read-all method is GetAllTimeCategoryAndDetailData without a trailing s, while the bulk delete
 * is DeleteAllTimeCategoryAndDetails.
 */
using System;
using System.Collections.Generic;
using SolroNia.Model;


namespace SolroNia.Database.Servcies.Interface
{
    public interface ITimeCategoryAndDetailRepository:IDisposable
    {
        List<TimeCategoryAndDetail> GetAllTimeCategoryAndDetailData();
        TimeCategoryAndDetail GetTimeCategoryAndDetailData(string TimeCategoryAndDetailID);
        void DeleteAllTimeCategoryAndDetails();
        void DeleteTimeCategoryAndDetail(string TimeCategoryAndDetailID);
        void InsertTimeCategoryAndDetail(TimeCategoryAndDetail TimeCategoryAndDetail);
        void UpdateTimeCategoryAndDetail(TimeCategoryAndDetail TimeCategoryAndDetail);
    }
}
