// Stand-in for the enums of Syncfusion's SfListView (package not served here), with the members
// the app names (plus the default value where the app sets another one).
namespace Syncfusion.ListView.XForms
{
    public enum SelectionMode
    {
        None,
        Single,
        Multiple
    }

    public enum TouchGesture
    {
        Tap
    }

    public enum AutoFitMode
    {
        None
    }

    public enum LoadMoreOption
    {
        None,
        Auto
    }

    public enum Orientation
    {
        Vertical,
        Horizontal
    }

    public enum ScrollState
    {
        Idle,
        Dragging
    }

    public enum ScrollToPosition
    {
        MakeVisible
    }
}
