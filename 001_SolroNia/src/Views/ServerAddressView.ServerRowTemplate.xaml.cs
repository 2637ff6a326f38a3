/*
 * Builds, in code, the list cell for one server entry: a ViewCell holding a three-column grid with
 * the address, a "Tap here to connect" hint and a "Connected" label, with a one-unit separator row
 * beneath. LoadDataTemplate assembles the cell, CreateLabel applies the shared label styling, and
 * FindResource resolves each styled value from the new elements, then parentValues, then the
 * application resources. The two status labels share one converter bound to Address and differ
 * only in the converter parameter.
 */
using FormsControls.Base;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SolroNia.Views
{
  public partial class ServerAddressView : ContentPage, IAnimationPage
  {
    private sealed partial class ServerRowTemplate
    {
      /// <summary>
      /// Extra resource owners searched after the label, grid and cell; when null, only those
      /// elements and the application resources are consulted.
      /// </summary>
      internal object[] parentValues;

      internal object LoadDataTemplate()
      {
        ViewCell viewCell = new ViewCell();
        NameScope.SetNameScope(viewCell, new NameScope());

        Grid grid = new Grid
        {
          Padding = new Thickness(0),
          RowSpacing = 0
        };
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
        // The second row has an absolute height of 1, so it holds only the separator.
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) });

        Label addressLabel = CreateLabel(grid, viewCell, 0, LayoutOptions.StartAndExpand, "RobotoRegular");
        addressLabel.SetBinding(Label.TextProperty, new Binding("Address"));
        addressLabel.TextColor = Color.Black;
        grid.Children.Add(addressLabel);

        Label tapToConnectLabel = CreateLabel(grid, viewCell, 1, LayoutOptions.StartAndExpand, "RobotoLight");
        // A missing key throws KeyNotFoundException, and a resource that is not a Color fails the
        // cast.
        tapToConnectLabel.TextColor = (Color)FindResource("IconBackgroundColor", tapToConnectLabel, grid, viewCell);
        tapToConnectLabel.Text = "Tap here to connect";
        // Visibility follows Address through the POSServer converter, and the parameter
        // "TapConnect" here versus "Connected" below lets the converter decide which of the two
        // labels shows.
        tapToConnectLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(
          "Address",
          converter: (IValueConverter)FindResource("POSServer", tapToConnectLabel, grid, viewCell),
          converterParameter: "TapConnect"));
        grid.Children.Add(tapToConnectLabel);

        Label connectedLabel = CreateLabel(grid, viewCell, 2, LayoutOptions.EndAndExpand, "RobotoRegular");
        connectedLabel.TextColor = (Color)FindResource("IconBackgroundColor", connectedLabel, grid, viewCell);
        connectedLabel.Text = "Connected";
        connectedLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(
          "Address",
          converter: (IValueConverter)FindResource("POSServer", connectedLabel, grid, viewCell),
          converterParameter: "Connected"));
        grid.Children.Add(connectedLabel);

        StackLayout separator = new StackLayout
        {
          BackgroundColor = new Color(0.8941176533699036, 0.8941176533699036, 0.8941176533699036, 1.0),
          HeightRequest = 1.0
        };
        Grid.SetRow(separator, 1);
        // Spanning all three columns makes the line run the full width of the row.
        Grid.SetColumnSpan(separator, 3);
        grid.Children.Add(separator);

        viewCell.View = grid;
        return viewCell;
      }

      private Label CreateLabel(Grid grid, ViewCell viewCell, int column, LayoutOptions horizontalOptions, string fontFamilyKey)
      {
        Label label = new Label
        {
          HorizontalOptions = horizontalOptions,
          VerticalOptions = LayoutOptions.Center,
          BackgroundColor = Color.Transparent,
          HeightRequest = 50.0
        };
        Grid.SetRow(label, 0);
        Grid.SetColumn(label, column);
        // Android gets a fixed line height of 20, while other platforms keep the property's
        // default.
        label.LineHeight = Device.RuntimePlatform == Device.Android
          ? 20.0
          : (double)Label.LineHeightProperty.DefaultValue;
        label.FontFamily = (string)FindResource(fontFamilyKey, label, grid, viewCell);
        // The resource must hold a boxed double for this cast to succeed.
        label.FontSize = (double)FindResource("FontDefaultButtonPopup", label, grid, viewCell);
        label.HorizontalTextAlignment = TextAlignment.Center;
        label.VerticalTextAlignment = TextAlignment.Center;
        return label;
      }

      private object FindResource(string key, Label label, Grid grid, ViewCell viewCell)
      {
        // The search order is label, grid, cell, then parentValues in order, and the first match
        // wins, so a key on the label overrides the same key further out.
        List<object> owners = new List<object> { label, grid, viewCell };
        if (parentValues != null)
          owners.AddRange(parentValues);

        foreach (object owner in owners)
        {
          if (owner is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object elementValue))
            return elementValue;
          if (owner is ResourceDictionary dictionary && dictionary.TryGetValue(key, out object dictionaryValue))
            return dictionaryValue;
        }

        // This is the last fallback, and a null Application.Current is tolerated here rather than
        // throwing.
        if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out object appValue))
          return appValue;

        throw new KeyNotFoundException($"StaticResource not found for key {key}");
      }
    }
  }
}
