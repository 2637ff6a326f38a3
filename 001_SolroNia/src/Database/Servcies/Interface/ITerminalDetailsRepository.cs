/*
 * Declares disposable CRUD access to TerminalDetails records keyed by a string ID. The plural
 * members add s to the type name, as in GetAllTerminalDetailssData and DeleteAllTerminalDetailss.
 */
using System;
using System.Collections.Generic;
using SolroNia.Model;


namespace SolroNia.Database.Servcies.Interface
{
    public interface ITerminalDetailsRepository:IDisposable
    {
        List<TerminalDetails> GetAllTerminalDetailssData();
        TerminalDetails GetTerminalDetailsData(string TerminalDetailsID);
        void DeleteAllTerminalDetailss();
        void DeleteTerminalDetails(string TerminalDetailsID);
        void InsertTerminalDetails(TerminalDetails TerminalDetails);
        void UpdateTerminalDetails(TerminalDetails TerminalDetails);
    }
}
