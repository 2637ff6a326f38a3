// Stand-in for the selection mode of Syncfusion's SfDataGrid (package not served here); the app
// only sets None.
namespace Syncfusion.SfDataGrid.XForms
{
    public enum DataGridSelectionMode
    {
        None
    }
}
