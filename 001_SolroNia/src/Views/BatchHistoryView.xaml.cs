/*
 * Builds the batch history page by adding template columns to two data grids in code after the
 * markup loads. Five batch summary columns are inserted into the batch grid, and seven columns are
 * appended to the transaction detail grid. Construction errors are logged instead of thrown. The
 * page also blocks hardware back navigation and supplies a slide animation for page transitions.
 */
using System;
using Autofac;
using FormsControls.Base;
using SolroNia.Utility.Logs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfDataGrid.XForms;

namespace SolroNia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BatchHistoryView : ContentPage, IAnimationPage
	{
		public BatchHistoryView()
		{
			try
			{
				InitializeComponent();
				// The batch grid's count and amount columns (after Date and Batch) and the detail
				// grid's columns show through the cell templates of these pieces.
				var batchColumns = new GridColumn[]
				{
					new GridTemplateColumn { HeaderText = "Transactions", MappingName = "Quantity", CellTemplate = CreateQuantityCellTemplate() },
					new GridTemplateColumn { HeaderText = "Sales", MappingName = "TotalSalesAndSVCFee", CellTemplate = CreateSalesAndServiceFeeCellTemplate() },
					new GridTemplateColumn { HeaderText = "Tips", MappingName = "TotalTips", CellTemplate = CreateTipsCellTemplate() },
					new GridTemplateColumn { HeaderText = "Returns", MappingName = "TotalReturns", CellTemplate = CreateReturnsCellTemplate() },
					new GridTemplateColumn { HeaderText = "Total", MappingName = "Total", CellTemplate = CreateTotalCellTemplate() },
				};
				// Inserting at i + 2 keeps the array order: Transactions goes to index 2, Sales to
				// 3, and so on through Total at 6. Any columns already at index 2 or later shift
				// to the right.
				for (int i = 0; i < batchColumns.Length; i++)
				{
					BatchLog.Columns.Insert(i + 2, batchColumns[i]);
				}
				// These columns are appended in the order written, after any columns the detail
				// grid already has.
				listviewTransactionDetail.Columns.Add(new GridTemplateColumn { HeaderText = "Ticket", MappingName = "TicketNumber", CellTemplate = TicketNumberCellTemplate });
				listviewTransactionDetail.Columns.Add(new GridTemplateColumn { HeaderText = "Number", MappingName = "Number", CellTemplate = NumberCellTemplate });
				listviewTransactionDetail.Columns.Add(new GridTemplateColumn { HeaderText = "Card", MappingName = "CardNumber", CellTemplate = CardNumberCellTemplate });
				listviewTransactionDetail.Columns.Add(new GridTemplateColumn { HeaderText = "Name", MappingName = "CustomerName", CellTemplate = CustomerNameCellTemplate });
				listviewTransactionDetail.Columns.Add(new GridTemplateColumn { HeaderText = "Auth Code", MappingName = "AuthCode", CellTemplate = AuthCodeCellTemplate });
				listviewTransactionDetail.Columns.Add(new GridTemplateColumn { HeaderText = "Total", MappingName = "Total", CellTemplate = TotalCellTemplate });
				listviewTransactionDetail.Columns.Add(new GridTemplateColumn { HeaderText = "Status", MappingName = "Description", CellTemplate = DescriptionCellTemplate });
			}
			catch (Exception ex)
			{
				// The exception is swallowed, so the page still opens with only the columns added
				// before the failure.
				MireTraOderLogger.Error("Ctor on BatchHistoryView", ex);
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}

		protected override bool OnBackButtonPressed()
		{
			// Returning true marks the back press as handled, so the hardware back button does not
			// pop this page.
			return true;
		}

		/// <summary>
		/// A new animation object is built on each read, with the default duration and subtype.
		/// </summary>
		public IPageAnimation PageAnimation => new FormsControls.Base.SlidePageAnimation()
		{
			Duration = default(AnimationDuration),
			Subtype = AnimationSubtype.Default
		};

		/// <summary>
		/// Left empty; it exists only to meet the IAnimationPage contract, as does
		/// OnAnimationStarted.
		/// </summary>
		public void OnAnimationFinished(bool isPopAnimation)
		{
		}

		public void OnAnimationStarted(bool isPopAnimation)
		{
		}
	}

}
