using SQLite;

namespace SolroNia.Model
{
    /// <summary>
    /// Cached dining table (RootModel.Tables): name, area, floor-plan place and shape.
    /// </summary>
    public class Table
    {
        [PrimaryKey]
        public string TableID { get; set; }

        public string TableName { get; set; }

        /// <summary>
        /// The name without the area's layout prefix, used for sorting and on the floor plan.
        /// </summary>
        public string TableNameNoPrefix { get; set; }

        public string AreaID { get; set; }

        /// <summary>
        /// Stored in floor-plan pixels; the loader divides them by 68 into cells.
        /// </summary>
        public int PositionX { get; set; }

        public int PositionY { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>
        /// Picture file name; "TableCircle.png" is a round table.
        /// </summary>
        public string Picture { get; set; }
    }
}
