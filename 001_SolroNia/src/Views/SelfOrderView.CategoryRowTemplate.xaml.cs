/*
 * Builds the view for one category row of the self-order page: a grid with a content row over a
 * thin divider row, laid out in three columns. A bold green label in the fixed 40-unit column
 * shows a bound quantity, and a centered label in the star column shows the bound name. That name
 * label takes its font weight and color from the binding context, and a short gray bar in the
 * lower row of the star column serves as the divider. All values come from bindings, so the caller
 * must give the returned grid a binding context exposing the bound property names.
 */
using Microsoft.AppCenter.Crashes;
using Syncfusion.Licensing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    public partial class SelfOrderView : ContentPage, FormsControls.Base.IAnimationPage
    {
         /// <summary>
         /// Returns the grid typed as object; bindings resolve against whatever BindingContext the
         /// grid gets or inherits, and any missing property leaves the target at its default.
         /// </summary>
         object CreateCategoryRowView()
        {
            var refvisitor0 = new global::Xamarin.Forms.Grid
            {
                RowDefinitions =
                    {
                        new global::Xamarin.Forms.RowDefinition
                        {
                            Height = global::Xamarin.Forms.GridLength.Star,
                        },
                        new global::Xamarin.Forms.RowDefinition
                        {
                            // One-unit row reserved for the divider below, whose own height
                            // request is 0.5.
                            Height = new global::Xamarin.Forms.GridLength(1),
                        },
                    },
                ColumnDefinitions =
                    {
                        new global::Xamarin.Forms.ColumnDefinition
                        {
                            // Zero-width column with zero ColumnSpacing takes no room, so the
                            // quantity column starts at the row's left edge.
                            Width = new global::Xamarin.Forms.GridLength(0),
                        },
                        new global::Xamarin.Forms.ColumnDefinition
                        {
                            Width = new global::Xamarin.Forms.GridLength(40),
                        },
                        new global::Xamarin.Forms.ColumnDefinition
                        {
                            Width = global::Xamarin.Forms.GridLength.Star,
                        },
                    },
                ColumnSpacing = 0.0,
            };
            var refvisitor1 = new global::Xamarin.Forms.Label
            {
                HeightRequest = 60.0,
                VerticalOptions = global::Xamarin.Forms.LayoutOptions.Fill,
                HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Fill,
                HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.Center,
                VerticalTextAlignment = global::Xamarin.Forms.TextAlignment.Center,
                FontAttributes = global::Xamarin.Forms.FontAttributes.Bold,
            };
            refvisitor0.Children.Add(refvisitor1);
            refvisitor1.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
            refvisitor1.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
            // Hiding the quantity label does not free its space, because column 1 has a fixed
            // width of 40.
            refvisitor1.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding("Visible_SumQtyItem"));
            // The format drops trailing zeros and groups thousands, for example 1234.5 shows as
            // "1,234.5" and 3 as "3"; separators follow the current culture.
            refvisitor1.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("SumQtyItem", stringFormat: "{0:#,##0.##}"));
            // The large named size is resolved per platform for this label.
            refvisitor1.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, global::Xamarin.Forms.Device.GetNamedSize(global::Xamarin.Forms.NamedSize.Large, refvisitor1));
            refvisitor1.SetValue(global::Xamarin.Forms.Label.TextColorProperty, global::Xamarin.Forms.Color.FromHex("#22B573"));
            var refvisitor2 = new global::Xamarin.Forms.StackLayout
            {
                // A 30-wide, half-unit-high gray bar centered under the name acts as a short
                // separator line.
                BackgroundColor = global::Xamarin.Forms.Color.Gray,
                HeightRequest = 0.5,
                WidthRequest = 30.0,
                HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center,
            };
            refvisitor0.Children.Add(refvisitor2);
            refvisitor2.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
            refvisitor2.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 2);
            var refvisitor3 = new global::Xamarin.Forms.Label
            {
                VerticalOptions = global::Xamarin.Forms.LayoutOptions.Fill,
                HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Fill,
                VerticalTextAlignment = global::Xamarin.Forms.TextAlignment.Center,
                HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.Center,
            };
            refvisitor3.SetBinding(global::Xamarin.Forms.Label.FontAttributesProperty, new global::Xamarin.Forms.Binding("FontAttributes"));
            refvisitor3.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, global::Xamarin.Forms.Device.GetNamedSize(global::Xamarin.Forms.NamedSize.Large, refvisitor3));
            // The name's color and font weight both come from the row's data, letting a chosen
            // category look different from the others.
            refvisitor3.SetBinding(global::Xamarin.Forms.Label.TextColorProperty, new global::Xamarin.Forms.Binding("ColorIsChoose"));
            refvisitor3.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
            refvisitor3.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 2);
            refvisitor3.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("name"));
            refvisitor0.Children.Add(refvisitor3);
            return refvisitor0;
        }

    }
}
