// Stand-in for Syncfusion's ValueEventArgs (package not served here): the arguments of a numeric
// text box's value change. The app names the type only as a handler parameter and reads nothing
// from it.
using System;

namespace Syncfusion.SfNumericTextBox.XForms
{
    public class ValueEventArgs : EventArgs
    {
        internal ValueEventArgs()
        {
        }
    }
}
