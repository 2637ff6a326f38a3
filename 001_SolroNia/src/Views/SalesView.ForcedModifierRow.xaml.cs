/*
 * Builds the row template for forced modifier items in the sales page's list. Each row is a
 * five-column grid whose controls read their values from the row's item and send actions to
 * commands on the page's view model, always passing the row item as the parameter. The price shows
 * either as an editable numeric entry or as a read-only label, depending on ChangePrice. A name
 * edit is committed when its field loses focus, and minus/plus taps change the quantity. An Edit
 * button shares the last column with the plus image.
 */
using SolroNia.ControlUI;
using SolroNia.Utility;
using SolroNia.ViewModels;
using SolroNia.Models;
using FormsControls.Base;
using FFImageLoading.Forms;
using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using System.Timers;

namespace SolroNia.Views
{
    public partial class SalesView : ContentPage, IAnimationPage
    {
        /// <summary>
        /// Returns a fresh DataTemplate; nothing is built until the list asks the template for a
        /// cell.
        /// </summary>
        private DataTemplate CreateForcedModifierRowTemplate()
        {
            // The factory runs once per created cell, so every cell gets its own controls,
            // behaviors and gesture recognizers.
            return new DataTemplate(() =>
            {
                ColumnDefinition colImg = new ColumnDefinition();
                // Only the second column is star-sized. For example, on iOS the fixed columns take
                // 70+55+35+55 = 215 units plus 10 of grid padding, and the text column gets
                // whatever width remains.
                colImg.Width = new GridLength(70);

                ColumnDefinition colText = new ColumnDefinition();
                colText.Width = new GridLength(1, GridUnitType.Star);

                ColumnDefinition colPrice = new ColumnDefinition();
                colPrice.Width = new GridLength(55);

                ColumnDefinition colQuantity = new ColumnDefinition();
                // The quantity column is 35 wide on iOS and 30 on other platforms.
                colQuantity.Width = new GridLength(Device.RuntimePlatform == Device.iOS ? 35 : 30);

                ColumnDefinition colQuantityNo = new ColumnDefinition();
                colQuantityNo.Width = new GridLength(55);


                Grid grid = new Grid { Padding = new Thickness(5, 0, 5, 0) };
                grid.ColumnDefinitions.Add(colImg);
                grid.ColumnDefinitions.Add(colText);
                grid.ColumnDefinitions.Add(colPrice);
                grid.ColumnDefinitions.Add(colQuantity);
                grid.ColumnDefinitions.Add(colQuantityNo);


                //info
                EntryWithCustomNumericKeyboard entryWithCustomNumericKeyboardPrice = new EntryWithCustomNumericKeyboard { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.End, VerticalTextAlignment = TextAlignment.Center, FontSize = 18, TextColor = Color.Black, BackgroundColor = Color.White, TypeKeyboard = "Price" };
                // NumericValue and Text both come from RegularPrice. Text is formatted as currency
                // in the current culture, so 3.5 shows as $3.50 under en-US.
                entryWithCustomNumericKeyboardPrice.SetBinding(EntryWithCustomNumericKeyboard.NumericValueProperty, ".RegularPrice");
                entryWithCustomNumericKeyboardPrice.SetBinding(EntryWithCustomNumericKeyboard.TextProperty, new Binding { StringFormat = "{0:C}", Path = ".RegularPrice" });
                // The entry is visible only while ChangePrice is true. The label added below sits
                // in the same cell and gets its visibility from the same flag through a converter.
                entryWithCustomNumericKeyboardPrice.SetBinding(EntryWithCustomNumericKeyboard.IsVisibleProperty, new Binding { Path = "ChangePrice" });

                //pokes enter el numerico
                SolroNia.Behaviors.EventToCommandBehavior eventToCommandBehaviorPrice = new SolroNia.Behaviors.EventToCommandBehavior() { EventName = "Completed" };
                // A row's BindingContext is its item, not the view model. The command is therefore
                // found on the BindingContext of the element named SalePage, looked up when the
                // cell is built.
                eventToCommandBehaviorPrice.SetBinding(SolroNia.Behaviors.EventToCommandBehavior.CommandProperty, new Binding { Source = this.FindByName<object>("SalePage"), Path = "BindingContext.ForceModifierItemRegularPriceModifyChangeCommand" });
                // The path "." passes the whole row item, so the command knows which modifier's
                // price to change.
                eventToCommandBehaviorPrice.SetBinding(SolroNia.Behaviors.EventToCommandBehavior.CommandParameterProperty, new Binding { Path = "." });
                entryWithCustomNumericKeyboardPrice.Behaviors.Add(eventToCommandBehaviorPrice);
                // The numeric price entry is placed at column 0, row 0.
                grid.Children.Add(entryWithCustomNumericKeyboardPrice, 0, 0);

                Label labelRegularPriceChange = new Label { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.End, FontSize = 18, TextColor = Color.Black };
                labelRegularPriceChange.SetBinding(Label.TextProperty, new Binding { StringFormat = "{0:C}", Path = ".RegularPrice" });
                labelRegularPriceChange.SetBinding(Label.IsVisibleProperty, new Binding { Converter = new Converters.CheckBoolNoVisibleConverter(), Path = "ChangePrice" });
                // The label shares column 0 with the price entry.
                grid.Children.Add(labelRegularPriceChange, 0, 0);

                //Descripcion
                EntryWithCustomKeyboard entryWithCustomKeyboardNameModify = new EntryWithCustomKeyboard { StyleId = "ForceModifierItemNameModify", VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(EntryWithCustomKeyboard)), BackgroundColor = Color.White, ReturnType = ReturnType.Done };
                // The text color comes from the item's IsForceModifier flag through a converter.
                entryWithCustomKeyboardNameModify.SetBinding(EntryWithCustomKeyboard.TextColorProperty, new Binding { Converter = new Converters.SubItemForceModifierTextColorConverter(), Path = "IsForceModifier" });
                // The name text is bound to ItemNameModify.
                entryWithCustomKeyboardNameModify.SetBinding(EntryWithCustomKeyboard.TextProperty, new Binding { Path = ".ItemNameModify" });
                // Focus is also handled directly by the page's ForceModifierItemNameModify_Focused
                // handler, in addition to the behavior below.
                entryWithCustomKeyboardNameModify.Focused += ForceModifierItemNameModify_Focused;

                // The name command fires on Unfocused, so a changed name reaches the view model
                // once when the field is left, not on every keystroke.
                SolroNia.Behaviors.EventToCommandBehavior eventToCommandBehaviorName = new SolroNia.Behaviors.EventToCommandBehavior() { EventName = "Unfocused" };
                eventToCommandBehaviorName.SetBinding(SolroNia.Behaviors.EventToCommandBehavior.CommandProperty, new Binding { Source = this.FindByName<object>("SalePage"), Path = "BindingContext.ForceModifierItemNameModifyChangeCommand" });
                eventToCommandBehaviorName.SetBinding(SolroNia.Behaviors.EventToCommandBehavior.CommandParameterProperty, new Binding { Path = "." });
                entryWithCustomKeyboardNameModify.Behaviors.Add(eventToCommandBehaviorName);
                // The name entry fills the star-sized column 1.
                grid.Children.Add(entryWithCustomKeyboardNameModify, 1, 0);

                CachedImage cachedImageMinus = new CachedImage
                {
                    BackgroundColor = Color.Transparent,
                    Source = "icons_minus.png",
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 40,
                    WidthRequest = 40,
                    Aspect = Aspect.AspectFill
                };
                // The minus image is shown according to the item's VisibleImageMinus flag.
                cachedImageMinus.SetBinding(CachedImage.IsVisibleProperty, new Binding { Path = ".VisibleImageMinus" });
                TapGestureRecognizer tgrM = new TapGestureRecognizer();
                // The tap is routed through the SalePage element to the view model, and the row
                // item is passed as the parameter.
                tgrM.SetBinding(TapGestureRecognizer.CommandProperty, new Binding { Source = this.FindByName<object>("SalePage"), Path = "BindingContext.ForcedModifier_MinusQuantityCommand" });
                tgrM.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Path = "." });
                cachedImageMinus.GestureRecognizers.Add(tgrM);
                // The minus image is placed at column 2.
                grid.Children.Add(cachedImageMinus, 2, 0);

