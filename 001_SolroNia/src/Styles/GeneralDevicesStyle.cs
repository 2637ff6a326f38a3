using FFImageLoading.Forms;
using Xamarin.Forms;

namespace SolroNia.Styles
{
    /// <summary>
    /// Application resources that App.xaml lacks: the font sizes of buttons and popups, and the
    /// style of the image tiles. App.xaml.cs merges it into the application resources.
    /// </summary>
    public class GeneralDevicesStyle : ResourceDictionary
    {
        public static GeneralDevicesStyle SharedInstance { get; } = new GeneralDevicesStyle();

        public GeneralDevicesStyle()
        {
            Add("FontSmall", 14d);
            Add("FontMedium", 18d);
            Add("FontLarge", 24d);
            Add("FontDefaultButtonPopup", 20d);
            Add("SelectedTableColor", Color.FromHex("#24C2CB"));
            var baseButton = new Style(typeof(CachedImage));
            baseButton.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 150d });
            baseButton.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 150d });
            Add("FFBaseButton", baseButton);
        }
    }
}
