/*
 * Builds the group header rows for a grid on the settings page: each header shows its group key,
 * passed through a converter found by resource key, as bold text on a grey horizontal strip.
 */
using System.Windows.Input;
using SolroNia.Model;
using SolroNia.Services;
using SolroNia.Utility;
using SolroNia.ViewModels;
using FormsControls.Base;
using Syncfusion.SfDataGrid.XForms;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    public partial class SettingView : ContentPage, IAnimationPage
    {
		private DataTemplate CreateGroupHeaderTemplate ()
		{
			return new DataTemplate (() =>
			{
				var headerLabel = new Label
				{
					FontSize = Device.GetNamedSize (NamedSize.Medium, typeof (Label)),
					TextColor = Color.Black,
					FontAttributes = FontAttributes.Bold,
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Start,
					Margin = new Thickness (5, 0, 0, 0)
				};
				// If no converter is found, the binding shows the group key unconverted.
				headerLabel.SetBinding (Label.TextProperty, new Binding ("Key", converter: FindConverter ("GroupHeaderConverter")));

				var headerLayout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					BackgroundColor = Color.FromHex ("#DADADF"),
					Children = { headerLabel }
				};

				return new ViewCell { View = headerLayout };
			});
		}

		private IValueConverter FindConverter (string key)
		{
			object value;
			// Page resources take precedence; if the entry exists but is not an IValueConverter,
			// null is returned without checking application resources.
			if (Resources != null && Resources.TryGetValue (key, out value))
				return value as IValueConverter;
			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue (key, out value))
				return value as IValueConverter;
			return null;
		}
    }
}
