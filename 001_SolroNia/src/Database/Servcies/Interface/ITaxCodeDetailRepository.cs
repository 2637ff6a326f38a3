/*
 * Declares disposable CRUD access to TaxCodeDetail records. Like the employee repository, its get
 * and delete methods take an int ID where most siblings use a string.
 */
using System;
using System.Collections.Generic;
using SolroNia.Model;


namespace SolroNia.Database.Servcies.Interface
{
    public interface ITaxCodeDetailRepository:IDisposable
    {
        List<TaxCodeDetail> GetAllTaxCodeDetailsData();
        TaxCodeDetail GetTaxCodeDetailData(int TaxCodeDetailID);
        void DeleteAllTaxCodeDetails();
        void DeleteTaxCodeDetail(int TaxCodeDetailID);
        void InsertTaxCodeDetail(TaxCodeDetail TaxCodeDetail);
        void UpdateTaxCodeDetail(TaxCodeDetail TaxCodeDetail);
    }
}
