/*
 * Handles the menu side of the self-order screen: loading receipts linked to a reference receipt,
 * category highlighting and quantity totals, fee and tax setup, and a notify color cycle. The
 * receipt lookup runs on a background thread. With no match it resets the data, with one match it
 * reopens that receipt directly, and with more it fills ListSaleReceiptsInTable and shows the
 * popup. IsBusy, the popup flags and ColorNotify are shared view state, and UI-thread updates go
 * through Device.BeginInvokeOnMainThread. CheckMenuScheduler must pass before an order proceeds;
 * it redirects to the menu download while AppSettings.IsNotifyGetMenu is set.
 */
using System;
using System.Linq;
using Prism.Navigation;
using Xamarin.Forms;
using SolroNia.Models;
using Plugin.Settings;
using SolroNia.Utility.Logs;
using Newtonsoft.Json;
using SolroNia.Model.CustomObject;
using SolroNia.Utility;
using SolroNia.ViewModels.Base;
using SolroNia.Model;
using SolroNia.DatasetModels;
using SolroNia.ObjectStatic;
using SolroNia.Utility.Common;
using SolroNia.Services.Data;
using SolroNia.Utility.Enum;
using SolroNia.Utility.Const;
using System.Timers;
using SolroNia.Model.Class;
using System.Threading;
using static SolroNia.ObjectStatic.QOrderDBStatic;
using Syncfusion.SfNumericTextBox.XForms;

namespace SolroNia.ViewModels
{
    public partial class SelfOrderViewModel : ViewModelBase
    {
        #region Method



        /// <summary>
        /// Get SaleReceipt by RefSaleReceiptID
        /// </summary>
        private void GetSaleReceiptByRefSaleReceiptID(string RefSaleReceiptID)
        {
            // This try only covers creating and starting the thread; errors raised inside the
            // thread are handled by the inner catch.
            try
            {
                IsBusy = true;

                // The service call runs off the UI thread so the screen stays responsive while the
                // lookup is in progress.
                Thread th = new Thread(async () =>
                {
                    try
                    {

                    string result = receiptService.GetSalesByRefSaleReceiptID(RefSaleReceiptID);

                    // The service reports a connection failure by returning the name of
                    // eConnection.ERROR instead of throwing, so the raw string is compared before
                    // any JSON parsing.
                    if (result == eConnection.ERROR.ToString())
                    {

                        IsBusy = false;

                        await _dialogService.ShowDialog(constConnection.CheckServer, "Warning", "OK", eMessage.Warning);

                        return;
                    }

                    //Load menu in database.
                    SaleReceiptDatasetModel saleReceiptDatasetModel = JsonConvert.DeserializeObject<SaleReceiptDatasetModel>(result);

                    // A null dataset, a null list and an empty list all take the same path: the
                    // screen is reset with InitDataEmtry.
                    if (saleReceiptDatasetModel is null || saleReceiptDatasetModel.SaleReceipts is null || saleReceiptDatasetModel.SaleReceipts.Count <= 0)
                    {
                        InitDataEmtry();

                        Device.BeginInvokeOnMainThread(() =>
                           {
                               IsBusy = false;
                           });

                        return;
                    }

                    // Exactly one linked receipt needs no choice, so it is reopened directly and
                    // the selection popup is skipped.
                    if (saleReceiptDatasetModel.SaleReceipts.Count == 1)
                    {
                        ///Get Again SaleReceipt
                        GetAgainSaleReceipt(saleReceiptDatasetModel.SaleReceipts[0].SaleReceiptID);

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            IsBusy = false;
                        });

                        return;
                    }

                    Thread.Sleep(100);

                    popupShowSaleReceiptVisible = true;

                    // The table name shown in the popup comes from the first receipt only.
                    TableNameCurrent = saleReceiptDatasetModel.SaleReceipts[0].TableName;

                    ListSaleReceiptsInTable = saleReceiptDatasetModel.SaleReceipts;



                    Device.BeginInvokeOnMainThread(() =>
                   {
                       IsBusy = false;
                   });

                    }
                    catch (Exception ex)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            IsBusy = false;
                        });

