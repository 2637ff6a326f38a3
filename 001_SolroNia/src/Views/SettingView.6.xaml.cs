using SolroNia.ViewModels;
using FormsControls.Base;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingView : ContentPage, IAnimationPage
    {
        #region Constructor

        /// <summary>
        /// Page for choosing a table. It exposes itself through SettingPage so that cells built
        /// from the table template can reach its view model.
        /// </summary>
        public SettingView()
        {
            InitializeComponent();
            BindingContext = new SettingViewModel(Navigation);
            // This must be set before the table template's factory runs. Binding sources are read
            // when each cell is created, so a null SettingPage would leave the button without a
            // command.
            SettingPage = this;
        }
        #endregion

        #region Templates

        private DataTemplate CreateGroupHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var keyLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    TextColor = Color.Black,
                    FontAttributes = FontAttributes.Bold,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = new Thickness(5, 0, 0, 0)
                };
                // The header binds to the group's Key, which is the group name shown on the grey
                // bar.
                keyLabel.SetBinding(Label.TextProperty, "Key");

                var headerLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = Color.FromRgb(218, 218, 223)
                };
                headerLayout.Children.Add(keyLabel);

                return new ViewCell { View = headerLayout };
            });
        }

        private DataTemplate CreateTableTemplate()
        {
            return new DataTemplate(() =>
            {
                var tableButton = new SfButton
                {
                    CornerRadius = new Thickness(0),
                    Margin = new Thickness(5),
                    Padding = new Thickness(5),
                    BorderWidth = 0.5,
                    BorderColor = Color.Black
                };
                tableButton.SetBinding(SfButton.BackgroundColorProperty, "BackGroundColor");
                // A cell's own BindingContext is its table item, so the command is looked up on
                // the page's view model instead.
                tableButton.SetBinding(SfButton.CommandProperty, new Binding("BindingContext.SelectedTableCommand", source: SettingPage));
                // "." passes the whole bound table item as the command parameter.
                tableButton.SetBinding(SfButton.CommandParameterProperty, ".");

                var tableNameLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    MaxLines = 2
                };
                tableNameLabel.SetBinding(Label.TextProperty, "TableName");
                tableNameLabel.SetBinding(Label.TextColorProperty, "TextColor");

                tableButton.Content = tableNameLabel;

                return new ViewCell { View = tableButton };
            });
        }
        #endregion
    }
}
