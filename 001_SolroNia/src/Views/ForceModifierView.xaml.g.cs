using SolroNia.ControlUI;
using SolroNia.Utility;
using FFImageLoading.Forms;
using FormsControls.Base;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;

namespace SolroNia.Views
{
    public partial class ForceModifierView : ContentPage, IAnimationPage
    {
        Label LevelID;
        SfListView listViewForceModifier;
        SfListView ListViewModifier;
        ContentView popupShowItem;
        SoftkeyboardDisabledEntry txtQuantity;
        Button ButtonClear;
        ForceModifierView ForceModifierPage;

        private void InitializeComponent()
        {
            double largeLabelSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            double smallLabelSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            LevelID = new Label();
            listViewForceModifier = new SfListView();
            ListViewModifier = new SfListView();
            popupShowItem = new ContentView();
            txtQuantity = new SoftkeyboardDisabledEntry();
            ButtonClear = new Button();
            ForceModifierPage = this;

            var rootLayout = new AbsoluteLayout();
            var mainContainer = new StackLayout();
            var mainGrid = new Grid();
            var headerGrid = new Grid();
            var bodyGrid = new Grid();
            var levelGrid = new Grid();
            var descriptionStack = new StackLayout();
            var separator = new StackLayout();
            var modifierGrid = new Grid();
            var keyboardContainer = new StackLayout();
            var keyboardBody = new StackLayout();
            var quantityRow = new StackLayout();
            var keypadStack = new StackLayout();
            var keypadGrid = new Grid();
            var actionStack = new StackLayout();
            var actionGrid = new Grid();
            var loadingImage = new CachedImage();

            Xamarin.Forms.Internals.INameScope nameScope = Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("ForceModifierPage", this);
            if (StyleId == null)
            {
                StyleId = "ForceModifierPage";
            }
            nameScope.RegisterName("LevelID", LevelID);
            if (LevelID.StyleId == null)
            {
                LevelID.StyleId = "LevelID";
            }
            nameScope.RegisterName("listViewForceModifier", listViewForceModifier);
            if (listViewForceModifier.StyleId == null)
            {
                listViewForceModifier.StyleId = "listViewForceModifier";
            }
            nameScope.RegisterName("ListViewModifier", ListViewModifier);
            if (ListViewModifier.StyleId == null)
            {
                ListViewModifier.StyleId = "ListViewModifier";
            }
            nameScope.RegisterName("popupShowItem", popupShowItem);
            if (popupShowItem.StyleId == null)
            {
                popupShowItem.StyleId = "popupShowItem";
            }
            nameScope.RegisterName("txtQuantity", txtQuantity);
            if (txtQuantity.StyleId == null)
            {
                txtQuantity.StyleId = "txtQuantity";
            }
            nameScope.RegisterName("ButtonClear", ButtonClear);
            if (ButtonClear.StyleId == null)
            {
                ButtonClear.StyleId = "ButtonClear";
            }

            var buttonStyle = new Style(typeof(SfButton));
            buttonStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Fill });
            buttonStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Fill });
            buttonStyle.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = Color.White });
            buttonStyle.Setters.Add(new Setter { Property = SfButton.FontAttributesProperty, Value = FontAttributes.Bold });
            buttonStyle.Setters.Add(new Setter { Property = SfButton.BackgroundColorProperty, Value = Color.Black });
            buttonStyle.Setters.Add(new Setter { Property = SfButton.FontSizeProperty, Value = 25d });
            buttonStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 80d });
            var keyboardResources = new ResourceDictionary();
            keyboardResources.Add("buttonStyle", buttonStyle);

            SetValue(ViewModelLocator.AutoWireViewModelProperty, true);
            NavigationPage.SetHasNavigationBar(this, false);

            mainContainer.BackgroundColor = Color.Black;
            mainContainer.Orientation = StackOrientation.Vertical;
            AbsoluteLayout.SetLayoutBounds(mainContainer, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(mainContainer, AbsoluteLayoutFlags.All);

            mainGrid.BackgroundColor = Color.Black;
            mainGrid.VerticalOptions = LayoutOptions.FillAndExpand;
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            Grid.SetRow(headerGrid, 0);
            headerGrid.HeightRequest = 30;
            headerGrid.BackgroundColor = Color.FromHex("#1A1A1A");
            headerGrid.Padding = new Thickness(10);
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var itemNameLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = largeLabelSize,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(itemNameLabel, 0);
            itemNameLabel.SetBinding(Label.TextProperty, "ItemViewModelCurrent.ItemNameModify");
            headerGrid.Children.Add(itemNameLabel);
            mainGrid.Children.Add(headerGrid);

            Grid.SetRow(bodyGrid, 1);
            bodyGrid.BackgroundColor = Color.FromHex("#EFEFF4");
            bodyGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            bodyGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
            bodyGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            Grid.SetColumn(levelGrid, 0);
            levelGrid.Margin = new Thickness(0, 0, -5, 0);
            levelGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            levelGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            levelGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetColumn(descriptionStack, 0);
            var descriptionLabel = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center
            };
            var description = new FormattedString();
            description.Spans.Add(new Span { Text = "M ", TextColor = Color.Black, FontSize = largeLabelSize });
            description.Spans.Add(new Span { Text = "(Multiselect - Allow to select more than one modifier)", FontSize = smallLabelSize });
            description.Spans.Add(new Span { Text = "  S ", TextColor = Color.Black, FontSize = largeLabelSize });
            description.Spans.Add(new Span { Text = "(Allow to skip)", FontSize = smallLabelSize });
            descriptionLabel.FormattedText = description;
            descriptionStack.Children.Add(descriptionLabel);
            levelGrid.Children.Add(descriptionStack);

            LevelID.SetBinding(Label.TextProperty, "ItemSelectedItem.LevelID");
            LevelID.IsVisible = false;
            levelGrid.Children.Add(LevelID);

            Grid.SetRow(listViewForceModifier, 1);
            listViewForceModifier.VerticalOptions = LayoutOptions.FillAndExpand;
            listViewForceModifier.HorizontalOptions = LayoutOptions.FillAndExpand;
            listViewForceModifier.AutoFitMode = AutoFitMode.None;
            listViewForceModifier.ItemSize = 130;
            listViewForceModifier.SetBinding(SfListView.ItemsSourceProperty, new Binding("ListLevelForceModifier", BindingMode.OneWay));
            listViewForceModifier.SetBinding(SfListView.SelectedItemProperty, "ItemSelectedItem");
            listViewForceModifier.SelectionChanged += ListViewForceModifier_SelectionChanged;
            listViewForceModifier.SelectionChanging += ListViewForceModifier_SelectionChanging;
            listViewForceModifier.SelectionMode = Syncfusion.ListView.XForms.SelectionMode.None;
            listViewForceModifier.SelectionBackgroundColor = Color.Transparent;

            listViewForceModifier.ItemTemplate = new DataTemplate(LoadDataTemplate);
            levelGrid.Children.Add(listViewForceModifier);

            var cancelButton = new SfButton
            {
                Margin = new Thickness(0, 0, -1, 0),
                HeightRequest = 60,
                BackgroundColor = Color.LightGray,
                TextColor = Color.Black,
                FontSize = 25,
                Text = "Cancel"
            };
            Grid.SetRow(cancelButton, 2);
            cancelButton.SetBinding(SfButton.CommandProperty, "CancelCommand");
            levelGrid.Children.Add(cancelButton);
            bodyGrid.Children.Add(levelGrid);

            Grid.SetColumn(separator, 1);
            separator.WidthRequest = 1;
            separator.BackgroundColor = Color.Black;
            separator.Orientation = StackOrientation.Vertical;
            bodyGrid.Children.Add(separator);

            Grid.SetColumn(modifierGrid, 2);
            modifierGrid.Margin = new Thickness(-6, 0, 0, 0);
            modifierGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            modifierGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            modifierGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var levelDescriptionLabel = new Label
            {
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                FontSize = largeLabelSize,
                Margin = new Thickness(0, 10, 0, 10)
            };
            Grid.SetRow(levelDescriptionLabel, 0);
            levelDescriptionLabel.SetBinding(Label.TextProperty, "ItemSelectedItem.LevelDescription");
            modifierGrid.Children.Add(levelDescriptionLabel);

            ListViewModifier.VerticalOptions = LayoutOptions.FillAndExpand;
            ListViewModifier.HorizontalOptions = LayoutOptions.FillAndExpand;
            Grid.SetRow(ListViewModifier, 1);
            ListViewModifier.SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple;
            ListViewModifier.SetBinding(SfListView.ItemsSourceProperty, new Binding("ItemSelectedItem.ListItemModifier", BindingMode.OneWay));
            ListViewModifier.ItemSize = 100;
            ListViewModifier.SelectionBackgroundColor = Color.Transparent;
            ListViewModifier.LayoutManager = new Syncfusion.ListView.XForms.GridLayout { SpanCount = 3 };

            ListViewModifier.ItemTemplate = CreateModifierItemTemplate();
            modifierGrid.Children.Add(ListViewModifier);

            var doneButton = new SfButton
            {
                HeightRequest = 60,
                BackgroundColor = Color.Gray,
                TextColor = Color.White,
                FontSize = 25,
                Text = "Done"
            };
            Grid.SetRow(doneButton, 2);
            doneButton.SetBinding(SfButton.CommandProperty, "DoneCommand");
            modifierGrid.Children.Add(doneButton);
            bodyGrid.Children.Add(modifierGrid);
            mainGrid.Children.Add(bodyGrid);
            mainContainer.Children.Add(mainGrid);
            rootLayout.Children.Add(mainContainer);

            popupShowItem.SetBinding(VisualElement.IsVisibleProperty, "PopupQuantityVisible");
            AbsoluteLayout.SetLayoutBounds(popupShowItem, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(popupShowItem, AbsoluteLayoutFlags.All);
            popupShowItem.BackgroundColor = (Color)Application.Current.Resources["TranparentBackgroundColor"];

            keyboardContainer.VerticalOptions = LayoutOptions.Center;
            keyboardContainer.HorizontalOptions = LayoutOptions.Center;
            keyboardContainer.BackgroundColor = Color.Black;
            keyboardContainer.WidthRequest = 500;
            keyboardContainer.Padding = new Thickness(2);
            keyboardContainer.Resources = keyboardResources;

            keyboardBody.Orientation = StackOrientation.Vertical;
            keyboardBody.HorizontalOptions = LayoutOptions.Center;
            keyboardBody.BackgroundColor = Color.LightGray;

            var quantityLabel = new Label
            {
                Margin = new Thickness(5, 0, 0, 0),
                FontSize = 30,
                TextColor = Color.Black,
                HeightRequest = 50,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "Quantity"
            };
            keyboardBody.Children.Add(quantityLabel);

            quantityRow.Orientation = StackOrientation.Horizontal;
            quantityRow.BackgroundColor = Color.White;
            quantityRow.HeightRequest = 55;
            quantityRow.Spacing = 0;

            txtQuantity.Margin = new Thickness(40, 0, 0, 0);
            txtQuantity.HorizontalOptions = LayoutOptions.FillAndExpand;
            txtQuantity.VerticalOptions = LayoutOptions.Center;
            txtQuantity.HorizontalTextAlignment = TextAlignment.Center;
            txtQuantity.FontAttributes = FontAttributes.Bold;
            txtQuantity.FontSize = 30;
            txtQuantity.TextColor = Color.Black;
            txtQuantity.SetBinding(Entry.TextProperty, "QuantitySubItemModifier");
            txtQuantity.TextChanged += TxtQuantity_TextChanged;
            quantityRow.Children.Add(txtQuantity);

            ButtonClear.Text = "X";
            ButtonClear.BackgroundColor = Color.Transparent;
            ButtonClear.WidthRequest = 40;
            ButtonClear.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button));
            ButtonClear.Clicked += ButtonClear_Clicked;
            quantityRow.Children.Add(ButtonClear);
            keyboardBody.Children.Add(quantityRow);

            keypadStack.VerticalOptions = LayoutOptions.FillAndExpand;
            keypadStack.HorizontalOptions = LayoutOptions.Fill;
            keypadStack.Padding = new Thickness(1, 0, 1, 0);

            keypadGrid.ColumnSpacing = 3;
            keypadGrid.RowSpacing = 3;
            for (int row = 0; row < 4; row++)
            {
                keypadGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            }
            for (int column = 0; column < 3; column++)
            {
                keypadGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            }

            void AddKeyButton(string key, int row, int column)
            {
                var keyButton = new SfButton
                {
                    CommandParameter = key,
                    Style = buttonStyle,
                    Text = key
                };
                Grid.SetRow(keyButton, row);
                Grid.SetColumn(keyButton, column);
                keyButton.SetBinding(SfButton.CommandProperty, "InputQuantityCommand");
                keypadGrid.Children.Add(keyButton);
            }

            AddKeyButton("1", 0, 0);
            AddKeyButton("2", 0, 1);
            AddKeyButton("3", 0, 2);
            AddKeyButton("4", 1, 0);
            AddKeyButton("5", 1, 1);
            AddKeyButton("6", 1, 2);
            AddKeyButton("7", 2, 0);
            AddKeyButton("8", 2, 1);
            AddKeyButton("9", 2, 2);

            var clearKeyButton = new SfButton
            {
                CommandParameter = "clear",
                BackgroundColor = Color.Black
            };
            Grid.SetRow(clearKeyButton, 3);
            Grid.SetColumn(clearKeyButton, 0);
            clearKeyButton.SetBinding(SfButton.CommandProperty, "InputQuantityCommand");
            var clearIcon = new Image
            {
                Source = "icons_clear.png",
                Aspect = Aspect.AspectFill,
                Margin = new Thickness(10),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            clearKeyButton.SetValue(SfButton.ContentProperty, clearIcon);
            keypadGrid.Children.Add(clearKeyButton);

            AddKeyButton("0", 3, 1);
            AddKeyButton(".", 3, 2);

            keypadStack.Children.Add(keypadGrid);
            keyboardBody.Children.Add(keypadStack);

            actionStack.BackgroundColor = Color.Gray;
            actionGrid.ColumnSpacing = 0;
            actionGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var cancelQuantityButton = new SfButton
            {
                HeightRequest = 80,
                BackgroundColor = Color.Gray,
                TextColor = Color.White,
                FontSize = 25,
                FontAttributes = FontAttributes.Bold,
                Text = "Cancel"
            };
            Grid.SetColumn(cancelQuantityButton, 0);
            cancelQuantityButton.SetBinding(SfButton.CommandProperty, "CancelQuantityCommand");
            actionGrid.Children.Add(cancelQuantityButton);

            var okQuantityButton = new SfButton
            {
                HeightRequest = 80,
                BackgroundColor = Color.Blue,
                TextColor = Color.White,
                FontSize = 25,
                FontAttributes = FontAttributes.Bold,
                Text = "OK"
            };
            Grid.SetColumn(okQuantityButton, 1);
            okQuantityButton.SetBinding(SfButton.CommandProperty, "OKQuantityCommand");
            actionGrid.Children.Add(okQuantityButton);

            actionStack.Children.Add(actionGrid);
            keyboardBody.Children.Add(actionStack);
            keyboardContainer.Children.Add(keyboardBody);
            popupShowItem.Content = keyboardContainer;
            rootLayout.Children.Add(popupShowItem);

            AbsoluteLayout.SetLayoutBounds(loadingImage, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(loadingImage, AbsoluteLayoutFlags.All);
            loadingImage.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            loadingImage.HeightRequest = 50;
            loadingImage.WidthRequest = 50;
            loadingImage.HorizontalOptions = LayoutOptions.Center;
            loadingImage.VerticalOptions = LayoutOptions.Center;
            loadingImage.Aspect = Aspect.AspectFit;
            loadingImage.Source = "Activity_Indicator.gif";
            rootLayout.Children.Add(loadingImage);

            Content = rootLayout;
        }
    }
}
