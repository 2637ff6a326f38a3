/*
 * Plain SQLite row describing an area: a fee, the store it belongs to, an on/off status, height
 * and width, a layout prefix and a sort position. The string AreaID is its primary key.
 */
using SQLite;

namespace SolroNia.Model
{
    public class Area
    {
        [PrimaryKey]
        public string AreaID { get; set; }

        public string AreaCode { get; set; }

        public string AreaName { get; set; }

        public decimal AreaFee { get; set; }

        public string StoreID { get; set; }

        public string Description { get; set; }

        public bool Status { get; set; }

        public int Height { get; set; }

        public int Width { get; set; }

        public string LayoutPrefix { get; set; }

        public int AreaOrder { get; set; }
    }
}
