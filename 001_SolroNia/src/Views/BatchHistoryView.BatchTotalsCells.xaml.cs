/*
 * Supplies the data templates for the batch history totals cells: each factory wraps a lambda, so
 * every cell gets its own centered Label from CreateTotalsCellLabel, bound to one property of its
 * binding context, currency-formatted except Quantity, with returns in red.
 */
using SolroNia.ViewModels;
using FormsControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
	public partial class BatchHistoryView : ContentPage, IAnimationPage
	{
		private static DataTemplate CreateQuantityCellTemplate()
		{
			return new DataTemplate(() => CreateTotalsCellLabel("Quantity", null, 16, Color.Black));
		}

		private static DataTemplate CreateSalesAndServiceFeeCellTemplate()
		{
			return new DataTemplate(() => CreateTotalsCellLabel("TotalSalesAndSVCFee", "{0:C}", 16, Color.Black));
		}

		private static DataTemplate CreateTipsCellTemplate()
		{
			return new DataTemplate(() => CreateTotalsCellLabel("TotalTips", "{0:C}", 16, Color.Black));
		}

		private static DataTemplate CreateReturnsCellTemplate()
		{
			return new DataTemplate(() => CreateTotalsCellLabel("TotalReturns", "{0:C}", 16, Color.Red));
		}

		private static DataTemplate CreateTotalCellTemplate()
		{
			return new DataTemplate(() => CreateTotalsCellLabel("Total", "{0:C}", 14, Color.Black));
		}

		/// <summary>
		/// The iOS size applies only on iOS and every other platform uses 18, so Total renders at
		/// 14 on iOS but 18 elsewhere.
		/// </summary>
		private static Label CreateTotalsCellLabel(string path, string stringFormat, double iosFontSize, Color textColor)
		{
			var label = new Label
			{
				FontSize = Device.RuntimePlatform == Device.iOS ? iosFontSize : 18,
				VerticalOptions = LayoutOptions.Fill,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = textColor
			};
			// A null format, as Quantity passes, shows the bound value unformatted.
			label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: stringFormat));
			return label;
		}
	}
}
