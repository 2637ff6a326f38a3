// Stand-in for Syncfusion's ExtendedScrollView (package not served here): the ScrollView inside an
// SfListView that holds its rows; the app listens to its Scrolled event.
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms.Control
{
    public class ExtendedScrollView : ScrollView
    {
        internal ExtendedScrollView()
        {
        }
    }
}
