// Stand-in for Syncfusion's ContainerType (package not served here): the look of an
// SfTextInputLayout; the app uses Filled and None.
namespace Syncfusion.XForms.TextInputLayout
{
    public enum ContainerType
    {
        Filled,
        None
    }
}