                // The quantity label is centered in column 3.
                Label labelQuantity = new Label { VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), TextColor = Color.Black };
                labelQuantity.SetBinding(Label.IsVisibleProperty, new Binding { Path = ".VisibleQuantity" });
                // Shows QuantityForceModifier; the label is visible according to VisibleQuantity.
                labelQuantity.SetBinding(Label.TextProperty, new Binding { Path = ".QuantityForceModifier" });
                grid.Children.Add(labelQuantity, 3, 0);

                CachedImage cachedImagePlus = new CachedImage
                {
                    BackgroundColor = Color.Transparent,
                    Source = "icons_plus.png",
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 40,
                    WidthRequest = 40,
                    Aspect = Aspect.AspectFill
                };
                // The plus image's visibility comes from a converter applied to the whole item
                // rather than to a single flag.
                cachedImagePlus.SetBinding(CachedImage.IsVisibleProperty, new Binding { Converter = new Converters.SubItemModifierToVisibilityConverter(), Path = "." });
                TapGestureRecognizer tgrP = new TapGestureRecognizer();
                // As with minus, the tap command lives on the page's view model and receives the
                // row item.
                tgrP.SetBinding(TapGestureRecognizer.CommandProperty, new Binding { Source = this.FindByName<object>("SalePage"), Path = "BindingContext.ForcedModifier_PlusQuantityCommand" });
                tgrP.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Path = "." });
                cachedImagePlus.GestureRecognizers.Add(tgrP);
                // The plus image is placed at column 4.
                grid.Children.Add(cachedImagePlus, 4, 0);

                // A 48x48 button with a green border and the text "Edit".
                Button buttonForceModifierEdit = new Button
                {
                    Margin = new Thickness(0, 3, 0, 3),
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Padding = new Thickness(0),
                    Text = "Edit",
                    BorderWidth = 1,
                    BorderColor = Color.Green,
                    BackgroundColor = Color.Transparent,
                    TextColor = Color.Green,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                    WidthRequest = 48,
                    HeightRequest = 48
                };
                // The Edit button is also placed at column 4. Which of it and the plus image shows
                // depends on the converters each applies to the same item.
                buttonForceModifierEdit.SetBinding(Button.IsVisibleProperty, new Binding { Converter = new Converters.SubItemForceModifierToVisibilityConverter(), Path = "." });
                // Tapping Edit sends EditSubForceModifierCommand with the row item.
                buttonForceModifierEdit.SetBinding(Button.CommandProperty, new Binding { Source = this.FindByName<object>("SalePage"), Path = "BindingContext.EditSubForceModifierCommand" });
                buttonForceModifierEdit.SetBinding(Button.CommandParameterProperty, new Binding { Path = "." });
                grid.Children.Add(buttonForceModifierEdit, 4, 0);

                ////hasta aqui es por item forcedModifier
                ViewCell viewCell = new ViewCell();
                // The grid becomes the ViewCell's content, which is what the list renders for each
                // item.
                viewCell.View = grid;


                return viewCell;
            });
        }
     }
}
