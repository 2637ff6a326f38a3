/*
 * Lists the store's open tickets and hands a chosen one to the sale page. LoadOpenReceipts fetches
 * all open tickets on a worker thread. It shows the server warning when the reply is empty or the
 * ERROR text, and otherwise fills ListReceipts ordered by receipt number. RecallAsync fetches the
 * full ticket for the tapped row. It marks the ticket as a recall, and as full service when its
 * first receipt carries a table. It then navigates to SalesViewModel, whose InitializeAsync takes
 * the RootFindReceipt branch.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using SolroNia.Contracts.General;
using SolroNia.DatasetModels;
using SolroNia.Model.RootObject;
using SolroNia.Models;
using SolroNia.Services.Data;
using SolroNia.Utility.Const;
using SolroNia.Utility.Enum;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels.Base;
using Xamarin.Forms;

namespace SolroNia.ViewModels
{
    /// <summary>
    /// Recall: the store's open tickets; a row's Recall opens its ticket on the sale page.
    /// </summary>
    public class RecallViewModel : ViewModelBase
    {
        private readonly ReceiptService receiptService = new ReceiptService();

        private string _LoginName;
        private ObservableCollection<SaleReceiptModel> _ListReceipts;

        public EmployeeModel Employee { get; set; }

        public string LoginName
        {
            get { return _LoginName; }
            set { _LoginName = value; OnPropertyChanged("LoginName"); }
        }

        public ObservableCollection<SaleReceiptModel> ListReceipts
        {
            get { return _ListReceipts; }
            set { _ListReceipts = value; OnPropertyChanged("ListReceipts"); }
        }

        public ICommand BackCommand => new Command(async () => await _navigationService.NavigateBackAsync());
        public ICommand RecallCommand => new Command(async (obj) => await RecallAsync(obj));

        public RecallViewModel(INavigationService navigationService, IDialogService dialogService) : base(navigationService, dialogService)
        {
        }

        /// <summary>
        /// Reads the open tickets from the server.
        /// </summary>
        public async void LoadOpenReceipts()
        {
            // The method is async void, so callers cannot await it or see a failure; every
            // exception is caught and logged here.
            try
            {
                string result = await Task.Run(() => receiptService.FindOpenReceiptAll());
                // An empty reply or the ERROR text both mean the server could not answer;
                // ListReceipts keeps its previous contents.
                if (string.IsNullOrEmpty(result) || result == eConnection.ERROR.ToString())
                {
                    await _dialogService.ShowDialog(constConnection.CheckServer, "Warning", "OK", eMessage.Warning);
                    return;
                }
                var data = JsonConvert.DeserializeObject<SaleReceiptDatasetModel>(result);
                // A reply without a SaleReceipts list gives an empty list rather than a failure.
                ListReceipts = new ObservableCollection<SaleReceiptModel>((data?.SaleReceipts ?? new System.Collections.Generic.List<SaleReceiptModel>()).OrderBy(o => o.SaleReceiptNumber));
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("LoadOpenReceipts on RecallViewModel", ex);
            }
        }

        private async Task RecallAsync(object obj)
        {
            try
            {
                // While a fetch runs, IsBusy turns a second tap into a no-op; a parameter that is
                // not a row is ignored.
                if (IsBusy || !(obj is SaleReceiptModel row))
                    return;
                IsBusy = true;
                string result = await Task.Run(() => receiptService.FindReceiptById(row.SaleReceiptID));
                var receipt = string.IsNullOrEmpty(result) || result == eConnection.ERROR.ToString() ? null : JsonConvert.DeserializeObject<RootFindReceipt>(result);
                // Cleared before the warning and the navigation, so the row can be tapped again
                // after a failed fetch.
                IsBusy = false;
                if (receipt?.SaleReceipts == null || receipt.SaleReceipts.Count == 0)
                {
                    await _dialogService.ShowDialog(constConnection.CheckServer, "Warning", "OK", eMessage.Warning);
                    return;
                }
                receipt.CallFromRecall = true;
                // A TableID on the first receipt marks a table ticket, so the sale page opens it
                // as full service.
                receipt.CallFromFullService = !string.IsNullOrEmpty(receipt.SaleReceipts[0].TableID);
                await _navigationService.NavigateToAsync<SalesViewModel>(receipt);
            }
            catch (Exception ex)
            {
                IsBusy = false;
                MireTraOderLogger.Error("RecallAsync on RecallViewModel", ex);
            }
        }
    }
}
