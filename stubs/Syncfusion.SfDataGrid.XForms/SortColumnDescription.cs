// Stand-in for Syncfusion's SortColumnDescription (package not served here): SfDataGrid orders
// its rows by the named item property, ascending or descending.
using System.ComponentModel;

namespace Syncfusion.SfDataGrid.XForms
{
    public class SortColumnDescription
    {
        public string ColumnName { get; set; }

        public ListSortDirection SortDirection { get; set; }
    }
}
