/*
 * Builds the per-item action template for the sales page: a vertical stack holding a red "Hold"
 * label and a blue "Send" label. Each label's visibility comes from the item's Status through a
 * converter, and a tap runs a command on the page's view model, passing the tapped item. The
 * labels are registered by name in a scope local to each generated layout.
 */
using SolroNia.Converters;
using FormsControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SolroNia.Views
{
    public partial class SalesView : ContentPage, IAnimationPage
    {
        private DataTemplate CreateItemActionTemplate()
        {
            // The factory lambda runs once per realized item, so every item gets its own labels,
            // gesture recognizers and name scope.
            return new DataTemplate(() =>
            {
                var itemLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The whole action stack is hidden unless the item's IsItemGroup is true, whatever
                // the converters return for the labels.
                itemLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsItemGroup"));

                var lable_Hold = new Label
                {
                    Text = "Hold",
                    FontSize = 20,
                    TextColor = Color.White,
                    BackgroundColor = Color.Red,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                lable_Hold.SetBinding(VisualElement.IsVisibleProperty, new Binding("Status", converter: new HoldItemVisibleConverter()));
                var holdTap = new TapGestureRecognizer();
                // The source is the page, so the path resolves against the page's BindingContext
                // rather than the item's. The command itself lives on the page-level view model.
                holdTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.HoldItemCommand", source: this));
                // Path "." passes the item bound to this template instance as the command
                // parameter.
                holdTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                lable_Hold.GestureRecognizers.Add(holdTap);
                itemLayout.Children.Add(lable_Hold);

                var lable_Send = new Label
                {
                    Text = "Send",
                    FontSize = 20,
                    TextColor = Color.White,
                    BackgroundColor = Color.FromHex("#1278A6"),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                lable_Send.SetBinding(VisualElement.IsVisibleProperty, new Binding("Status", converter: new SendItemVisibleConverter()));
                var sendTap = new TapGestureRecognizer();
                sendTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SendItemCommand", source: this));
                sendTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                lable_Send.GestureRecognizers.Add(sendTap);
                itemLayout.Children.Add(lable_Send);

                // A fresh scope per layout keeps the two names unique within each item, so
                // repeated items never clash when registering them.
                var nameScope = new NameScope();
                NameScope.SetNameScope(itemLayout, nameScope);
                ((INameScope)nameScope).RegisterName("lable_Hold", lable_Hold);
                lable_Hold.StyleId = "lable_Hold";
                ((INameScope)nameScope).RegisterName("lable_Send", lable_Send);
                lable_Send.StyleId = "lable_Send";

                return itemLayout;
            });
        }
    }
}
