/*
 * Flattened row that combines a time category with one of its details, keyed by KeyID, with
 * TimeCategoryID and TimeCategoryDetailID kept as separate plain columns.
 */
using SQLite;

namespace SolroNia.Model
{
    public class TimeCategoryAndDetail
    {
        [PrimaryKey]
        public string KeyID { get; set; }

        public string TimeCategoryID { get; set; }

        public string TimeCategoryName { get; set; }
        /// <summary>
        /// Every flag, hour, minute and Enable value here is nullable, so a stored null stays
        /// distinct from false or zero.
        /// </summary>
        public bool? M2 { get; set; }
        public bool? T3 { get; set; }
        public bool? W4 { get; set; }
        public bool? T5 { get; set; }
        public bool? F6 { get; set; }
        public bool? S7 { get; set; }
        public bool? S8 { get; set; }
        public int? FromHour { get; set; }
        public int? FromMinute { get; set; }
        public int? ToHour { get; set; }
        public int? ToMinute { get; set; }

        public int? Enable { get; set; }

        public string TimeCategoryDetailID { get; set; }
        public int? DepartmentID { get; set; }
    }
}
