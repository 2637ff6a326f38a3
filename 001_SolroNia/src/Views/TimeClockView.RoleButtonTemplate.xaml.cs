/*
 * Builds one list cell per employee role: a bordered, square-cornered button holding a bold
 * centered label, with text and background bound to the item and colors looked up as resources,
 * first through the parent elements and then the application.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Security.Cryptography;
using Syncfusion.XForms.Buttons;
using Newtonsoft.Json;
using FormsControls.Base;
using SolroNia.Services;
using SolroNia.Utility;
namespace SolroNia.Views
{
	public partial class TimeClockView : ContentPage
	{
		private sealed partial class RoleButtonTemplate
		{
			/// <summary>
			/// Searched in array order by FindResource, so an earlier element's resource shadows a
			/// later one with the same key; null skips straight to application resources.
			/// </summary>
			internal object[] parentValues;

			internal object LoadDataTemplate()
			{
				var roleLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalTextAlignment = TextAlignment.Center
				};
				roleLabel.SetBinding(Label.TextProperty, "RolesName");
				// Unboxing to Color requires the key to resolve somewhere; a null lookup result
				// throws here.
				roleLabel.TextColor = (Color)FindResource("Selected_EmployeeRoleFontColor");

				var roleButton = new SfButton
				{
					CornerRadius = new Thickness(0),
					Margin = new Thickness(20),
					Padding = new Thickness(15, 5, 15, 5),
					BorderWidth = 1
				};
				roleButton.BorderColor = (Color)FindResource("Border_EmployeeRoleColor");
				// Resolves against each cell's binding context, so every role item supplies its
				// own background.
				roleButton.SetBinding(SfButton.BackgroundColorProperty, "BackgroundColor");
				roleButton.Content = roleLabel;

				var cell = new ViewCell
				{
					View = roleButton
				};
				return cell;
			}

			private object FindResource(string key)
			{
				if (parentValues != null)
				{
					foreach (var parent in parentValues)
					{
						// Entries that are not visual elements are skipped.
						if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
							return value;
					}
				}
				if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
					return appValue;
				return null;
			}
		}
	}
}
