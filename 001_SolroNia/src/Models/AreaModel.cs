/*
 * Describes one dining area with its fee, size, layout prefix, sort order and the tables it
 * contains. The full constructor sets every scalar property. The empty constructor leaves all of
 * them at their defaults.
 */
using System.Collections.Generic;

namespace SolroNia.Models
{
    public class AreaModel
    {
        public string AreaID { get; set; }
        public string AreaCode { get; set; }
        public string AreaName { get; set; }
        public decimal AreaFee { get; set; }
        public string StoreID { get; set; }
        public string Description { get; set; }
        public bool Status { get; set; }
        public short Height { get; set; }
        public short Width { get; set; }
        public string LayoutPrefix { get; set; }
        public int AreaOrder { get; set; }
        /// <summary>
        /// Neither constructor creates this list, so it stays null until one is assigned. Set a
        /// list before adding tables.
        /// </summary>
        public List<TableModel> ListTables { get; set; }

        /// <summary>
        /// Height and Width are short, so they are limited to -32768 to 32767. ListTables is not a
        /// parameter and must be set afterwards.
        /// </summary>
        public AreaModel(string areaID, string areaCode, string areaName, decimal areaFee, string storeID, string description, bool status, short height, short width, string layoutPrefix, int areaOrder)
        {
            AreaID = areaID;
            AreaCode = areaCode;
            AreaName = areaName;
            AreaFee = areaFee;
            StoreID = storeID;
            Description = description;
            Status = status;
            Height = height;
            Width = width;
            LayoutPrefix = layoutPrefix;
            AreaOrder = areaOrder;
        }
        public AreaModel() { }
    }
}
