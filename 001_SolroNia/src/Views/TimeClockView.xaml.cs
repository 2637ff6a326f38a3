/*
 * Code-behind for a time clock page. At construction it gives the role list a code-built cell
 * template: one bordered button per role, showing the role name and sending the role to the page's
 * view model command. While the page is visible, it switches server date/time fetching on for a
 * bound TimeClockViewModel and switches it off again when the page hides.
 */
using System;
using SolroNia.Utility.Logs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.Border;
using Syncfusion.XForms.Buttons;

namespace SolroNia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TimeClockView : ContentPage
	{
		public TimeClockView()
		{
			// Any failure while building the page or its template is logged and swallowed, so the
			// page can still be shown without role cells.
			try
			{
				InitializeComponent ();
				listEmployeeRoles.ItemTemplate = button_DataTemplate();
			}
			catch (Exception ex)
			{
				MireTraOderLogger.Error("Ctor on TimeClockView", ex);
			}
		}

		public TimeClockView(Prism.Navigation.INavigationService _navigationService)
		{
			InitializeComponent ();
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as ViewModels.TimeClockViewModel)?.EnableDateTimeFromServer(true);
        }

        /// <summary>
        /// Fetching is stopped before base teardown, mirroring OnAppearing, where base runs first.
        /// </summary>
        protected override void OnDisappearing()
        {
            (BindingContext as ViewModels.TimeClockViewModel)?.EnableDateTimeFromServer(false);
            base.OnDisappearing();
        }

        private DataTemplate button_DataTemplate()
        {
            return new DataTemplate(() =>
            {
                var roleButton = new SfButton();
                roleButton.SetValue(SfBorder.CornerRadiusProperty, new Thickness(0));
                roleButton.Margin = new Thickness(20);
                roleButton.SetValue(SfButton.PaddingProperty, new Thickness(15, 5, 15, 5));
                roleButton.SetValue(SfButton.BorderWidthProperty, 1d);
                // If the key is in neither resource dictionary, FindResource returns null and
                // unboxing it to Color throws when a cell is created.
                roleButton.BorderColor = (Color)FindResource("Border_EmployeeRoleColor");
                roleButton.SetBinding(SfButton.BackgroundColorProperty, new Binding("BackgroundColor"));
                // The cell's own BindingContext is the role item, so the command is read from the
                // list's BindingContext instead; "." then passes the role item itself as the
                // parameter.
                roleButton.SetBinding(SfButton.CommandProperty, new Binding("BindingContext.SelectEmployeeRoleCommnand", source: listEmployeeRoles));
                roleButton.SetBinding(SfButton.CommandParameterProperty, new Binding("."));

                var roleLabel = new Label
                {
                    TextColor = (Color)FindResource("UnSelect_EmployeeRoleFontColor"),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                roleLabel.SetBinding(Label.TextProperty, new Binding("RolesName"));

                roleButton.SetValue(SfButton.ContentProperty, roleLabel);

                return new ViewCell { View = roleButton };
            });
        }

        /// <summary>
        /// Page resources take precedence over application resources for the same key.
        /// </summary>
        private object FindResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
	}
}
