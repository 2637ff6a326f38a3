// Stand-in for Syncfusion's GridLayout (package not served here): set as SfListView.LayoutManager,
// it lays the items out in SpanCount columns instead of one line.
namespace Syncfusion.ListView.XForms
{
    public class GridLayout
    {
        public int SpanCount { get; set; } = 2;
    }
}
