/*
 * Builds, in code, the footer a list shows for loading more items: one grid holding a styled label
 * and a load-more activity indicator. Both children take their state from the IsBusy property of
 * the element named "ListViewItem", so that element's busy flag decides which child is visible.
 * The method returns the grid typed as object.
 */
namespace SolroNia.Views
{
    using SolroNia.Converters;
    using Xamarin.Forms;
    using Syncfusion.ListView.XForms;
    using FormsControls.Base;

    public partial class  SelfOrderView : ContentPage, IAnimationPage
    {
        private object CreateLoadMoreView()
        {
            // The element is looked up by its XAML name so each binding below can use it as an
            // explicit source instead of the BindingContext.
            var listViewItem = this.FindByName<object>("ListViewItem");

            // The grid has no row or column definitions, so both children share one cell and
            // overlap.
            var grid = new Grid();

            var lblLoadMoreIndicator = new Label();
            lblLoadMoreIndicator.SetValue (View.MarginProperty, new Thickness(0, 10, 0, 55));
            lblLoadMoreIndicator.SetValue (Label.TextProperty, "");
            lblLoadMoreIndicator.SetValue (Label.FontSizeProperty, new FontSizeConverter().ConvertFromInvariantString("Medium"));
            lblLoadMoreIndicator.SetValue (Label.TextColorProperty, Color.Blue);
            lblLoadMoreIndicator.SetValue (Label.FontAttributesProperty, new FontAttributesConverter().ConvertFromInvariantString("Italic"));
            lblLoadMoreIndicator.SetValue (Label.TextDecorationsProperty, new TextDecorationConverter().ConvertFromInvariantString("Underline"));
            lblLoadMoreIndicator.SetValue (View.HorizontalOptionsProperty, LayoutOptions.CenterAndExpand);
            lblLoadMoreIndicator.SetValue (Label.HorizontalTextAlignmentProperty, new TextAlignmentConverter().ConvertFromInvariantString("Center"));
            lblLoadMoreIndicator.SetValue (Label.VerticalTextAlignmentProperty, new TextAlignmentConverter().ConvertFromInvariantString("Center"));
            // Unlike the indicator's bindings, this visibility binding passes IsBusy through
            // CheckBoolNoVisibleConverter.
            lblLoadMoreIndicator.SetBinding (VisualElement.IsVisibleProperty, new Binding("IsBusy", converter: new CheckBoolNoVisibleConverter(), source: listViewItem));
            grid.Children.Add (lblLoadMoreIndicator);

            var loadMoreIndicatorListView = new LoadMoreIndicator();
            // Running and visibility are both bound to IsBusy, so the indicator spins only while
            // it is shown.
            loadMoreIndicatorListView.SetBinding (ActivityIndicator.IsRunningProperty, new Binding("IsBusy", source: listViewItem));
            loadMoreIndicatorListView.SetBinding (VisualElement.IsVisibleProperty, new Binding("IsBusy", source: listViewItem));
            loadMoreIndicatorListView.SetValue (View.VerticalOptionsProperty, LayoutOptions.Center);
            grid.Children.Add (loadMoreIndicatorListView);

            return grid;
        }
    }
}
