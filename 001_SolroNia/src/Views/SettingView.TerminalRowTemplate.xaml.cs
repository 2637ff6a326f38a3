/*
 * Builds the row template for the settings page's terminal list, where each row is a ViewCell
 * whose grid shows one terminal item. Value bindings such as IsSelected or SerialNumber resolve
 * against the item itself. The select, edit and detail commands are instead bound through the
 * page's BindingContext and receive the item as their parameter. CreateTerminalItemTemplate
 * supplies the layout and the three gesture and command hooks. CreateTerminalLabel produces the
 * text cells placed in row 0 of that grid.
 */
using SolroNia.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    public partial class SettingView : ContentPage, FormsControls.Base.IAnimationPage
    {
        // Row layout of the terminal list.
        private DataTemplate CreateTerminalItemTemplate()
        {
            // The factory runs once per realized cell, so each row gets its own grid, controls and
            // bindings rather than sharing instances.
            return new DataTemplate(() =>
            {
                var viewCell = new ViewCell();

                var grid = new Grid { RowSpacing = 0 };

                var selectTap = new TapGestureRecognizer();
                // Using the page as the binding source lets the path reach the page's view model,
                // because the cell's own BindingContext is the list item, which does not hold the
                // command.
                selectTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.SelectTerminalCommand", source: this));
                // The "." path passes the whole row item to SelectTerminalCommand. A tap anywhere
                // on the grid not taken by a child control selects that terminal.
                selectTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(selectTap);

                // Six columns: fixed 100 and 50 and 100 widths, plus star shares 2:3:5 of the
                // rest. On a 1000-unit row, 250 is fixed and the remaining 750 splits into 150,
                // 225 and 375 for the serial number, IP address and workstation name columns.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                // The second row is 1 unit high and exists only to hold the separator line drawn
                // under each row.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

                var checkBox = new SfCheckBox
                {
                    Margin = new Thickness(35, 10, 0, 10),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    HeightRequest = 70,
                    WidthRequest = 70,
                    CornerRadius = 1
                };
                // The check mark follows the item's IsSelected value instead of holding its own
                // state.
                checkBox.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsSelected"));

                // Both states set black, so the box color stays the same whether the item is
                // selected or not. The group and state names must match the ones the toggle button
                // looks up.
                var commonStates = new VisualStateGroup { Name = "CommonStates" };
                var checkedState = new VisualState { Name = "Checked" };
                checkedState.Setters.Add(new Setter { Property = ToggleButton.CheckedColorProperty, Value = Color.Black });
                commonStates.States.Add(checkedState);
                var uncheckedState = new VisualState { Name = "Unchecked" };
                uncheckedState.Setters.Add(new Setter { Property = ToggleButton.UncheckedColorProperty, Value = Color.Black });
                commonStates.States.Add(uncheckedState);
                VisualStateManager.GetVisualStateGroups(checkBox).Add(commonStates);

                Grid.SetRow(checkBox, 0);
                Grid.SetColumn(checkBox, 0);
                grid.Children.Add(checkBox);

                // This view shares column 0 with the check box and is added after it, so it is
                // drawn above it and lies between a touch and the check box.
                var checkBoxCover = new BoxView
                {
                    HeightRequest = 70,
                    WidthRequest = 70
                };
                Grid.SetRow(checkBoxCover, 0);
                Grid.SetColumn(checkBoxCover, 0);
                grid.Children.Add(checkBoxCover);

                grid.Children.Add(CreateTerminalLabel(1, "SerialNumber"));
                grid.Children.Add(CreateTerminalLabel(2, "TerminalIPAddress"));

                var editButton = new ImageButton
                {
                    BackgroundColor = Color.Transparent,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    HeightRequest = 50,
                    WidthRequest = 50,
                    Padding = new Thickness(10),
                    Source = "icons_edit.png",
                    Aspect = Aspect.AspectFit
                };
                // The edit button fires ModifyIPAddressTerminalCommand with the row item, and its
                // Clicked event also runs Entry_Clicked.
                editButton.SetBinding(ImageButton.CommandProperty,
                    new Binding("BindingContext.ModifyIPAddressTerminalCommand", source: this));
                editButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
                editButton.Clicked += Entry_Clicked;
                Grid.SetRow(editButton, 0);
                Grid.SetColumn(editButton, 3);
                grid.Children.Add(editButton);

                grid.Children.Add(CreateTerminalLabel(4, "WorkstationName"));

                var detailButton = new ImageButton
                {
                    HeightRequest = 50,
                    WidthRequest = 50,
                    Padding = new Thickness(35, 10, 35, 10),
                    Aspect = Aspect.AspectFit,
                    Source = "icons_next.png",
                    BackgroundColor = Color.Transparent
                };
                // This button opens the terminal's details by passing the row item to
                // ShowDetailTerminalCommand.
                detailButton.SetBinding(ImageButton.CommandProperty,
                    new Binding("BindingContext.ShowDetailTerminalCommand", source: this));
                detailButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
                Grid.SetRow(detailButton, 0);
                Grid.SetColumn(detailButton, 5);
                grid.Children.Add(detailButton);

                var separator = new StackLayout
                {
                    BackgroundColor = Color.FromHex("#E4E4E4"),
                    HeightRequest = 1
                };
                Grid.SetRow(separator, 1);
                // Spanning all six columns makes the separator run the full width of the row.
                Grid.SetColumnSpan(separator, 6);
                grid.Children.Add(separator);

                viewCell.View = grid;
                return viewCell;
            });
        }

        /// <summary>
        /// Places a centered, large-font label in row 0 of the given column, with its text bound to
        /// the given property path on the row item.
        /// </summary>
        private static Label CreateTerminalLabel(int column, string path)
        {
            var label = new Label
            {
                WidthRequest = 70,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#434141"),
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                BackgroundColor = Color.Transparent
            };
            label.SetBinding(Label.TextProperty, new Binding(path));
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, column);
            return label;
        }
    }
}
