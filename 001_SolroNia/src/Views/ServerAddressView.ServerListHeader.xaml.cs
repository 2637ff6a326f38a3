/*
 * Builds this page's runtime layout and a header for the server list. The first method loads the
 * page's XAML into the instance and then stores the SfListView named "listView" in the listView
 * field. The header template builds a two-row grid with a title label above a one-unit separator.
 * The label's font settings come from FindHeaderResource, which checks the page's resources before
 * the application's.
 */
#pragma warning disable
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolroNia.Utility;
using System.CodeDom.Compiler;

namespace SolroNia.Views
{
    public partial class ServerAddressView : global::Xamarin.Forms.ContentPage, global::FormsControls.Base.IAnimationPage
    {
        private void __InitComponentRuntime()
        {
            // This must run before the lookup below, because named elements exist only once the
            // XAML has been loaded.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml<ServerAddressView> (this, typeof (ServerAddressView));
            // FindByName returns null if no element with this name is declared.
            listView = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Syncfusion.ListView.XForms.SfListView> ((global::Xamarin.Forms.Element)this, "listView");
        }

        private DataTemplate CreateServerHeaderTemplate()
        {
            // The factory runs on each instantiation, so every header gets its own grid, label and
            // separator.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    StyleId = "grid",
                    RowSpacing = 0d,
                    Padding = new Thickness(0d)
                };
                // The star row takes whatever height remains after the fixed one-unit separator
                // row below it.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

                var title = new Label
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 50d,
                    FontFamily = (string)FindHeaderResource("RobotoMedium"),
                    FontSize = (double)FindHeaderResource("FontDefaultButtonPopup"),
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = Color.Black,
                    Text = "POS Servers"
                };
                if (Device.RuntimePlatform == Device.Android)
                {
                    // The line height is set only on Android; other platforms keep the default.
                    title.LineHeight = 20d;
                }
                Grid.SetRow(title, 0);
                grid.Children.Add(title);

                var separator = new StackLayout
                {
                    BackgroundColor = new Color(0.8941176533699036, 0.8941176533699036, 0.8941176533699036, 1d),
                    HeightRequest = 1d
                };
                Grid.SetRow(separator, 1);
                grid.Children.Add(separator);

                return grid;
            });
        }

        /// <summary>
        /// Page entries win over application entries with the same key. Null is returned when
        /// neither dictionary exists or holds the key.
        /// </summary>
        private object FindHeaderResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return value;
            }
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }
    }
}
