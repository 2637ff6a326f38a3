// Stand-in for Syncfusion's StateChangedEventArgs (package not served here): the arguments of
// ToggleButton.StateChanged. The app names the type in a handler and reads nothing from it.
using System;

namespace Syncfusion.XForms.Buttons
{
    public class StateChangedEventArgs : EventArgs
    {
        internal StateChangedEventArgs()
        {
        }
    }
}
