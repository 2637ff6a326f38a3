/*
 * Builds in code the cell for one line of the sales receipt: a grid showing the item name, its
 * total, and minus/quantity/plus controls. Each row's bindings resolve against the line object it
 * is bound to. The plus and minus taps instead bind to commands on the view model of the SalesView
 * found in parentValues. Font size, weight and color come from converters that receive the whole
 * line object. LoadDataTemplate returns a fresh ViewCell on each call, and the commands resolve
 * only when parentValues holds the page.
 */
using SolroNia.Converters;
using SolroNia.Models;
using SolroNia.Utility;
using SolroNia.ViewModels;
using FFImageLoading.Forms;
using FormsControls.Base;
using Prism.Navigation;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.XForms.Buttons;
using System.Linq;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    public partial class SalesView : ContentPage, IAnimationPage
    {
        private sealed partial class SaleItemTemplate
        {
            /// <summary>
            /// Values handed in by the owning page; only the first SalesView among them is used, as
            /// the source for the tap command bindings.
            /// </summary>
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                // OfType skips nulls and non-page entries, and the null-conditional yields null
                // when the array itself is null, so no page means salePage is null.
                var salePage = parentValues?.OfType<SalesView>().FirstOrDefault();

                var grid = new Grid
                {
                    ColumnSpacing = 0,
                    RowDefinitions =
                      {
                        new RowDefinition
                        {
                            // A single star row, so every child fills the full cell height.
                            Height = new GridLength(1, GridUnitType.Star)
                        }
                      },
                    ColumnDefinitions =
                      {
                        new ColumnDefinition
                        {
                            // The first two columns are zero-width and hold no children, so the
                            // name in column 2 starts at the left edge; the star column gets
                            // whatever is left after the fixed 85 + 55 + 40 + 55 = 235 units.
                            Width = new GridLength(0, GridUnitType.Absolute)
                        },
                        new ColumnDefinition
                        {
                            Width = new GridLength(0, GridUnitType.Absolute)
                        },
                        new ColumnDefinition
                        {
                            Width = new GridLength(1, GridUnitType.Star)
                        },
                        new ColumnDefinition
                        {
                            Width = new GridLength(85, GridUnitType.Absolute)
                        },
                        new ColumnDefinition
                        {
                            Width = new GridLength(55, GridUnitType.Absolute)
                        },
                        new ColumnDefinition
                        {
                            Width = new GridLength(40, GridUnitType.Absolute)
                        },
                        new ColumnDefinition
                        {
                            Width = new GridLength(55, GridUnitType.Absolute)
                        }
                      },
                };
                // The row background follows the line object's BackgroundColorItem, so each line
                // can be coloured on its own.
                grid.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColorItem");

                var itemNameLabel = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(5, 5, 2, 5),
                };
                Grid.SetRow(itemNameLabel, 0);
                Grid.SetColumn(itemNameLabel, 2);
                // Path "." passes the whole line object to each converter rather than one
                // property, so the converter decides the value from the item as a whole.
                itemNameLabel.SetBinding(Label.FontSizeProperty, new Binding(".", BindingMode.Default, new SubItemToFontSizeConverter()));
                itemNameLabel.SetBinding(Label.FontAttributesProperty, new Binding(".", BindingMode.Default, new SubItemToFontAttributesConverter()));
                itemNameLabel.SetBinding(Label.TextColorProperty, new Binding(".", BindingMode.Default, new SubItemTextColorConverter()));
                // The displayed name comes from ItemNameModify.
                itemNameLabel.SetBinding(Label.TextProperty, new Binding("ItemNameModify"));
                grid.Children.Add(itemNameLabel);

                var totalAmountLabel = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.End,
                };
                Grid.SetRow(totalAmountLabel, 0);
                Grid.SetColumn(totalAmountLabel, 3);
                totalAmountLabel.SetBinding(Label.FontSizeProperty, new Binding(".", BindingMode.Default, new SubItemToFontSizeConverter()));
                totalAmountLabel.SetBinding(Label.FontAttributesProperty, new Binding(".", BindingMode.Default, new SubItemToFontAttributesConverter()));
                totalAmountLabel.SetBinding(Label.TextColorProperty, new Binding(".", BindingMode.Default, new SubItemTextColorConverter()));
                // "C" formats as currency in the current culture, for example 12.5 shows as
                // "$12.50" under en-US.
                totalAmountLabel.SetBinding(Label.TextProperty, new Binding("TotalAmount", stringFormat: "{0:C}"));
                grid.Children.Add(totalAmountLabel);

                var minusImage = new CachedImage
                {
                    BackgroundColor = Color.Transparent,
                    Source = "icons_minus.png",
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 40,
                    WidthRequest = 40,
                    Margin = new Thickness(10, 2, 0, 2),
                    Aspect = Aspect.AspectFill,
                };
                Grid.SetRow(minusImage, 0);
                Grid.SetColumn(minusImage, 4);
                // Minus and plus share the same visibility flag, so they appear and disappear
                // together.
                minusImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisiblePlus_Minus_SaleReceipt"));
                var minusTap = new TapGestureRecognizer();
                // Sourcing from the page makes the path walk through the page's BindingContext to
                // its view model instead of the row's item; the parameter "." hands the tapped
                // line to the command.
                minusTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.MinusQuantityCommand", source: salePage));
                minusTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                minusImage.GestureRecognizers.Add(minusTap);
                grid.Children.Add(minusImage);

                var quantityLabel = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontAttributes = FontAttributes.Bold,
                };
                Grid.SetRow(quantityLabel, 0);
                Grid.SetColumn(quantityLabel, 5);
                quantityLabel.SetBinding(Label.FontSizeProperty, new Binding(".", BindingMode.Default, new SubItemToFontSizeConverter()));
                quantityLabel.SetBinding(Label.TextColorProperty, new Binding(".", BindingMode.Default, new SubItemTextColorConverter()));
                // "#,##0.##" groups thousands and drops trailing zeros, for example 1234.5 shows
                // as "1,234.5", 3 as "3", and 0 as "0".
                quantityLabel.SetBinding(Label.TextProperty, new Binding("Quantity", stringFormat: "{0:#,##0.##}"));
                grid.Children.Add(quantityLabel);

                var plusImage = new CachedImage
                {
                    BackgroundColor = Color.Transparent,
                    Source = "icons_plus.png",
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 2, 0, 2),
                    HeightRequest = 40,
                    WidthRequest = 40,
                    Aspect = Aspect.AspectFill,
                };
                Grid.SetRow(plusImage, 0);
                Grid.SetColumn(plusImage, 6);
                plusImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisiblePlus_Minus_SaleReceipt"));
                var plusTap = new TapGestureRecognizer();
                // The same pattern as the minus control, but wired to PlusQuantityCommand with the
                // row's line as parameter.
                plusTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.PlusQuantityCommand", source: salePage));
                plusTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                plusImage.GestureRecognizers.Add(plusTap);
                grid.Children.Add(plusImage);

                // The grid is wrapped in a ViewCell because the hosting list expects a cell object
                // from the template loader.
                return new ViewCell
                {
                    View = grid,
                };
            }
        }
    }
}
