// Stand-in for Syncfusion's SfListViewHelper (package not served here): hands out the
// VisualContainer and the ExtendedScrollView of an SfListView; the app calls these both as
// extension methods and as static methods.
namespace Syncfusion.ListView.XForms.Control.Helpers
{
    public static class SfListViewHelper
    {
        public static VisualContainer GetVisualContainer(this SfListView listView)
        {
            return listView.VisualContainer;
        }

        public static ExtendedScrollView GetScrollView(this SfListView listView)
        {
            return listView.ScrollView;
        }
    }
}
