// Stand-in for Syncfusion's ToggleButton, the common base of SfCheckBox and SfRadioButton
// (package not served here). It adds IsChecked (bool?) and the checked/unchecked colours to
// SfButton; its default content is a mark Label ("[x]"/"[ ]" or "(o)"/"( )") followed by the
// Text Label. When IsChecked changes it moves to the "Checked" or "Unchecked" visual state, whose
// groups the app defines, and raises StateChanged. Written from how the app calls it.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class ToggleButton : SfButton
    {
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool?), typeof(ToggleButton), false,
                propertyChanged: (b, o, n) => ((ToggleButton)b).OnIsCheckedChanged());

        public static readonly BindableProperty CheckedColorProperty =
            BindableProperty.Create(nameof(CheckedColor), typeof(Color), typeof(ToggleButton), Color.Default,
                propertyChanged: (b, o, n) => ((ToggleButton)b).UpdateMark());

        public static readonly BindableProperty UncheckedColorProperty =
            BindableProperty.Create(nameof(UncheckedColor), typeof(Color), typeof(ToggleButton), Color.Default,
                propertyChanged: (b, o, n) => ((ToggleButton)b).UpdateMark());

        // Initialised before the SfButton constructor asks for the default content.
        private readonly Label markLabel = new Label();

        public ToggleButton()
        {
            UpdateMark();
        }

        public event EventHandler<StateChangedEventArgs> StateChanged;

        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public Color CheckedColor
        {
            get { return (Color)GetValue(CheckedColorProperty); }
            set { SetValue(CheckedColorProperty, value); }
        }

        public Color UncheckedColor
        {
            get { return (Color)GetValue(UncheckedColorProperty); }
            set { SetValue(UncheckedColorProperty, value); }
        }

        // The text shown in the mark Label for the given state.
        private protected virtual string MarkFor(bool? isChecked)
        {
            return isChecked == true ? "[x]" : "[ ]";
        }

        // Sets IsChecked as a user's tap would: a one-way binding on IsChecked stays in place
        // and a two-way one writes the new value back.
        private protected void SetCheckedFromTap(bool? value)
        {
            SetValueFromRenderer(IsCheckedProperty, value);
        }

        private protected override View CreateDefaultContent()
        {
            var row = new StackLayout { Orientation = StackOrientation.Horizontal };
            row.Children.Add(markLabel);
            row.Children.Add(TextLabel);
            return row;
        }

        private void OnIsCheckedChanged()
        {
            UpdateMark();
            VisualStateManager.GoToState(this, IsChecked == true ? "Checked" : "Unchecked");
            StateChanged?.Invoke(this, new StateChangedEventArgs());
        }

        private void UpdateMark()
        {
            markLabel.Text = MarkFor(IsChecked);
            markLabel.TextColor = IsChecked == true ? CheckedColor : UncheckedColor;
        }
    }
}
