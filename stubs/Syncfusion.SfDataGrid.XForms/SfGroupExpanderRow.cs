// Stand-in for the group-expander row type the app tests items against (package not served
// here). The stand-in grid does not group, so it never produces one.
namespace Syncfusion.SfDataGrid.XForms
{
    public class SfGroupExpanderRow
    {
        internal SfGroupExpanderRow()
        {
        }
    }
}
