// Stand-in for Syncfusion's SfTextInputLayout (package not served here): a ContentView whose
// XAML content is its InputView (an Entry or Editor). It shows, top to bottom, a Label with Hint,
// the InputView, and a Label with ErrorText in ErrorColor while HasError is true. The other
// settings are kept as set. Written from how the app calls it.
using Xamarin.Forms;

namespace Syncfusion.XForms.TextInputLayout
{
    /// <summary>
    /// The hint stays a plain Label above the InputView rather than floating into the field as in
    /// Syncfusion's SfTextInputLayout, and no filled or outlined container is painted around the
    /// input.
    /// </summary>
    [ContentProperty(nameof(InputView))]
    public class SfTextInputLayout : ContentView
    {
        public static readonly BindableProperty InputViewProperty =
            BindableProperty.Create(nameof(InputView), typeof(View), typeof(SfTextInputLayout), null,
                propertyChanged: (b, o, n) => ((SfTextInputLayout)b).OnInputViewChanged((View)o, (View)n));

        public static readonly BindableProperty HintProperty =
            BindableProperty.Create(nameof(Hint), typeof(string), typeof(SfTextInputLayout), null);

        public static readonly BindableProperty HasErrorProperty =
            BindableProperty.Create(nameof(HasError), typeof(bool), typeof(SfTextInputLayout), false);

        public static readonly BindableProperty ErrorTextProperty =
            BindableProperty.Create(nameof(ErrorText), typeof(string), typeof(SfTextInputLayout), null);

        public static readonly BindableProperty ErrorColorProperty =
            BindableProperty.Create(nameof(ErrorColor), typeof(Color), typeof(SfTextInputLayout), Color.Default);

        private readonly StackLayout stack;
        private readonly Label hintLabel;
        private readonly Label errorLabel;
        private LabelStyle hintLabelStyle;
        private LabelStyle errorLabelStyle;

        public SfTextInputLayout()
        {
            hintLabel = new Label();
            hintLabel.SetBinding(Label.TextProperty, new Binding(nameof(Hint), source: this));

            errorLabel = new Label();
            errorLabel.SetBinding(Label.TextProperty, new Binding(nameof(ErrorText), source: this));
            errorLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(ErrorColor), source: this));
            errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(HasError), source: this));

            stack = new StackLayout { Spacing = 0 };
            stack.Children.Add(hintLabel);
            stack.Children.Add(errorLabel);
            Content = stack;
        }

        public View InputView
        {
            get { return (View)GetValue(InputViewProperty); }
            set { SetValue(InputViewProperty, value); }
        }

        public string Hint
        {
            get { return (string)GetValue(HintProperty); }
            set { SetValue(HintProperty, value); }
        }

        public bool HasError
        {
            get { return (bool)GetValue(HasErrorProperty); }
            set { SetValue(HasErrorProperty, value); }
        }

        public string ErrorText
        {
            get { return (string)GetValue(ErrorTextProperty); }
            set { SetValue(ErrorTextProperty, value); }
        }

        public Color ErrorColor
        {
            get { return (Color)GetValue(ErrorColorProperty); }
            set { SetValue(ErrorColorProperty, value); }
        }

        public LabelStyle HintLabelStyle
        {
            get
            {
                return hintLabelStyle;
            }
            set
            {
                hintLabelStyle = value;
                ApplyStyle(hintLabel, value);
            }
        }

        public LabelStyle ErrorLabelStyle
        {
            get
            {
                return errorLabelStyle;
            }
            set
            {
                errorLabelStyle = value;
                ApplyStyle(errorLabel, value);
            }
        }

        /// <summary>
        /// ContainerType and the four settings after it are only stored here and change nothing on
        /// screen, while Syncfusion's control uses them for its container, floating hint,
        /// password-visibility toggle, focus colour and outline corners.
        /// </summary>
        public ContainerType ContainerType { get; set; }

        public bool EnableFloating { get; set; }

        public bool EnablePasswordVisibilityToggle { get; set; }

        public Color FocusedColor { get; set; }

        public double OutlineCornerRadius { get; set; }

        private static void ApplyStyle(Label label, LabelStyle style)
        {
            if (style != null && style.FontSize > 0)
            {
                label.FontSize = style.FontSize;
            }
        }

        private void OnInputViewChanged(View oldView, View newView)
        {
            if (oldView != null)
            {
                stack.Children.Remove(oldView);
            }
            if (newView != null)
            {
                stack.Children.Insert(1, newView);
            }
        }
    }
}
