// Stand-in for Syncfusion's LabelStyle (package not served here): the font size that
// SfTextInputLayout gives its hint or error Label.
namespace Syncfusion.XForms.TextInputLayout
{
    public class LabelStyle
    {
        public double FontSize { get; set; }
    }
}
