// Stand-in for Syncfusion's data-grid columns (package not served here). GridColumn is the common
// base that SfDataGrid.Columns holds: a header text and the item property (MappingName) the column
// shows. GridTextColumn shows that property as text; GridTemplateColumn shows its CellTemplate.
// Each cell view gets the row's item as BindingContext. Written from how the app calls them.
using Xamarin.Forms;

namespace Syncfusion.SfDataGrid.XForms
{
    public abstract class GridColumn : BindableObject
    {
        public string HeaderText { get; set; }

        public string MappingName { get; set; }

        // The view of this column's cell in the row of the given item.
        internal virtual View CreateCellView(object item)
        {
            var label = new Label { BindingContext = item };
            if (!string.IsNullOrEmpty(MappingName))
            {
                label.SetBinding(Label.TextProperty, MappingName);
            }
            return label;
        }

        private protected static View FromTemplate(DataTemplate template, object item)
        {
            if (template is DataTemplateSelector selector)
            {
                template = selector.SelectTemplate(item, null);
            }
            object content = template.CreateContent();
            View view = content as View;
            if (content is ViewCell cell)
            {
                view = cell.View;
                cell.View = null;
            }
            view = view ?? new ContentView();
            view.BindingContext = item;
            return view;
        }
    }

    public class GridTextColumn : GridColumn
    {
    }

    public class GridTemplateColumn : GridColumn
    {
        public DataTemplate CellTemplate { get; set; }

        internal override View CreateCellView(object item)
        {
            return CellTemplate != null ? FromTemplate(CellTemplate, item) : base.CreateCellView(item);
        }
    }
}
