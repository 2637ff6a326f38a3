/*
 * Builds in code the header row for a list of terminals on the settings page: a 60-unit-high grid
 * with bold column titles above a thin grey rule. Each call to LoadDataTemplate creates a new view
 * tree and returns it as a plain object. The titles sit in three of six columns, and the others
 * are left empty.
 */
using Xamarin.Forms;

namespace SolroNia.Views
{
	public partial class SettingView : ContentPage
	{
        object LoadDataTemplate()
        {
            Grid viewRoot = new Grid()
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 60,
                RowSpacing = 0
            };
            // Columns 0, 3 and 5 are fixed at 100, 50 and 100 units and get no title. Columns 1, 2
            // and 4 share the remaining width in a 2:3:5 ratio. At a width of 700, the 450 units
            // left over become 90, 135 and 225.
            viewRoot.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100) });
            viewRoot.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });
            viewRoot.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(3, GridUnitType.Star) });
            viewRoot.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(50) });
            viewRoot.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(5, GridUnitType.Star) });
            viewRoot.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100) });
            // Row 0 takes what remains of the 60-unit height once the 1-unit rule row below it is
            // placed.
            viewRoot.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            viewRoot.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1) });

            // All three title labels use the same settings, including the 10-unit negative top
            // margin that lifts the text inside row 0. A style change made to one should be copied
            // to the others.
            Label serialLabel = new Label()
            {
                WidthRequest = 70,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "Serial #",
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0, -10, 0, 0)
            };
            Grid.SetRow(serialLabel, 0);
            Grid.SetColumn(serialLabel, 1);
            viewRoot.Children.Add(serialLabel);

            Label ipAddressLabel = new Label()
            {
                WidthRequest = 70,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "IP Address",
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0, -10, 0, 0)
            };
            Grid.SetRow(ipAddressLabel, 0);
            Grid.SetColumn(ipAddressLabel, 2);
            viewRoot.Children.Add(ipAddressLabel);

            Label workstationLabel = new Label()
            {
                WidthRequest = 70,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "Paired Workstation",
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0, -10, 0, 0)
            };
            Grid.SetRow(workstationLabel, 0);
            Grid.SetColumn(workstationLabel, 4);
            viewRoot.Children.Add(workstationLabel);

            // The StackLayout has no children and draws the rule only with its background colour.
            // It spans all six columns so the line runs the full width.
            StackLayout separator = new StackLayout()
            {
                BackgroundColor = Color.FromHex("#E4E4E4")
            };
            Grid.SetRow(separator, 1);
            Grid.SetColumn(separator, 0);
            Grid.SetColumnSpan(separator, 6);
            viewRoot.Children.Add(separator);

            return viewRoot;
        }
    }
}
