/*
 * Payment terminal record keyed by TerminalDetailID, naming its merchant, IP address, serial
 * number and workstation, with creation and last-modified timestamps and an inline tip flag.
 */
using System;
using SQLite;

namespace SolroNia.Model
{
    public class TerminalDetails
    {
        [PrimaryKey]
        public string TerminalDetailID { get; set; }

        public string MerchantID { get; set; }

        public string TerminalIPAddress { get; set; }

        public string SerialNumber { get; set; }

        public DateTime DateCreated { get; set; }

        public DateTime LastDateModify { get; set; }

        public bool IsUseTipInline { get; set; }

        public string Company { get; set; }

        public string WorkstationName { get; set; }

        public string WorkstationID { get; set; }
    }
}
