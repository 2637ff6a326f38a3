/*
 * Builds the cell templates for two grid columns on the batch settlement page: a button that shows
 * a row's gratuity as currency and runs the page's AddTipCommand with that row, and a centred
 * label that shows the converted transaction type. Converters colour each cell from its whole row.
 */
using SolroNia.Converters;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;

namespace SolroNia.Views
{
	public partial class BatchSettelmentView : ContentPage, FormsControls.Base.IAnimationPage
	{
		private DataTemplate CreateGratuityButtonTemplate()
		{
			return new DataTemplate(() =>
			{
				var button = new SfButton();
				// The binding's source is the page rather than the cell, so the path reaches the
				// page's BindingContext; the row item becomes the command parameter on the next
				// line.
				button.SetBinding(SfButton.CommandProperty, new Binding("BindingContext.AddTipCommand", source: this));
				button.SetBinding(SfButton.CommandParameterProperty, new Binding("."));
				// The currency format follows the current culture, so 5 shows as $5.00 under
				// en-US.
				button.SetBinding(SfButton.TextProperty, new Binding("Gratuity", stringFormat: "{0:C}"));
				button.Margin = Device.RuntimePlatform == Device.iOS ? new Thickness(0.5) : new Thickness(0, 0, 0, 3);
				button.FontSize = Device.RuntimePlatform == Device.iOS ? 16 : 18;
				button.VerticalOptions = LayoutOptions.Fill;
				button.HorizontalOptions = LayoutOptions.Fill;
				button.SetBinding(SfButton.TextColorProperty, new Binding(".", converter: new CellStyleTip_FontColor_BatchSettelment_Converter()));
				button.SetBinding(SfButton.BackgroundColorProperty, new Binding(".", converter: new CellStyleTip_BackgroundColor_BatchSettelment_Converter()));
				return button;
			});
		}

		private DataTemplate CreateTranTypeLabelTemplate()
		{
			return new DataTemplate(() =>
			{
				var label = new Label();
				label.SetBinding(Label.TextProperty, new Binding("TranType", converter: new CellStyle_SubStringTranType_BatchSettelment_Converter()));
				label.FontSize = Device.RuntimePlatform == Device.iOS ? 14 : 18;
				label.VerticalOptions = LayoutOptions.Fill;
				label.HorizontalOptions = LayoutOptions.Fill;
				label.VerticalTextAlignment = TextAlignment.Center;
				label.HorizontalTextAlignment = TextAlignment.Center;
				// Binding to "." passes the row object itself to the converter.
				label.SetBinding(Label.TextColorProperty, new Binding(".", converter: new CellStyle_FontColor_BatchSettelment_Converter()));
				return label;
			});
		}
	}
}
