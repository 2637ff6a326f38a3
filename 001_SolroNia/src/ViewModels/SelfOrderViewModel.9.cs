using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using SolroNia.Model;
using SolroNia.Model.Class.FullService;
using SolroNia.Models;
using SolroNia.Utility;
using SolroNia.ViewModels.Base;
using SolroNia.Views;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace SolroNia.ViewModels
{
    /// <summary>
    /// The kiosk's ticket note, open-price item and change of location (moved here from .3
    /// unchanged): they open TicketNoteView, OpenPriceView and FullServiceView, which come with
    /// other issues, so this piece waits in the not-yet-built list until those pages are built.
    /// </summary>
    public partial class SelfOrderViewModel : ViewModelBase
    {
        public ICommand TicketNoteCommand => new Command(async () => await NavigateToTicketNoteAsync());
        public ICommand OpenPriceCommand => new Command(async () => await NavigateToOpenPriceAsync());
        public ICommand ChangeLocationCommand => new Command(async (obj) => await ChangeLocationAsync(obj));

        private async Task NavigateToTicketNoteAsync()
        {
            // Ignores a second tap while a screen opened by an earlier tap is still open.
            if(AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }
            await PopupNavigation.PushAsync(new TicketNoteView(TicketNote));

            // update TicketNote
            MessagingCenter.Subscribe<string>(this, "TicketNote", (value) =>
            {
                if(SaleReceipt!=null)
                    SaleReceipt.Comments=value;
                TicketNote = value;
                // Marks the order as changed so the send button reflects the new note.
                _IsListItemChange = true;
                SetVisibleButtonSend();
                MessagingCenter.Unsubscribe<string>(this, "TicketNote");
            });
            popupShowExpandMenuVisible = false;
        }
        private async Task NavigateToOpenPriceAsync()
        {
            if (AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }
            await _navigationService.NavigateToAsync<OpenPriceViewModel>();

            // One-shot: a null item closes the subscription without adding anything.
            MessagingCenter.Subscribe<Item>(this, "OpenPrice", (value) =>
            {
                if (value != null)
                {
                    AddItemOpenPrice(value);
                }
                MessagingCenter.Unsubscribe<Item>(this, "OpenPrice");
            });
        }

        private async Task ChangeLocationAsync(object obj)
        {
            if(AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }
            // The subscription is registered on a background thread while the location screen is
            // opened, and the handler unsubscribes after the first reply.
            Thread t = new Thread(() =>
            {
                MessagingCenter.Subscribe(this, "ChangeLocation", delegate (TableModel value)
                {
                    // The table's name becomes the ticket name before the area fee is looked up.
                    TicketName = value.TableName;
                    TableCurrent = value;
                    if (TableCurrent == null)
                    {
                        // With no table the area fee and its percent both reset to zero.
                        decimal num = (decimal)(AreaFee = 0);
                        AreaFeePercent = num;
                    } else
                    {
                        // Fee percent comes from the table's area; an unknown area gives 0.
                        Area areaFee = ObjectStatic.QOrderDBStatic.ListArea.Where((Area o) => o.AreaID == TableCurrent.AreaID).ToList().FirstOrDefault();
                        AreaFeePercent = ((areaFee != null) ? areaFee.AreaFee : 0m);
                    }
                    if (value != null && !string.IsNullOrEmpty(value.NumberOfGuest))
                    {
                        int result = 0;
                        // A guest count that fails to parse becomes 0 and is written to both the
                        // value and the string fields.
                        int.TryParse(value.NumberOfGuest, out result);
                        NumberOfGuestsValue = (NumberOfGuestsString = result);
                    }
                    // Tax is recalculated after the fee and guest count change, because both feed
                    // the full-service totals.
                    UpdateTaxFullService();

                    // A recalled order is re-submitted to the new table straight away; the
                    // double-click guard is cleared first so the submit can go through.
                    if (findReceiptFromRecall != null)
                    {
                        // Mở lại tính năng bấm đúp
                        AppSettings._IsOpened_DoubleClick = false;
                        // Đánh cờ Tự động cập nhật bàn GioHang bàn mới
                        _AutoSubmit_ChangeLocation = true;
                        // Submit
                        SubmitSaleReceipt(null);
                    }
                    MessagingCenter.Unsubscribe<TableModel>(this, "ChangeLocation");
                });
            })
            {IsBackground= true};
            t.Start();

            // Truyền thêm NumberOfGuests lên FullServiceLocationView
            var _ParamsForSale = new Cls_ParamsForSale();
            // The current guest count and table are passed so the location screen opens with them
            // preselected.
            _ParamsForSale.NumberOfGuests = this.NumberOfGuestsValue;
            if (TableCurrent != null)
            {
                _ParamsForSale.TableID = TableCurrent.TableID;
            }
            await _navigationService.NavigateToAsync<FullServiceViewModel>(_ParamsForSale);

        }
    }
}
