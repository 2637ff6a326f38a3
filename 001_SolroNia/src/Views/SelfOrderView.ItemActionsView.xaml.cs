/*
 * Builds the action column for a grouped order item row: a vertical stack holding a red Hold label
 * and a blue Send label. The stack binds its visibility to the row item's IsItemGroup, and each
 * label's visibility comes from the item's Status through its own converter. Tapping a label runs
 * a command on the page's view model and passes the row item as the parameter.
 */
using SolroNia.ViewModels;
using SolroNia.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FormsControls.Base;

namespace SolroNia.Views
{
    public partial class SelfOrderView : ContentPage, IAnimationPage
    {
        // Hold/Send action labels shown in a grouped order item row.
        private View LoadItemActionsTemplate()
        {
            var layout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // The path resolves against the row's binding context, so the whole column is hidden
            // unless IsItemGroup is true.
            layout.SetBinding(VisualElement.IsVisibleProperty, "IsItemGroup");

            var holdLabel = new Label
            {
                StyleId = "lable_Hold",
                Text = "Hold",
                FontSize = 20,
                TextColor = Color.White,
                BackgroundColor = Color.Red,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Hold and Send each map Status through a separate converter, so either label can be
            // shown or hidden independently of the other.
            holdLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Status", converter: new HoldItemVisibleConverter()));
            var holdTap = new TapGestureRecognizer();
            // The source is the page, not the row, so this path reaches the page's view model
            // instead of the row item that the label inherits as its context.
            holdTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.HoldItemCommand", source: this));
            // The "." path passes the label's whole binding context, the row item itself, as the
            // command parameter.
            holdTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            holdLabel.GestureRecognizers.Add(holdTap);
            layout.Children.Add(holdLabel);

            var sendLabel = new Label
            {
                StyleId = "lable_Send",
                Text = "Send",
                FontSize = 20,
                TextColor = Color.White,
                BackgroundColor = Color.FromHex("#1278A6"),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            sendLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Status", converter: new SendItemVisibleConverter()));
            var sendTap = new TapGestureRecognizer();
            // Resolved through the page's view model in the same way as the Hold command.
            sendTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SendItemCommand", source: this));
            sendTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            sendLabel.GestureRecognizers.Add(sendTap);
            layout.Children.Add(sendLabel);

            return layout;
        }
    }
}
