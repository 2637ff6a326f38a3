/*
 * Builds the employee-login popup entirely in code: a frame holding an AbsoluteLayout with the
 * login content and a full-size overlay on top. InitializeComponent assembles the tree from
 * CreateInputView (ID entry, remember-me box, error text), CreateCompleteView (numeric pad and
 * Sign In button) and CreateNumericPad. The controls do no work themselves: they bind by name to
 * properties and commands on the BindingContext, which is set elsewhere. Digit keys send their
 * text to InputEmployeeIDCommand, while pressing Done on the entry and tapping Sign In both reach
 * PasswordInputCompletedCommand. Shared helpers add the 3:4:3 column split, pressed-state colours
 * and application-resource lookups.
 */
using System.Collections.Generic;
using System.Linq;

using SolroNia.Behaviors;
using SolroNia.ControlUI;

using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;

using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.TextInputLayout;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    public partial class EmployeeLoginView : PopupPage
    {
        /// <summary>
        /// Shared by the title, entry, focus colour and keypad text so they all use the same dark
        /// blue.
        /// </summary>
        private static readonly Color DarkBlue = Color.FromHex("#011250");
        private static readonly Color LightBackground = Color.FromHex("#F7F8FA");

        /// <summary>
        /// These fields are assigned while the tree is built and stay null until
        /// InitializeComponent has run.
        /// </summary>
        private Frame frameLogin;
        private StackLayout LoginView;
        private StackLayout Stack_InputView;
        private SoftkeyboardDisabledEntry inputPassword;
        private SfCheckBox checkboxKeepMe;
        private StackLayout Stack_CompleteView;
        private StackLayout Stack_NumericPad;
        private Grid Grid_NumericPad;
        private StackLayout viewPreventMulitiClick;

        /// <summary>
        /// Must run before the page is shown. It replaces Resources with a new dictionary and sets
        /// Content last, after the whole tree exists.
        /// </summary>
        private void InitializeComponent()
        {
            var textSize = new OnPlatform<double>();
            textSize.Platforms.Add(new On { Platform = new List<string> { "iOS", "UWP" }, Value = 16d });
            textSize.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = 30d });

            var lblStyle = new Style(typeof(Label));
            lblStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Large, typeof(Label)) });

            var pageResources = new ResourceDictionary();
            pageResources.Add("textSize", textSize);
            pageResources.Add("lblStyle", lblStyle);
            Resources = pageResources;

            Animation = new ScaleAnimation
            {
                PositionIn = MoveAnimationOptions.Top,
                PositionOut = MoveAnimationOptions.Bottom,
                ScaleIn = 1.2,
                ScaleOut = 0.8,
                DurationIn = 400,
                DurationOut = 200,
                EasingIn = Easing.SinOut,
                EasingOut = Easing.SinIn,
                HasBackgroundAnimation = true
            };

            frameLogin = new Frame
            {
                StyleId = "frameLogin",
                BackgroundColor = LightBackground,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 0f,
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };

            var rootLayout = new AbsoluteLayout();

            LoginView = new StackLayout { StyleId = "LoginView" };
            AbsoluteLayout.SetLayoutBounds(LoginView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(LoginView, AbsoluteLayoutFlags.All);
            LoginView.SetBinding(VisualElement.IsVisibleProperty, "VisibleLoginView");

            LoginView.Children.Add(CreateInputView());
            LoginView.Children.Add(CreateCompleteView());
            rootLayout.Children.Add(LoginView);

            viewPreventMulitiClick = new StackLayout
            {
                StyleId = "viewPreventMulitiClick",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = new Color(0, 0, 0, 0)
            };
            AbsoluteLayout.SetLayoutBounds(viewPreventMulitiClick, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(viewPreventMulitiClick, AbsoluteLayoutFlags.All);
            viewPreventMulitiClick.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            rootLayout.Children.Add(viewPreventMulitiClick);

            frameLogin.Content = rootLayout;
            Content = frameLogin;
        }

        /// <summary>
        /// Builds the upper section with the back button, title, masked ID entry, remember-me
        /// checkbox and error message. It stores the section and its entry and checkbox in fields
        /// and returns the section to InitializeComponent.
        /// </summary>
        private View CreateInputView()
        {
            Stack_InputView = new StackLayout
            {
                StyleId = "Stack_InputView",
                BackgroundColor = LightBackground
            };
            Grid.SetRow(Stack_InputView, 0);

            // The 50 padding applies on every side. On a 1000-wide grid that leaves 900 for the
            // 3:4:3 star columns, giving 270, 360 and 270, with the inputs in the middle column.
            var inputGrid = new Grid { Padding = new Thickness(50) };
            inputGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            inputGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Row 2 is a fixed 20-unit gap between the entry and the checkbox. Nothing is placed
            // in it.
            inputGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            inputGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            inputGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            AddStarColumns(inputGrid);

            var backLayout = new StackLayout { HorizontalOptions = LayoutOptions.Start };
            Grid.SetRow(backLayout, 0);
            Grid.SetColumn(backLayout, 0);
            // The string "false" is passed as the parameter to ClosePopupCommand when the back
            // button is tapped.
            var backButton = new ImageButton
            {
                Aspect = Aspect.AspectFit,
                Source = "icons_back_black",
                BackgroundColor = Color.Transparent,
                CommandParameter = "false"
            };
            backButton.SetBinding(ImageButton.CommandProperty, "ClosePopupCommand");
            backLayout.Children.Add(backButton);
            inputGrid.Children.Add(backLayout);

            // The cast unboxes the resource, so "FontMedium" must be stored as a double. Any other
            // numeric type throws InvalidCastException here.
            var titleLabel = new Label
            {
                FontSize = (double)GetAppResource("FontMedium"),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = DarkBlue,
                Text = "Enter Your ID:"
            };
            Grid.SetRow(titleLabel, 0);
            Grid.SetColumn(titleLabel, 1);
            inputGrid.Children.Add(titleLabel);

            var inputLayoutHolder = new StackLayout();
            Grid.SetRow(inputLayoutHolder, 1);
            Grid.SetColumn(inputLayoutHolder, 1);

            var inputLayout = new SfTextInputLayout
            {
                EnablePasswordVisibilityToggle = true,
                HeightRequest = 60,
                ContainerType = ContainerType.None,
                FocusedColor = DarkBlue,
                ErrorColor = Color.FromHex("#B00020"),
                ErrorText = "Invalid employee ID"
            };
            // The error colour and "Invalid employee ID" text show only while the bound
            // InvalidEmployeeID is true.
            inputLayout.SetBinding(SfTextInputLayout.HasErrorProperty, "InvalidEmployeeID");

            // The entry masks its text and two-way binds it to EmployeeID, which also receives
            // keypad input through InputEmployeeIDCommand.
            inputPassword = new SoftkeyboardDisabledEntry
            {
                StyleId = "inputPassword",
                IsPassword = true,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Entry)),
                TextColor = DarkBlue,
                Keyboard = Keyboard.Numeric,
                ReturnType = ReturnType.Done
            };
            inputPassword.SetBinding(Entry.TextProperty, "EmployeeID");
            // Runs on every text change, whether the change comes from typing or from the bound
            // EmployeeID.
            inputPassword.TextChanged += inputPassword_TextChanged;

            // Turns the entry's Completed event, raised by the Done key, into a call to
            // PasswordInputCompletedCommand. This is the same command the Sign In button uses.
            var completedBehavior = new EventToCommandBehavior();
            completedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Completed");
            completedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "PasswordInputCompletedCommand");
            inputPassword.Behaviors.Add(completedBehavior);

            inputLayout.InputView = inputPassword;
            inputLayoutHolder.Children.Add(inputLayout);
            inputGrid.Children.Add(inputLayoutHolder);

            checkboxKeepMe = new SfCheckBox
            {
                StyleId = "checkboxKeepMe",
                CheckedColor = Color.FromHex("#3A88FE"),
                Text = "Keep me signed in"
            };
            checkboxKeepMe.SetValue(SfCheckBox.CornerRadiusProperty, 20d);
            Grid.SetRow(checkboxKeepMe, 3);
            Grid.SetColumn(checkboxKeepMe, 1);
            // TwoWay lets ticking the box write RememberMe back to the bound model, and lets the
            // model preset it.
            checkboxKeepMe.SetBinding(ToggleButton.IsCheckedProperty, new Binding("RememberMe", BindingMode.TwoWay));
            inputGrid.Children.Add(checkboxKeepMe);

            var errorLayout = new StackLayout();
            Grid.SetRow(errorLayout, 4);
            Grid.SetColumn(errorLayout, 1);
            // Visibility and message come from two separate properties, ERRORVisible and ERROR, so
            // both must be set for a message to appear.
            errorLayout.SetBinding(VisualElement.IsVisibleProperty, "ERRORVisible");
            var errorLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Red,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                FontFamily = "Tahoma"
            };
            errorLabel.SetBinding(Label.TextProperty, "ERROR");
            errorLayout.Children.Add(errorLabel);
            inputGrid.Children.Add(errorLayout);

            Stack_InputView.Children.Add(inputGrid);
            return Stack_InputView;
        }

        /// <summary>
        /// Builds the lower section. The numeric pad fills the star-height first row, a fixed
        /// 27-unit row separates it, and the Sign In button sits in the auto-height last row. The
        /// pad and the button both use the middle column.
        /// </summary>
        private View CreateCompleteView()
        {
            Stack_CompleteView = new StackLayout
            {
                StyleId = "Stack_CompleteView",
                BackgroundColor = Color.White
            };
            Grid.SetRow(Stack_CompleteView, 1);

            var completeGrid = new Grid { Padding = new Thickness(0) };
            completeGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            completeGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(27) });
            completeGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            AddStarColumns(completeGrid);

            completeGrid.Children.Add(CreateNumericPad());

            var signInButton = new SfButton
            {
                Style = (Style)GetAppResource("SingleButtonStyle"),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = (Color)GetAppResource("IconBackgroundColor")
            };
            Grid.SetRow(signInButton, 2);
            Grid.SetColumn(signInButton, 1);
            signInButton.SetBinding(SfButton.CommandProperty, "PasswordInputCompletedCommand");

            var signInLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Margin = new Thickness(0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            // The LineHeight of 20 is set only on Android. Other platforms keep the label's
            // default line height.
            if (Device.RuntimePlatform == Device.Android)
            {
                signInLabel.LineHeight = 20;
            }
            // These lookups go through GetAppResource, so the fonts and sizes must already exist
            // in the application resources.
            signInLabel.FontFamily = (string)GetAppResource("RobotoRegular");
            signInLabel.FontSize = (double)GetAppResource("FontDefaultButtonPopup");
            signInLabel.TextColor = Color.White;
            signInLabel.Text = "Sign In";
            signInButton.Content = signInLabel;
            completeGrid.Children.Add(signInButton);

            Stack_CompleteView.Children.Add(completeGrid);
            return Stack_CompleteView;
        }

        /// <summary>
        /// Builds the keypad. Each of the four rows is its own Grid, positioned in Grid_NumericPad
        /// by row index. Each button takes a column index from 0 to 2.
        /// </summary>
        private View CreateNumericPad()
        {
            var numericButtonStyle = new Style(typeof(SfButton));
            numericButtonStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            numericButtonStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            numericButtonStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 80d });
            numericButtonStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 100d });
            numericButtonStyle.Setters.Add(new Setter { Property = SfButton.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            numericButtonStyle.Setters.Add(new Setter { Property = SfButton.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
            numericButtonStyle.Setters.Add(new Setter { Property = SfButton.FontSizeProperty, Value = GetAppResource("FontMedium") });
            numericButtonStyle.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = DarkBlue });

            var numericPadResources = new ResourceDictionary();
            // The same Style instance is also given straight to every key below.
            numericPadResources.Add("Style_NumericButton", numericButtonStyle);

            Stack_NumericPad = new StackLayout
            {
                StyleId = "Stack_NumericPad",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#F7FBFD"),
                Resources = numericPadResources
            };
            Grid.SetRow(Stack_NumericPad, 0);
            Grid.SetColumn(Stack_NumericPad, 1);

            // The -7 bottom margin pulls the following Grid_NumericPad up by 7 units.
            var numericPadHeader = new Grid
            {
                Margin = new Thickness(0, 0, 0, -7),
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            for (int i = 0; i < 3; i++)
            {
                numericPadHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            }
            for (int i = 0; i < 4; i++)
            {
                numericPadHeader.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            Stack_NumericPad.Children.Add(numericPadHeader);

            Grid_NumericPad = new Grid { StyleId = "Grid_NumericPad" };

            var firstRow = CreateNumericRow(0);
            firstRow.Children.Add(CreateNumericButton(numericButtonStyle, "1", 0));
            firstRow.Children.Add(CreateNumericButton(numericButtonStyle, "2", 1));
            firstRow.Children.Add(CreateNumericButton(numericButtonStyle, "3", 2));
            Grid_NumericPad.Children.Add(firstRow);

            var secondRow = CreateNumericRow(1);
            secondRow.Children.Add(CreateNumericButton(numericButtonStyle, "4", 0));
            secondRow.Children.Add(CreateNumericButton(numericButtonStyle, "5", 1));
            secondRow.Children.Add(CreateNumericButton(numericButtonStyle, "6", 2));
            Grid_NumericPad.Children.Add(secondRow);

            var thirdRow = CreateNumericRow(2);
            thirdRow.Children.Add(CreateNumericButton(numericButtonStyle, "7", 0));
            thirdRow.Children.Add(CreateNumericButton(numericButtonStyle, "8", 1));
            thirdRow.Children.Add(CreateNumericButton(numericButtonStyle, "9", 2));
            Grid_NumericPad.Children.Add(thirdRow);

            var lastRow = CreateNumericRow(3);
            // "00" is sent as a single two-character parameter, so one tap appends two zeros.
            lastRow.Children.Add(CreateNumericButton(numericButtonStyle, "00", 0));
            lastRow.Children.Add(CreateNumericButton(numericButtonStyle, "0", 1));

            // The clear key is the only one not bound to a command. It uses a Clicked handler and
            // shows an image instead of text.
            var clearButton = new SfButton { Style = numericButtonStyle };
            Grid.SetColumn(clearButton, 2);
            clearButton.Clicked += ButtonClear_Clicked;
            clearButton.Content = new Image
            {
                Source = "ic_numericpad_clear",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 40,
                WidthRequest = 40
            };
            AddPressedStates(clearButton);
            lastRow.Children.Add(clearButton);
            Grid_NumericPad.Children.Add(lastRow);

            Stack_NumericPad.Children.Add(Grid_NumericPad);
            return Stack_NumericPad;
        }

        /// <summary>
        /// Sets only the row index on the new Grid. The caller must add it to Grid_NumericPad for
        /// the index to take effect.
        /// </summary>
        private static Grid CreateNumericRow(int row)
        {
            var rowGrid = new Grid();
            Grid.SetRow(rowGrid, row);
            return rowGrid;
        }

        /// <summary>
        /// The digit is used both as the label and as the command parameter, so the text shown
        /// always matches the value sent.
        /// </summary>
        private static SfButton CreateNumericButton(Style style, string digit, int column)
        {
            var button = new SfButton
            {
                Style = style,
                Text = digit,
                CommandParameter = digit
            };
            Grid.SetColumn(button, column);
            button.SetBinding(SfButton.CommandProperty, "InputEmployeeIDCommand");
            AddPressedStates(button);
            return button;
        }

        /// <summary>
        /// The visual state manager switches between these states by name. The key is white
        /// normally and light grey while pressed. Each call builds a fresh group, because one group
        /// cannot be shared across buttons.
        /// </summary>
        private static void AddPressedStates(SfButton button)
        {
            var commonStates = new VisualStateGroup { Name = "CommonStates" };

            var normal = new VisualState { Name = "Normal" };
            normal.Setters.Add(new Setter { Property = SfButton.BackgroundColorProperty, Value = Color.White });
            commonStates.States.Add(normal);

            var pressed = new VisualState { Name = "Pressed" };
            pressed.Setters.Add(new Setter { Property = SfButton.BackgroundColorProperty, Value = Color.LightGray });
            commonStates.States.Add(pressed);

            VisualStateManager.GetVisualStateGroups(button).Add(commonStates);
        }

        /// <summary>
        /// The 3:4:3 weights give the middle column 40% of the width left after padding, and each
        /// side column 30%.
        /// </summary>
        private static void AddStarColumns(Grid grid)
        {
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
        }

        /// <summary>
        /// Looks up the key in the running application's resources. Application.Current must be
        /// set, and a missing key throws instead of returning null.
        /// </summary>
        private static object GetAppResource(string key)
        {
            return Application.Current.Resources[key];
        }
    }
}
