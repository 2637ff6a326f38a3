// Stand-in for Syncfusion's SfButton (package Syncfusion.Xamarin.Buttons is not served here).
// A ContentView, so that Content, Padding and the other view members the app uses come from
// Xamarin.Forms. A tap (TapGestureRecognizer) raises Clicked and runs Command with
// CommandParameter; when the app sets no Content, a Label shows Text (and an Image when ShowIcon
// is on and ImageSource is set). Written from how the app calls it.
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    /// <summary>
    /// Shows Text in a Label, with an image beside it when ShowIcon is on, and answers taps. Unlike
    /// Syncfusion's SfButton, it paints no background, border or rounded corners, so BorderColor,
    /// BorderWidth and CornerRadius are only stored and change nothing on screen.
    /// </summary>
    public class SfButton : ContentView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SfButton), null);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfButton), Color.Default);

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(SfButton), 14d);

        public static readonly BindableProperty FontAttributesProperty =
            BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(SfButton), FontAttributes.None);

        public static readonly BindableProperty FontFamilyProperty =
            BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(SfButton), null);

        public static readonly BindableProperty HorizontalTextAlignmentProperty =
            BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(SfButton), TextAlignment.Center);

        public static readonly BindableProperty VerticalTextAlignmentProperty =
            BindableProperty.Create(nameof(VerticalTextAlignment), typeof(TextAlignment), typeof(SfButton), TextAlignment.Center);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(SfButton), Color.Default);

        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(SfButton), 0d);

        // Thickness, not double: the app assigns both Thickness values and plain numbers.
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(Thickness), typeof(SfButton), default(Thickness));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SfButton), null);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(SfButton), null);

        public static readonly BindableProperty ShowIconProperty =
            BindableProperty.Create(nameof(ShowIcon), typeof(bool), typeof(SfButton), false,
                propertyChanged: (b, o, n) => ((SfButton)b).UpdateDefaultContent());

        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(SfButton), null,
                propertyChanged: (b, o, n) => ((SfButton)b).UpdateDefaultContent());

        // The Label that shows Text while the app has set no Content of its own.
        private protected readonly Label TextLabel;

        // What this button put into Content itself; replaced only while it is still shown.
        private View defaultContent;

        public SfButton()
        {
            TextLabel = new Label();
            TextLabel.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            TextLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
            TextLabel.SetBinding(Label.FontSizeProperty, new Binding(nameof(FontSize), source: this));
            TextLabel.SetBinding(Label.FontAttributesProperty, new Binding(nameof(FontAttributes), source: this));
            TextLabel.SetBinding(Label.FontFamilyProperty, new Binding(nameof(FontFamily), source: this));
            TextLabel.SetBinding(Label.HorizontalTextAlignmentProperty, new Binding(nameof(HorizontalTextAlignment), source: this));
            TextLabel.SetBinding(Label.VerticalTextAlignmentProperty, new Binding(nameof(VerticalTextAlignment), source: this));

            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => OnTapped();
            GestureRecognizers.Add(tap);

            UpdateDefaultContent();
        }

        public event EventHandler Clicked;

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        [TypeConverter(typeof(FontAttributesConverter))]
        public FontAttributes FontAttributes
        {
            get { return (FontAttributes)GetValue(FontAttributesProperty); }
            set { SetValue(FontAttributesProperty, value); }
        }

        public string FontFamily
        {
            get { return (string)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        public TextAlignment HorizontalTextAlignment
        {
            get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); }
            set { SetValue(HorizontalTextAlignmentProperty, value); }
        }

        public TextAlignment VerticalTextAlignment
        {
            get { return (TextAlignment)GetValue(VerticalTextAlignmentProperty); }
            set { SetValue(VerticalTextAlignmentProperty, value); }
        }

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

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public bool ShowIcon
        {
            get { return (bool)GetValue(ShowIconProperty); }
            set { SetValue(ShowIconProperty, value); }
        }

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        // What the button shows when the app gives it no Content; ToggleButton adds its mark.
        private protected virtual View CreateDefaultContent()
        {
            if (ShowIcon && ImageSource != null)
            {
                var row = new StackLayout { Orientation = StackOrientation.Horizontal };
                row.Children.Add(new Image { Source = ImageSource });
                row.Children.Add(TextLabel);
                return row;
            }
            return TextLabel;
        }

        private protected void UpdateDefaultContent()
        {
            if (Content != null && Content != defaultContent)
            {
                return;
            }
            if (defaultContent is Layout<View> oldRow)
            {
                oldRow.Children.Remove(TextLabel);
            }
            Content = null;
            defaultContent = CreateDefaultContent();
            Content = defaultContent;
        }

        // A tap on an enabled button: Clicked first, then Command when it can run.
        private protected virtual void OnTapped()
        {
            if (!IsEnabled)
            {
                return;
            }
            Clicked?.Invoke(this, EventArgs.Empty);
            ICommand command = Command;
            object parameter = CommandParameter;
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
