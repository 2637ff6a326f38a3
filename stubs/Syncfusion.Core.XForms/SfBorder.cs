// Stand-in for Syncfusion's SfBorder (package Syncfusion.Xamarin.Core is not served here): a
// ContentView that shows its Content and keeps the border colour, width and corner radius the app
// sets (there is no drawing surface to paint them on). Written from how the app calls it.
using Xamarin.Forms;

namespace Syncfusion.XForms.Border
{
    public class SfBorder : ContentView
    {
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(SfBorder), Color.Default);

        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(SfBorder), 0d);

        // Thickness, not double: the app also applies this property with Thickness values.
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(Thickness), typeof(SfBorder), default(Thickness));

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public double BorderWidth
        {
            get { return (double)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        public Thickness CornerRadius
        {
            get { return (Thickness)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
    }
}
