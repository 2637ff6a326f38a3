/*
 * Holds a license check result: nullable return and action codes, key, message, remaining days,
 * store, expiry date and a detail list that may be null.
 */
using System.Collections.Generic;

namespace SolroNia.Model.Class.License
{
    public class ClsBrarolioLicense
    {
        public int? ReturnCode { get; set; }
        public string Key { get; set; }
        public string Message { get; set; }
        public int? ActionCode { get; set; }
        public int? CountDays { get; set; }
        public string StoreID { get; set; }
        public System.DateTime? DateExpried { get; set; }
        public List<string> Details { get; set; }
    }
}
