/*
 * Lists the kinds of UI element, from switch buttons and dropdowns to list views.
 */
namespace SolroNia.Models
{
    public enum ElementType
    {
        SWITCHBUTTON,
        DROPDOWN,
        LABEL,
        INPUT,
        INPUTEDITOR,
        POPUP,
        LISTVIEW
    }
}
