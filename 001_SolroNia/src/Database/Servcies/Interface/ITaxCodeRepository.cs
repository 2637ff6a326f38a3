/*
 * Declares disposable CRUD access to TaxCode records keyed by a string ID, covering read, insert,
 * update and delete.
 */
using System;
using System.Collections.Generic;
using SolroNia.Model;


namespace SolroNia.Database.Servcies.Interface
{
    public interface ITaxCodeRepository:IDisposable
    {
        List<TaxCode> GetAllTaxCodesData();
        TaxCode GetTaxCodeData(string TaxCodeID);
        void DeleteAllTaxCodes();
        void DeleteTaxCode(string TaxCodeID);
        void InsertTaxCode(TaxCode TaxCode);
        void UpdateTaxCode(TaxCode TaxCode);
    }
}
