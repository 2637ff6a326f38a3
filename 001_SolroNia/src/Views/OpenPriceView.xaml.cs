/*
 * Builds, at runtime, a grid of rounded item buttons for each grid whose binding context is a
 * List<ItemViewModel>. Cells are sized from a 120-unit square. Columns come from the grid's width,
 * rows from the item count, and buttons fill row by row. Every button runs the view model's
 * SelectItemCommand with its item ID. The back button is consumed, and page transitions are
 * zero-duration slides.
 */
using SolroNia.Model;
using SolroNia.ViewModels;
using FormsControls.Base;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpenPriceView : ContentPage, IAnimationPage
    {
        OpenPriceViewModel model;

        public IPageAnimation PageAnimation => new SlidePageAnimation()
        {
            Duration = AnimationDuration.Zero,
            Subtype = AnimationSubtype.Default
        };

        public void OnAnimationFinished(bool isPopAnimation)
        {

        }

        public void OnAnimationStarted(bool isPopAnimation)
        {

        }

        public OpenPriceView()
        {
            InitializeComponent();

            // Null when the XAML binding context is not an OpenPriceViewModel.
            model = BindingContext as OpenPriceViewModel;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so the page is not popped.
            return true;
        }

        /// <summary>
        /// Populate items after grid loaded all properties of items.
        /// </summary>
        private void Grid_BindingContextChanged(object sender, EventArgs e)
        {
            int col;
            int row;
            var grid = sender as Grid;
            // The empty-children check means a grid is built only the first time a list arrives;
            // later binding-context changes leave it alone.
            if (grid.BindingContext is List<ItemViewModel> && grid.Children.Count == 0)
            {
                double widthSquare = 120;
                // Estimates how many 120-wide squares fit after spacing. For example, width 520
                // with spacing 0 gives (520 - 0.5) / 120 ≈ 4.33.
                double specalSplitValue = (grid.Width - (grid.ColumnSpacing * (grid.Width / widthSquare) + .5)) / widthSquare;
                // At least one column: a grid not laid out yet (width -1) would get none, and the
                // row count below would be infinite.
                double specalRoundValue = Math.Max(1, Math.Round(specalSplitValue));

                if (specalSplitValue > specalRoundValue)
                {
                    // Spreads the leftover fraction into the row height, since columns are
                    // star-sized. With 4.33 rounded to 4, the height becomes 120 + 0.33 × 120 =
                    // 159.5.
                    widthSquare += (specalSplitValue - specalRoundValue) * widthSquare;
                }

                for (int i = 0; i < specalRoundValue; i++)
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                // Items per column count, rounded up below. For example, 10 items over 4 columns
                // gives 2.5, so 3 rows.
                double specialCal = double.Parse(((System.Collections.IList)grid.BindingContext).Count.ToString()) / double.Parse(grid.ColumnDefinitions.Count.ToString());

                for (int i = 0; i < Math.Ceiling(specialCal); i++)
                    grid.RowDefinitions.Add(new RowDefinition { Height = widthSquare });

                col = 0;
                row = 0;
                (grid.BindingContext as List<ItemViewModel>).ForEach(el =>
                {
                    // The command is read from the page's binding context when the button is
                    // created.
                    var button = new Syncfusion.XForms.Buttons.SfButton { BorderWidth = 1, BackgroundColor = Color.Transparent, BorderColor = Color.Black, CornerRadius = 10,
                        Content = new Label
                        {
                            Text = el.ItemNameModify,
                            HorizontalTextAlignment = TextAlignment.Center,
                            FontAttributes = FontAttributes.Bold,
                            FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                            VerticalTextAlignment = TextAlignment.Center
                        },
                        Command = (this.BindingContext as OpenPriceViewModel).SelectItemCommand,
                        CommandParameter = el.ItemID
                    };

                    // Items with department -2 also move focus to the name entry when clicked,
                    // alongside running the command.
                    if (el.DepartmentID == -2)
                        button.Clicked += ShowKeyboardSelectedItem;

                    // Wraps to the next row once the column count is reached. With 4 columns, the
                    // fifth item lands at column 0, row 1.
                    if (col + 1 <= grid.ColumnDefinitions.Count)
                    {
                        grid.Children.Add(button, col, row);
                        col++;
                    }
                    else
                    {
                        col = 0;
                        row++;
                        grid.Children.Add(button, col, row);
                        col++;
                    }
                });
            }
        }

        private void ShowKeyboardSelectedItem(object sender, EventArgs e)
        {
            entryItemName.Focus();
        }

        private void Grid_SizeChanged(object sender, EventArgs e)
        {
            var grid = sender as Grid;
            if (grid.RowDefinitions.Count == 0 && grid.BindingContext != null)
            {

                // Reads the non-public ActualWidth of the first column by reflection. Single
                // throws if no such property exists.
                var width = grid.ColumnDefinitions[0].GetType()
                   .GetProperties(BindingFlags.Instance | BindingFlags.NonPublic)
                   .Single(pi => pi.Name == "ActualWidth").GetValue(grid.ColumnDefinitions[0], null);

                // Adds ten square rows, but only while the grid has no rows yet and already has a
                // binding context.
                for (int i = 0; i < 10; i++)
                    grid.RowDefinitions.Add(new RowDefinition { Height = double.Parse(width.ToString()) });
            }
        }

        private void SfBorder_SizeChanged(object sender, EventArgs e)
        {
            // Recomputed on every size change of the border, keeping it at 60% of the main page
            // width.
            border.WidthRequest = Xamarin.Forms.Application.Current.MainPage.Width * 0.6;
        }
    }
}
