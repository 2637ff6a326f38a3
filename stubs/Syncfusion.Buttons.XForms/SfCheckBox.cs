// Stand-in for Syncfusion's SfCheckBox (package not served here): a ToggleButton whose tap
// flips IsChecked between checked and unchecked (an indeterminate null becomes checked), then
// raises Clicked and runs Command like any SfButton. Written from how the app calls it.
namespace Syncfusion.XForms.Buttons
{
    public class SfCheckBox : ToggleButton
    {
        private protected override void OnTapped()
        {
            if (!IsEnabled)
            {
                return;
            }
            SetCheckedFromTap(IsChecked != true);
            base.OnTapped();
        }
    }
}
