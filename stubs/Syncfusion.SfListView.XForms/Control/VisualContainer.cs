// Stand-in for Syncfusion's VisualContainer (package not served here): what
// SfListViewHelper.GetVisualContainer hands out for an SfListView; it gives the list's lines.
using Syncfusion.GridCommon.ScrollAxis;

namespace Syncfusion.ListView.XForms.Control
{
    public class VisualContainer
    {
        internal VisualContainer()
        {
            ScrollRows = new ScrollAxisBase();
        }

        public ScrollAxisBase ScrollRows { get; }
    }
}
