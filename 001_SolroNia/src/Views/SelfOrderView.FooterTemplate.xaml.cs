/*
 * Builds the list footer in code as an invisible spacer cell whose height follows the list's
 * HeightFooterListItems value, so the list keeps empty space after its last item.
 */
using FormsControls.Base;
using Xamarin.Forms;

namespace SolroNia.Views
{
    public partial class SelfOrderView : ContentPage, IAnimationPage
    {
        private sealed class FooterTemplateLoader
        {
            internal object[] parentValues;
            internal SelfOrderView root;

            /// <summary>
            /// Makes a new cell on each call, and root must be set first because the binding source
            /// is looked up on it.
            /// </summary>
            internal object LoadDataTemplate()
            {
                ViewCell footerCell = new ViewCell();
                StackLayout stackLayout = new StackLayout();
                stackLayout.VerticalOptions = LayoutOptions.Fill;
                // The height comes from the named ListViewItem element's BindingContext, not the
                // cell's own context.
                stackLayout.SetBinding(VisualElement.HeightRequestProperty, new Binding("BindingContext.HeightFooterListItems", source: root.FindByName("ListViewItem")));
                stackLayout.BackgroundColor = Color.Transparent;
                Label label = new Label();
                label.Text = "Footer";
                label.TextColor = Color.Transparent;
                label.VerticalOptions = LayoutOptions.Fill;
                stackLayout.Children.Add(label);
                footerCell.View = stackLayout;
                return footerCell;
            }
        }

        private sealed partial class TemplateLoader
        {
            internal object[] parentValues;
            internal SelfOrderView root;
        }
    }
}
