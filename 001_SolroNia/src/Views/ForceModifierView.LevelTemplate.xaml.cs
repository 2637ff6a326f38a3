/*
 * Builds the visual for one modifier-level list entry in code and returns it as a ViewCell. A
 * two-column, three-row Grid places a level description across the top and fixed "M" and "S"
 * markers down the narrow left column. A royal-blue panel spans the two lower rows on the right
 * and holds an inner panel and a centred text label. Every binding has no explicit source, so all
 * values come from whatever BindingContext the cell receives. The object return type matches the
 * factory delegate that a DataTemplate accepts.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    public partial class ForceModifierView : ContentPage, FormsControls.Base.IAnimationPage
    {
        /// <summary>
        /// Each call creates a fresh, unshared tree of views, so each list row built from this
        /// template gets its own elements.
        /// </summary>
        private object LoadDataTemplate()
        {
            var firstColumn = new ColumnDefinition();
            var secondColumn = new ColumnDefinition();
            var headerRow = new RowDefinition();
            var mandatoryRow = new RowDefinition();
            var skipRow = new RowDefinition();
            var levelLabel = new Label();
            var mandatoryLabel = new Label();
            var skipLabel = new Label();
            var modifierLabel = new Label();
            var frameBoderName = new StackLayout();
            var modifierFrame = new StackLayout();
            var modifierGrid = new Grid();
            var modifierCell = new ViewCell();

            // The name scope is attached to the cell rather than the page, so "frameBoderName" can
            // be resolved within each generated cell without colliding with the same name in
            // sibling cells.
            var nameScope = new NameScope();
            NameScope.SetNameScope(modifierCell, nameScope);
            ((INameScope)nameScope).RegisterName("frameBoderName", frameBoderName);
            // StyleId is only filled in when nothing set it earlier, and then it falls back to the
            // registered name.
            if (frameBoderName.StyleId == null)
                frameBoderName.StyleId = "frameBoderName";

            modifierGrid.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(5.0));
            // The first column is fixed at 40 units and the second takes whatever width remains.
            // For example, a 300-unit cell minus 5 units of padding on each side leaves 290 units,
            // and 40 of those go to the marker column.
            firstColumn.SetValue(ColumnDefinition.WidthProperty, new GridLengthTypeConverter().ConvertFromInvariantString("40"));
            modifierGrid.ColumnDefinitions.Add(firstColumn);
            secondColumn.SetValue(ColumnDefinition.WidthProperty, new GridLengthTypeConverter().ConvertFromInvariantString("*"));
            modifierGrid.ColumnDefinitions.Add(secondColumn);
            // The header row sizes to the level label. The two star rows then split the remaining
            // height equally, one per marker.
            headerRow.SetValue(RowDefinition.HeightProperty, new GridLengthTypeConverter().ConvertFromInvariantString("Auto"));
            modifierGrid.RowDefinitions.Add(headerRow);
            mandatoryRow.SetValue(RowDefinition.HeightProperty, new GridLengthTypeConverter().ConvertFromInvariantString("*"));
            modifierGrid.RowDefinitions.Add(mandatoryRow);
            skipRow.SetValue(RowDefinition.HeightProperty, new GridLengthTypeConverter().ConvertFromInvariantString("*"));
            modifierGrid.RowDefinitions.Add(skipRow);

            levelLabel.SetValue(Grid.RowProperty, 0);
            levelLabel.SetValue(Grid.ColumnProperty, 1);
            levelLabel.SetValue(Label.TextColorProperty, Color.Black);
            levelLabel.SetValue(Label.FontSizeProperty, Device.GetNamedSize(NamedSize.Medium, typeof(Label)));
            levelLabel.SetBinding(Label.TextProperty, new Binding("LevelDescription"));
            levelLabel.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.Center);
            levelLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.StartAndExpand);
            modifierGrid.Children.Add(levelLabel);

            mandatoryLabel.SetValue(Grid.RowProperty, 1);
            mandatoryLabel.SetValue(Grid.ColumnProperty, 0);
            mandatoryLabel.SetValue(Label.TextProperty, "M");
            mandatoryLabel.SetValue(Label.FontSizeProperty, Device.GetNamedSize(NamedSize.Large, typeof(Label)));
            mandatoryLabel.SetValue(Label.TextColorProperty, Color.Black);
            mandatoryLabel.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.Start);
            mandatoryLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
            modifierGrid.Children.Add(mandatoryLabel);

            skipLabel.SetValue(Grid.RowProperty, 2);
            skipLabel.SetValue(Grid.ColumnProperty, 0);
            skipLabel.SetValue(Label.TextProperty, "S");
            skipLabel.SetValue(Label.FontSizeProperty, Device.GetNamedSize(NamedSize.Large, typeof(Label)));
            skipLabel.SetValue(Label.TextColorProperty, Color.Black);
            skipLabel.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.Start);
            skipLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
            // Hiding "S" when AllowSkip is false does not collapse its row. The star row keeps its
            // half of the lower space, so the blue panel spanning both rows keeps the same height.
            skipLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("AllowSkip"));
            modifierGrid.Children.Add(skipLabel);

            // The 1-unit padding leaves a thin royal-blue edge showing around the inner panel.
            // That inner panel is filled by the bound BackGroundColor, so the edge reads as a
            // border.
            modifierFrame.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(1.0));
            modifierFrame.SetValue(Grid.RowProperty, 1);
            modifierFrame.SetValue(Grid.RowSpanProperty, 2);
            modifierFrame.SetValue(Grid.ColumnProperty, 1);
            modifierFrame.SetValue(VisualElement.BackgroundColorProperty, Color.RoyalBlue);
            // The right margin keeps the panel 10 units clear of the cell's right edge.
            modifierFrame.SetValue(View.MarginProperty, new Thickness(0, 0, 10, 0));
            modifierFrame.SetValue(View.VerticalOptionsProperty, LayoutOptions.Fill);
            modifierFrame.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Fill);

            // This inner panel is the element registered by name above, and its colour comes from
            // the item's BackGroundColor.
            frameBoderName.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BackGroundColor"));
            frameBoderName.SetValue(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
            frameBoderName.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Fill);
            frameBoderName.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(5.0));

            modifierLabel.SetValue(Label.FontSizeProperty, Device.GetNamedSize(NamedSize.Medium, typeof(Label)));
            modifierLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.CenterAndExpand);
            modifierLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Fill);
            modifierLabel.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.Center);
            modifierLabel.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Center);
            modifierLabel.SetBinding(Label.TextProperty, new Binding("ModifierString"));
            modifierLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor"));
            // A transparent label background lets the bound panel colour show through behind the
            // text.
            modifierLabel.SetValue(VisualElement.BackgroundColorProperty, Color.Transparent);

            // The nesting order is label inside the inner panel, the inner panel inside the blue
            // panel, and the blue panel inside the grid. The border effect depends on this order.
            frameBoderName.Children.Add(modifierLabel);
            modifierFrame.Children.Add(frameBoderName);
            modifierGrid.Children.Add(modifierFrame);
            modifierCell.View = modifierGrid;
            return modifierCell;
        }
    }
}