                        MireTraOderLogger.Error("GetSaleReceiptByRefSaleReceiptID on SelfOrderViewModel", ex);
                    }
                });

                th.Start();
            }
            catch (Exception ex)
            {
                IsBusy = false;

                MireTraOderLogger.Error("NavigateToSale on FullServiceViewModel", ex);
            }
        }


        /// <summary>
        /// Close popup select order table
        /// </summary>
        private void ClosePopupSaleReceipt(object obj)
        {
            popupShowSaleReceiptVisible = false;
        }


        /// <summary>
        /// Go menu .
        /// </summary>
        private async void GetMenu()
        {
            await _navigationService.PushAsync<GetMenuViewModel>();
        }


        /// <summary>
        /// Set color notify go menuu
        /// </summary>
        private void StartTimerSetBackgroundColor()
        {
            // The interval is AppSettings.TimerNotifyHighlight milliseconds, and each tick
            // advances Red to Green, Green to Blue and Blue to Red. Any other starting color is
            // left unchanged, so the cycle only moves once ColorNotify holds one of these three.
            Device.StartTimer(TimeSpan.FromMilliseconds(AppSettings.TimerNotifyHighlight), () =>
            {
                if (ColorNotify == Color.Red)
                {
                    ColorNotify = Color.Green;
                }
                else if (ColorNotify == Color.Green)
                {
                    ColorNotify = Color.Blue;
                }
                else if (ColorNotify == Color.Blue)
                {
                    ColorNotify = Color.Red;
                }

                // Device.StartTimer repeats while the callback returns true, so the cycle stops on
                // the first tick after IsNotifyGetMenu turns false.
                return AppSettings.IsNotifyGetMenu;

            });

        }


        /// <summary>
        /// Call Edit item in list product
        /// </summary>
        private void EditItemSaleReceiptDetail(object obj)
        {
            try
            {
                //Get ListViewe Item selected
                SaleReceiptSelectedItem = obj as ItemViewModel;

                // When obj is not an ItemViewModel, the "as" cast yields null and the selection is
                // cleared.
                OnPropertyChanged(nameof(SaleReceiptSelectedItem));

            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("EditItemSaleReceiptDetail On SelfOrderViewModel", ex);
            }
        }


        /// <summary>
        /// setcolor IsChoose for category
        /// </summary>
        /// <param name="item"></param>
        public void SetColorIsChooseCategory(CategoryViewModel item)
        {

            if (item is null)
            {
                return;
            }

            // The matching instance is looked up in ListCategory by id, so the style changes land
            // on the bound list items even if the caller passed a different object. With no match,
            // nothing changes.
            item = ListCategory.Where(o => o.id == item.id).ToList().FirstOrDefault();


            if (item is null)
            {
                return;
            }


            // All() is used as a loop here: the lambda always returns true, so every category is
            // reset before the chosen one is highlighted.
            ListCategory.All(o =>
            {
                o.IsChoose = false;
                o.ColorIsChoose = Color.FromHex("eaeaea");
                o.FontAttributes = FontAttributes.None;

                return true;
            });


            item.ColorIsChoose = Color.Black;

            item.IsChoose = true;

            item.FontAttributes = FontAttributes.Bold;

        }


        /// <summary>
        /// Update sum quantity of category
        /// </summary>
        public void UpdateTotalCategory()
        {
            try
            {

                // With no receipt lines, every category sum is forced to zero rather than left at
                // its old value.
                if (ListSaleReceiptDetails is null || ListSaleReceiptDetails.Count == 0)
                {
                    ListCategory.ForEach(o => o.SumQtyItem = 0);

                    return;
                }

                // For example, two lines with DepartmentID 3 and quantities 2 and 1 give category
                // 3 a SumQtyItem of 3. A category with no lines gets 0.
                ListCategory.ForEach(o => o.SumQtyItem = ListSaleReceiptDetails.Where(p => p.DepartmentID == o.id).Sum(k => k.Quantity));

            }
            catch (Exception ex)
            {

                MireTraOderLogger.Error("UpdateTotalCategory on SelfOrderViewModel", ex);
            }
        }


        /// <summary>
        /// Close PopupQuestionViewOrder
        /// </summary>
        private void CloseQuestionViewOrder(object obj)
        {
            popupShowQuestionViewOrderVisible = false;
        }

        /// <summary>
        /// This method is used to initialize config label.
        /// </summary>
        public void InitAgainConfig()
        {
            this.AutoGratuityLabel = AppSettings.AutoGratuityName;

            this.PartyGratuityLable = AppSettings.ServiceChargeName;

            this.AreaGratuityLable = AppSettings.GratuityName;

            // The SVC label is replaced only when the terminal supplies a non-empty one; otherwise
            // the previous label stays.
            if (AppSettings.TerminalInfo != null && !string.IsNullOrEmpty(AppSettings.TerminalInfo.SVCFeeLable))
            {
                this.SVCFeeLable = AppSettings.TerminalInfo.SVCFeeLable;
            }


            if (AppSettings.WorkStation != null)
            {
                VisibleCreditCard = AppSettings.WorkStation.IsUseCreditCardVitural ? true : false;
            }



            // The service charge tax rate is found in two steps: the tax code detail for
            // AppSettings.TaxCodeIDForServiceCharge, then its tax authority. If the detail exists
            // but the authority does not, ServiceChargeTaxRate keeps its previous value.
            var taxCodeDetail = ListAllTaxCodeDetail.FirstOrDefault(o => o.TaxCodeID == AppSettings.TaxCodeIDForServiceCharge);

            //Tax of Service charge.
            if (taxCodeDetail != null)
            {
                var taxAuthority = ListAllTaxAuthority.FirstOrDefault(o => o.TaxAuthorityID == taxCodeDetail.TaxAuthorityID);

                if (taxAuthority != null)
                {
                    this.ServiceChargeTaxRate = taxAuthority.SingleTaxRatePercentage;
                }
            }
            else
            {
                this.ServiceChargeTaxRate = 0;
            }


            //Init for TableID  == 0
            if (TableCurrent == null)
            {
                // With no current table, there is no area to charge, so both area fee values are
                // zero. The party gratuity still comes from settings.
                AreaFeePercent = AreaFee = 0;

                Party_GratuityPercent = AppSettings.PartyServiceFee;

                return;
            }

            // The area fee percent comes from the current table's area; a table whose AreaID is
            // not in ListArea gets 0.
            var area = ListArea.Where(o => o.AreaID == TableCurrent.AreaID).FirstOrDefault();

            //Get AreaFeePercent from database.
            if (area != null)
            {
                AreaFeePercent = area.AreaFee;
            }
            else
            {
                AreaFeePercent = 0;
            }

            Party_GratuityPercent = AppSettings.PartyServiceFee;


        }


        /// <summary>
        /// Check menu has changed schedule in DB or not
        /// </summary>
        /// <returns></returns>
        private bool CheckMenuScheduler()
        {
            try
            {
                // A pending menu update blocks the order: the menu download page is pushed on the
                // UI thread and false is returned.
                if (AppSettings.IsNotifyGetMenu == true)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await _navigationService.PushAsync<GetMenuViewModel>();
                    });

                    return false;
                }


                // A non-empty result is a message describing a scheduling conflict with the
                // current lines.
                string result = Utility_Common.CheckSendOrderWithMenuScheduler(ListSaleReceiptDetails.ToList(), SelfOrder: true);

                if (!string.IsNullOrEmpty(result))
                {
                    // The dialog is not awaited, so InitData reloads the data while the warning is
                    // still on screen.
                    _dialogService.ShowDialog(result, "Warning", "OK", eMessage.Warning);

                    InitData();

                    return false;
                }


                return true;

            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("CheckMenuScheduler On SelfOrderViewModel", ex);

                // An exception during the check returns true, so a failed check does not block the
                // order.
                return true;
            }
        }



        bool IsTableOfRecallReceipt(Table o)
        {
            // This predicate compares against the first recalled receipt, so findReceiptFromRecall
            // must hold at least one receipt when it is used.
            return o.TableID == findReceiptFromRecall.SaleReceipts[0].TableID;
        }



        /// <summary>
        /// This uses the same Red, Green, Blue cycle as the timer callback above, in a named form.
        /// The returned flag tells a timer whether to keep ticking.
        /// </summary>
        bool ChangeColorNotify()
        {
            if (ColorNotify == Color.Red)
            {
                ColorNotify = Color.Green;
            }
            else if (ColorNotify == Color.Green)
            {
                ColorNotify = Color.Blue;
            }
            else if (ColorNotify == Color.Blue)
            {
                ColorNotify = Color.Red;
            }

            return AppSettings.IsNotifyGetMenu;
        }
        #endregion
    }
}
