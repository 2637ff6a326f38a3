/*
 * Declares disposable CRUD access to TaxAuthority records keyed by a string ID, with reads of one
 * or all records, insert, update, single delete and delete-all.
 */
using System;
using System.Collections.Generic;
using SolroNia.Model;


namespace SolroNia.Database.Servcies.Interface
{
    public interface ITaxAuthorityRepository:IDisposable
    {
        List<TaxAuthority> GetAllTaxAuthoritysData();
        TaxAuthority GetTaxAuthorityData(string TaxAuthorityID);
        void DeleteAllTaxAuthoritys();
        void DeleteTaxAuthority(string TaxAuthorityID);
        void InsertTaxAuthority(TaxAuthority TaxAuthority);
        void UpdateTaxAuthority(TaxAuthority TaxAuthority);
    }
}
