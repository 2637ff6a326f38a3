// Stand-in for Syncfusion's LoadMoreIndicator (package not served here): the busy indicator the
// app puts into SfListView.LoadMoreTemplate; an ActivityIndicator, so IsRunning binds as usual.
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public class LoadMoreIndicator : ActivityIndicator
    {
    }
}
