// Stand-in for Syncfusion's SfRadioButton (package not served here): a ToggleButton shown with a
// round mark; a tap checks it (a checked one stays checked), then raises Clicked and runs
// Command like any SfButton. Written from how the app calls it.
namespace Syncfusion.XForms.Buttons
{
    public class SfRadioButton : ToggleButton
    {
        private protected override string MarkFor(bool? isChecked)
        {
            return isChecked == true ? "(o)" : "( )";
        }

        private protected override void OnTapped()
        {
            if (!IsEnabled)
            {
                return;
            }
            if (IsChecked != true)
            {
                SetCheckedFromTap(true);
            }
            base.OnTapped();
        }
    }
}
