/*
 * Builds the POS server page in code and keeps the selected server in step with the list.
 * InitializeComponent sets the page resources, then lays out a header, a find button, the server
 * list, network status and action buttons, a footer and a busy overlay, all bound to the
 * auto-wired view model. FindResource resolves styles, fonts and colours from the page dictionary
 * or the application's. OnAppearing and OnDisappearing attach and detach the list's selection
 * handler, and leaving the page also tears down popups.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Rg.Plugins.Popup.Services;
using FormsControls.Base;
using SolroNia.Converters;
using SolroNia.Models;
using SolroNia.Utility;

namespace SolroNia.Views
{
    public partial class ServerAddressView : ContentPage, IAnimationPage
    {
        #region INSTANCE VARIABLES -------------------------------------------------------------------

        /// <summary>
        /// While non-null, back presses go to platform default handling, and leaving the page
        /// dismisses it.
        /// </summary>
        TryAgainAlertPopup tryPopup;
        /// <summary>
        /// Written only by the selection handler; it is null whenever the list has no selected
        /// item.
        /// </summary>
        ServerAddress _oSelectedServer = null;
        /// <summary>
        /// Created in InitializeComponent; OnAppearing and OnDisappearing dereference it, so it
        /// must exist before the page first appears.
        /// </summary>
        Syncfusion.ListView.XForms.SfListView listView;

        #endregion INSTANCE VARIABLES ----------------------------------------------------------------------


        #region CONSTRUCTORS -------------------------------------------------------------------

        #endregion CONSTRUCTORS ----------------------------------------------------------------------


        #region OVERRIDING METHODS -------------------------------------------------------------------

        protected override void OnAppearing()
        {
            base.OnAppearing();

            listView.SelectionChanged += ServerAddressListView_SelectionChanged;
        }

        protected override void OnDisappearing()
        {
            // Unsubscribing here pairs with the subscription in OnAppearing, so repeated
            // appear/disappear cycles never attach the handler more than once.
            listView.SelectionChanged -= ServerAddressListView_SelectionChanged;

            tryPopup?.DismissAlert();

            // Leaving this page always clears the payment-amount flag on the shared AppData
            // instance.
            Singleton<AppData>.Instance.ShowPaymentAmount = false;

            PopupNavigation.Instance.RemovePageAsync(Application.AlertPage);

            base.OnDisappearing();
        }

        /// <summary>
        /// Returning false hands the back press to the platform's default handling; true consumes
        /// it. While the retry popup exists the press is not swallowed here; while any popup is
        /// open it goes to the popups only.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (tryPopup != null)
                return false;

            if (PopupNavigation.Instance != null)
            {
                if (PopupNavigation.Instance.PopupStack != null && PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    // Open popups get the back press as a message so they can close themselves;
                    // this page does not pop them directly.
                    MessagingCenter.Send(Application.Current, "BackButtonPressed");
                    return true;
                }
            }

            // With no popups open the press is still consumed, so the hardware back button never
            // leaves this page unless the retry popup exists.
            return true;
        }

        #endregion OVERRIDING METHODS ----------------------------------------------------------------------

        #region INTERFACE METHODS --------------------------------------------------------------------
        public void AutoCompleteTextBoxPropertyChanged()
        {
 
        }
        #endregion INTERFACE METHODS -----------------------------------------------------------------

        #region GENERAL EVENT HANDLERS ---------------------------------------------------------------

        #endregion GENERAL EVENT HANDLERS ------------------------------------------------------------


        #region METHODS

        /// <summary>
        /// Resources is replaced before any FindResource call, so keys such as "TitleLabelStyle" or
        /// "NavigationBarBackgroundColor" fall through to the application dictionary. On Android,
        /// lineHeight is 20 and the header and footer rows are 64 units high; elsewhere LineHeight
        /// stays -1, the property default, and on platforms other than Android and iOS those rows
        /// become star rows sharing space with the list.
        /// </summary>
        private void InitializeComponent()
        {
            double lineHeight = Device.RuntimePlatform == Device.Android ? 20d : -1d;
            GridLength barHeight = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS
                ? new GridLength(64)
                : GridLength.Star;

            var labelStyle = new Style(typeof(Label));
            labelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Red });
            labelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 30d });

            Resources = new ResourceDictionary
            {
                { "LastItemConverter", new LastItemConverter() },
                { "SelectedTextColorConverter", new SelectedTextColorConverter() },
                { "POSServer", new CurrentQOrderServiceAddressConverter() },
                { "LabelStyle", labelStyle }
            };

            SetValue(ViewModelLocator.AutoWireViewModelProperty, true);
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetTitleView(this, new Label
            {
                Text = "Servers",
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            });

            var mainGrid = new Grid();
            AbsoluteLayout.SetLayoutBounds(mainGrid, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(mainGrid, AbsoluteLayoutFlags.All);
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = barHeight });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = barHeight });

            // Header bar
            var headerGrid = new Grid { BackgroundColor = FindResource<Color>("NavigationBarBackgroundColor") };
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var homeButton = new ImageButton
            {
                HorizontalOptions = LayoutOptions.Start,
                BackgroundColor = Color.Transparent,
                Source = "icons_home.png",
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(20, 15, 0, 10)
            };
            homeButton.SetBinding(ImageButton.CommandProperty, "BackCommand");

            var homeGrid = new Grid();
            homeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            homeGrid.Children.Add(homeButton, 0, 0);
            headerGrid.Children.Add(homeGrid, 0, 0);

            var titleLabel = new Label
            {
                Style = FindResource<Style>("TitleLabelStyle"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                LineHeight = lineHeight,
                Text = "POS Server"
            };
            headerGrid.Children.Add(titleLabel, 1, 0);
            mainGrid.Children.Add(headerGrid, 0, 0);

            // Find server button
            var findGrid = new Grid();
            findGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            findGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });

            var searchImage = new Image
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Source = "icons_search.png",
                Margin = new Thickness(20, 0, 0, 0),
                WidthRequest = 30,
                HeightRequest = 30
            };
            var findLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                Margin = new Thickness(0, 0, 20, 0),
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                LineHeight = lineHeight,
                FontFamily = FindResource<string>("RobotoRegular"),
                FontSize = FindResource<double>("FontDefaultButtonPopup"),
                TextColor = Color.White,
                Text = "Find POS Server"
            };
            var findContent = new Grid();
            findContent.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            findContent.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) });
            findContent.Children.Add(searchImage, 0, 0);
            findContent.Children.Add(findLabel, 1, 0);

            var findButton = new Syncfusion.XForms.Buttons.SfButton
            {
                Style = FindResource<Style>("SingleButtonStyle"),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Fill,
                Margin = new Thickness(20, 20, 80, 0),
                WidthRequest = 300,
                BackgroundColor = Color.FromRgb(58, 58, 59)
            };
            findButton.SetBinding(Syncfusion.XForms.Buttons.SfButton.CommandProperty, "RefreshPOSServersCommand");
            findButton.Content = findContent;

            var findStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Spacing = 0
            };
            findStack.Children.Add(findButton);
            findGrid.Children.Add(findStack, 1, 0);
            mainGrid.Children.Add(findGrid, 0, 1);

            // Server list
            listView = new Syncfusion.ListView.XForms.SfListView
            {
                Margin = new Thickness(85, 0, 85, 0),
                BackgroundColor = Color.Transparent
            };
            listView.SetBinding(Syncfusion.ListView.XForms.SfListView.ItemsSourceProperty, "ListAddress");
            listView.SelectionMode = Syncfusion.ListView.XForms.SelectionMode.None;
            listView.SelectionGesture = Syncfusion.ListView.XForms.TouchGesture.Tap;
            listView.SelectionBackgroundColor = Color.FromRgb(236, 236, 236);
            listView.SetBinding(Syncfusion.ListView.XForms.SfListView.TapCommandProperty, "ItemSelectedCommand");
            listView.SetBinding(Syncfusion.ListView.XForms.SfListView.TapCommandParameterProperty, "Address");
            listView.SetBinding(Syncfusion.ListView.XForms.SfListView.IsBusyProperty, "IsBusy");
            listView.IsStickyHeader = true;
            listView.ItemSize = 70;
            listView.HeaderTemplate = CreateServerHeaderTemplate();
            listView.ItemTemplate = new DataTemplate(new ServerRowTemplate { parentValues = new object[] { this } }.LoadDataTemplate);
            mainGrid.Children.Add(listView, 0, 2);

            // Network status and actions
            var actionsGrid = new Grid();
            actionsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            actionsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            actionsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
            actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6, GridUnitType.Star) });

            var networkStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Spacing = 0
            };
            networkStack.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("ResultCheckNetwork", converter: FindResource<IValueConverter>("CheckBoolConverter")));

            var networkGrid = new Grid();
            networkGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            networkGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var networkCaptionLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Fill,
                Margin = new Thickness(85, 0, 50, 0),
                BackgroundColor = Color.Transparent,
                HeightRequest = 50,
                LineHeight = lineHeight,
                FontFamily = FindResource<string>("RobotoRegular"),
                FontSize = FindResource<double>("FontDefaultButtonPopup"),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                Text = "Network Status: "
            };
            networkGrid.Children.Add(networkCaptionLabel, 0, 0);

            var networkResultLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Fill,
                Margin = new Thickness(-50, 0, 0, 0),
                BackgroundColor = Color.Transparent,
                HeightRequest = 50,
                LineHeight = lineHeight,
                FontFamily = FindResource<string>("RobotoRegular"),
                FontSize = FindResource<double>("FontDefaultButtonPopup"),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            networkResultLabel.SetBinding(Label.TextColorProperty, "ResultCheckNetwork_Color");
            networkResultLabel.SetBinding(Label.TextProperty, "ResultCheckNetwork");
            networkGrid.Children.Add(networkResultLabel, 1, 0);

            networkStack.Children.Add(networkGrid);
            actionsGrid.Children.Add(networkStack, 0, 0);

            var checkInternetLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Margin = new Thickness(0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = FindResource<string>("RobotoRegular"),
                FontSize = FindResource<double>("FontDefaultButtonPopup"),
                TextColor = Color.White,
                Text = "Check Internet"
            };
            var checkInternetButton = new Syncfusion.XForms.Buttons.SfButton
            {
                Style = FindResource<Style>("SingleButtonStyle"),
                BackgroundColor = Color.FromRgb(58, 58, 59),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(80, 0, 120, 0),
                WidthRequest = 250
            };
            checkInternetButton.SetBinding(Syncfusion.XForms.Buttons.SfButton.CommandProperty, "PingGoogleCommand");
            checkInternetButton.Content = checkInternetLabel;

            var checkInternetStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Spacing = 0
            };
            checkInternetStack.Children.Add(checkInternetButton);
            actionsGrid.Children.Add(checkInternetStack, 0, 1);

            var manualLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Margin = new Thickness(0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                LineHeight = lineHeight,
                FontFamily = FindResource<string>("RobotoRegular"),
                FontSize = FindResource<double>("FontDefaultButtonPopup"),
                TextColor = Color.White,
                Text = "Enter POS Server IP Address Manually"
            };
            var manualButton = new Syncfusion.XForms.Buttons.SfButton
            {
                Style = FindResource<Style>("SingleButtonStyle"),
                BackgroundColor = FindResource<Color>("IconBackgroundColor"),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 80, 0),
                WidthRequest = 480
            };
            manualButton.SetBinding(Syncfusion.XForms.Buttons.SfButton.CommandProperty, "AddPOSServerCommand");
            manualButton.Content = manualLabel;

            var manualStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Fill,
                Spacing = 0
            };
            manualStack.Children.Add(manualButton);
            actionsGrid.Children.Add(manualStack, 1, 1);

            var spacerStack = new StackLayout();
            Grid.SetRow(spacerStack, 2);
            actionsGrid.Children.Add(spacerStack);

            mainGrid.Children.Add(actionsGrid, 0, 3);

            // Footer bar
            var footerGrid = new Grid { BackgroundColor = FindResource<Color>("NavigationBarBackgroundColor") };
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var deviceIpLabel = new Label
            {
                Style = FindResource<Style>("TitleLabelStyle"),
                Margin = new Thickness(85, 0, 0, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineHeight = lineHeight
            };
            deviceIpLabel.SetBinding(Label.TextProperty, "DeviceIPAddress");
            footerGrid.Children.Add(deviceIpLabel, 0, 0);

            var terminalLabel = new Label
            {
                Style = FindResource<Style>("TitleLabelStyle"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                LineHeight = lineHeight
            };
            terminalLabel.SetBinding(Label.TextProperty, "SNTerminal");
            footerGrid.Children.Add(terminalLabel, 1, 0);

            var versionLabel = new Label
            {
                Style = FindResource<Style>("TitleLabelStyle"),
                Margin = new Thickness(0, 0, 85, 0),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                LineHeight = lineHeight
            };
            versionLabel.SetBinding(Label.TextProperty, "AppVersion");
            footerGrid.Children.Add(versionLabel, 2, 0);

            mainGrid.Children.Add(footerGrid, 0, 4);

            // Busy indicator
            var busyIndicator = new FFImageLoading.Forms.CachedImage
            {
                HeightRequest = 50,
                WidthRequest = 50,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                Source = "Activity_Indicator.gif"
            };
            AbsoluteLayout.SetLayoutBounds(busyIndicator, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(busyIndicator, AbsoluteLayoutFlags.All);
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");

            var rootLayout = new AbsoluteLayout
            {
                BackgroundColor = Color.White,
                Margin = new Thickness(0)
            };
            rootLayout.Children.Add(mainGrid);
            rootLayout.Children.Add(busyIndicator);

            Content = rootLayout;
        }

        /// <summary>
        /// Page resources shadow application resources with the same key. A key missing from both
        /// throws when the application dictionary is indexed, and a value of the wrong type throws
        /// on the cast.
        /// </summary>
        private T FindResource<T>(string key)
        {
            if (Resources.TryGetValue(key, out object value))
                return (T)value;

            return (T)Application.Current.Resources[key];
        }

        #endregion METHODS

        /// <summary>
        /// Keeps _oSelectedServer in step with the list; a non-ServerAddress item yields null.
        /// </summary>
        private void ServerAddressListView_SelectionChanged(object sender, Syncfusion.ListView.XForms.ItemSelectionChangedEventArgs e)
        {
            if (listView.SelectedItem != null)
                _oSelectedServer = listView.SelectedItem as ServerAddress;
            else
                _oSelectedServer = null;
        }

    }
}
