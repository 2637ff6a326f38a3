/*
 * Rebuilds the sales screen for a recalled ticket and handles leaving the screen, clearing unsent
 * lines and the expand menu's service-charge, discount and guest-count popups. SetAgainSaleReceipt
 * turns the receipt header and detail rows in findReceiptFromRecall into ItemViewModel lines,
 * using the static item, employee and table lists to fill in catalogue data, and then recomputes
 * totals. ListSaleReceiptDetails holds the ticket's lines, and _IsListItemChange decides whether
 * leaving asks for confirmation. Service-charge editing works on scratch values
 * (ServiceChargeString, ServiceChargePercent, ServiceChargeMoney) that only OKServiceCharge copies
 * into the ServiceFee values before UpdateTotaldetail runs.
 */
using SolroNia.Model;
using SolroNia.Model.Class;
using SolroNia.Model.CustomObject;
using SolroNia.ObjectStatic;
using SolroNia.Utility;
using SolroNia.Utility.Const;
using SolroNia.Utility.Enum;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels.Base;
using SolroNia.Models;
using SolroNia.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using Rg.Plugins.Popup.Services;

namespace SolroNia.ViewModels
{
    public partial class SalesViewModel : ViewModelBase
    {
        #region Private or Protected Method

        /// <summary>
        /// Loads the recalled receipt into the screen. Passing IsInitAsync as true skips the
        /// InitData and InitDataEmtry reset, so the caller must have initialised the screen itself.
        /// Any exception is logged and not rethrown, which can leave the screen partly loaded.
        /// </summary>
        private void SetAgainSaleReceipt(bool IsInitAsync = false)
        {
            try
            {
                if (!IsInitAsync)
                {
                    InitData();
                    InitDataEmtry();
                }

                // The recall and full-service flags come from the recall source, but the
                // self-order flag is always cleared here. Each line's own IsSelfOrder is still
                // copied from findReceiptFromRecall further down.
                IsCallFromFullService = findReceiptFromRecall.CallFromFullService;
                IsCallFromRecall = findReceiptFromRecall.CallFromRecall;
                IsCallFromSelfOrder = false;
                // The whole rebuild depends on detail rows being present. Without them the else
                // branch only resets the focus flag and the send button.
                if (findReceiptFromRecall.SaleReceiptDetails != null)
                {
                    SaleReceiptVisible = true;
                    SendAutoFocusOrderedAlready = true;

                    if (findReceiptFromRecall.SaleReceipts != null)
                    {
                        // Only the first receipt header is read; the later table lookup and the
                        // ticket name and note use the same element.
                        SaleReceipts saleReceipts = findReceiptFromRecall.SaleReceipts[0];

                        if (saleReceipts != null)
                        {
                            ServiceFeePercent = saleReceipts.ServiceFeePercent;
                            // The screen stays in percent mode when the stored percent is nonzero,
                            // or when the current ServiceFee is zero. For example, a percent of 10
                            // gives true, and a percent of 0 with a ServiceFee of 5 gives false
                            // (money mode). When both are zero the result is true.
                            IsServiceFeePercent = ServiceFeePercent != 0m || ServiceFee == 0m;
                            AreaFeePercent = saleReceipts.AreaFee;

                            Party_GratuityPercent = saleReceipts.PartyServiceFee;

                            ServiceChargeTaxRate = saleReceipts.ServiceChargeTaxRate;
                            // A ticket closed on a payment screen is opened again before it is sent.
                            _IsTicketCLO = saleReceipts.TransactionStatusID == eTransactionStatus.CLO;

                            // total

                            TotalDiscount = saleReceipts.TotalDiscountAmount;
                            // TotalPAID is the paid amount alone, while PAID adds the service-fee
                            // payment. For example, Paid 20 and SVCFeePaid 3 give TotalPAID 20 and
                            // PAID 23.
                            TotalPAID = saleReceipts.PaidAmount;
                            PAID = saleReceipts.PaidAmount + saleReceipts.SVCFeePaidAmount; ;
                            NumberOfGuestsValue = NumberOfGuestsString = saleReceipts.GuestsNum;

                            // The payment shortcut is hidden once anything has been paid, or when
                            // the device has no terminal info.
                            if (TotalPAID > 0 || AppSettings.TerminalInfo == null)
                            {
                                NavigateToPaymentSaleVisible = false;
                            }

                            // The cashier's first name replaces LoginName only when an employee
                            // with that ID exists; otherwise LoginName keeps its earlier value.
                            string employeeName = QOrderDBStatic.ListAllEmployee.Find(o => o.EmployeeID == saleReceipts.CashierID)?.EmployeeFirstName;
                            if (employeeName != null)
                            {
                                LoginName = employeeName;
                            }
                            ListEmployees = saleReceipts.EmployeeList;

                            // When the table is found, TableCurrent and TableOld become two
                            // separate TableModel objects built from the same table, and the
                            // ticket is named after it. When no table matches, the receipt
                            // comments serve as the ticket name.
                            var tableCurrent = QOrderDBStatic.ListAllTable?.FirstOrDefault(o => o.TableID == findReceiptFromRecall.SaleReceipts[0].TableID);

                            if (tableCurrent != null)
                            {
                                TableCurrent = new SolroNia.Models.TableModel(tableCurrent);
                                TicketName = tableCurrent.TableName;
                                TableOld = new SolroNia.Models.TableModel(tableCurrent);
                            }
                            else
                            {
                                TicketName = findReceiptFromRecall.SaleReceipts[0].Comments;
                            }

                            // The note is always the receipt comments, whether or not a table was
                            // found.
                            TicketNote = findReceiptFromRecall.SaleReceipts[0].Comments;
                        }
                    }

                    // The lines are rebuilt from scratch on each call, so earlier lines are
                    // dropped rather than merged.
                    ListSaleReceiptDetails = new ObservableCollection<ItemViewModel>();

                    GroupTitleHeaderVisible = true;
                    GroupTitleHeaderSize = 40;

                    // An empty Items list is put in place of null so the sub-item price lookup
                    // below can use it.
                    if (findReceiptFromRecall.Items == null)
                        findReceiptFromRecall.Items = new List<Item>();

                    // Each stored detail row becomes one ItemViewModel, added in stored order.
                    foreach (var sale in findReceiptFromRecall.SaleReceiptDetails)
                    {
                        #region ItemViewModel

                        // A row whose item is not in the catalogue gets -9 for DepartmentID and
                        // DeptDeptID, takes its name from the row description and cannot change
                        // price.
                        var itemViewModelDB = QOrderDBStatic.ListAllItem.FirstOrDefault(o => o.ItemID == sale.ItemID);

                        // Split rows use ExtendedPrice as the modified price and never allow a
                        // price change. QuantityExistsReceipt keeps the quantity already saved on
                        // the receipt.
                        ItemViewModel itemViewModel = new ItemViewModel
                        {
                            SaleReceiptDetailID = sale.SaleReceiptDetailID,
                            DepartmentID = itemViewModelDB == null ? -9 : itemViewModelDB.DepartmentID,
                            DeptDeptID = itemViewModelDB == null ? -9 : itemViewModelDB.DeptDeptID,
                            ItemID = sale.ItemID,
                            GroupItemID = sale.GroupID,
                            ItemName = itemViewModelDB == null ? sale.Description : itemViewModelDB.ItemName,
                            ItemNameModify = sale.Description,
                            RegularPrice = sale.Price,
                            RegularPriceModify = sale.IsSplitItems ? sale.ExtendedPrice : sale.Price,
                            Quantity = sale.Quantity,
                            TaxRate = sale.TaxRate,

                            Taxable = sale.Taxable,
                            TaxCodeID = sale.TaxCodeID,

                            ItemDiscountRate = sale.ItemDiscountRate,
                            ItemDiscountValue = sale.ItemDiscountValue,
                            TotalSaleDiscountPercent = sale.TotalSaleDiscountPercent,
                            TotalSaleDiscountAmount = sale.TotalSaleDiscountAmount,
                            TotalAmount = sale.ExtendedPrice,
                            TotalTax = sale.TaxAmount,

                            VisibleImageMinus = true,
                            VisibleQuantity = true,
                            ChangePrice = itemViewModelDB == null ? false : !sale.IsSplitItems ? itemViewModelDB.ChangePrice : false,
                            Status = sale.Status,
                            ItemHoldDateTime = sale.HoldDateTime.GetValueOrDefault(),
                            ItemHoldMinutes = sale.HoldMinutes.GetValueOrDefault(),
                            IsCompItem = sale.IsCompItem,
                            ReturnCode = sale.ReturnCode,
                            EmployeeIDComp = sale.EmployeeIDComp,
                            EmployeeNameCOMP = sale.EmployeeNameCOMP,
                            IsSplitItems = sale.IsSplitItems,
                            PriceInitial = sale.PriceInitial,
                            Attribute = sale.Attribute,
                            QuantityExistsReceipt = sale.Quantity
                        };

                        //先找到該明細的第一筆Group資料.
                        //QuantityForceModifier的計算方式變更為 該Moidfier數量 除以 Group數量　
                        var receiptSelected = findReceiptFromRecall.SaleReceiptDetails.Where(o => o.GroupID == itemViewModel.GroupItemID &&
                                                                                                            o.PriceInitial == "P").FirstOrDefault();

                        // The uppercase "P" row is the group's head line. For example, a head
                        // quantity of 2 and a modifier quantity of 6 give 3 per head, and the head
                        // itself gets 1.
                        if (receiptSelected != null)
                        {
                            itemViewModel.QuantityForceModifier = itemViewModel.Quantity / receiptSelected.Quantity;
                        }

                        // Image, colour and detail text come from the sales item list, not from
                        // the receipt row.
                        var item = ListItemAll.FirstOrDefault(o => o.ItemID == itemViewModel.ItemID);


                        // Lines with a negative modified price get no image, a transparent
                        // background and no detail text. Other lines take these from the sales
                        // item, falling back to black when the item is absent.
                        if (itemViewModel.RegularPriceModify < 0)
                        {
                            itemViewModel.UrlImage = string.Empty;
                            itemViewModel.BackgroundColor = constColor.ColorTransparent;
                            itemViewModel.DetailDescription = string.Empty;
                        }
                        else
                        {
                            itemViewModel.UrlImage = item?.UrlImage;
                            itemViewModel.BackgroundColor = item != null ? item.BackgroundColor : constColor.ColorBlack;
                            itemViewModel.DetailDescription = item?.DetailDescription;
                        }

                        // In this code, lowercase "p" marks a group's modifier rows, and these are
                        // converted into the head line's sub-items. A sub-item's ChangePrice is
                        // overwritten only when some entry in Items allows a price change and an
                        // entry with the same ItemID exists.
                        if (itemViewModel.IsItemGroup)
                        {
                            //Lay ra ListUpload desription group
                            var subItem = findReceiptFromRecall.SaleReceiptDetails.Where(o => o.GroupID == itemViewModel.GroupItemID && o.PriceInitial == "p").ToList();
                            List<SubItemViewModel> listSubItemViewModel = new List<SubItemViewModel>();
                            if (subItem != null)
                            {
                                listSubItemViewModel = subItem.Select(o => ConvertReceiptDetailToSubItem(o, itemViewModel)).ToList();

                                if (findReceiptFromRecall.Items != null && findReceiptFromRecall.Items.Count > 0)
                                {
                                    if (findReceiptFromRecall.Items.Any(o => o.ChangePrice))
                                    {
                                        foreach (SubItemViewModel sub in listSubItemViewModel)
                                        {
                                            var item_subItem = findReceiptFromRecall.Items.FirstOrDefault(o => o.ItemID == sub.SubItemID);

                                            if (item_subItem != null)
                                            {
                                                sub.ChangePrice = item_subItem.ChangePrice;
                                            }
                                        }
                                    }
                                }
                            }



                            itemViewModel.SubItemForcedModifierViewModels = new ObservableCollection<SubItemViewModel>(listSubItemViewModel);
                        }

                        // Marks the line as already saved. RemoveAll keeps these lines and
                        // BackToHomeAsync uses the change flag, not these lines, to decide whether
                        // to ask for confirmation.
                        itemViewModel.IsExistsReceipt = true;



                        itemViewModel.GroupTitleHeader = constGroupHeaderSaleReceipt.Previous_Orser;

                        itemViewModel.BackgroundColorItem = itemViewModel.SetBackgroundColorItem();
                        // Modifier rows ("p") are loaded as already selected.
                        itemViewModel.ModifierSelected = itemViewModel.PriceInitial == "p";

                        itemViewModel.IsSelfOrder = findReceiptFromRecall.CallFromSelfOrder;
                        itemViewModel.Comments = sale.Comments;

                        //Recallトランザクションの時、ServiceChargeを再計算するために、itemViewModelにServiceChargeのマスター情報を設定する
                        itemViewModel.ServiceChargeTemplateID = (itemViewModelDB?.ServiceChargeTemplateID).GetValueOrDefault();
                        itemViewModel.ServiceChargeTypeForItems = (itemViewModelDB?.ServiceChargeTypeForItems).GetValueOrDefault();
                        itemViewModel.ServiceChargeValueForItems = (itemViewModelDB?.ServiceChargeValueForItems).GetValueOrDefault();
                        // This must come after the template fields are set, because
                        // Calculate_ExtraFeeForItem reads ServiceChargeTypeForItems and
                        // ServiceChargeValueForItems.
                        itemViewModel.ExtraFeeAmountForItem = this.Calculate_ExtraFeeForItem(itemViewModel);

                        itemViewModel.IsModifierCombine = (itemViewModelDB?.IsModifierCombine).GetValueOrDefault();

                        // The line is added to the ticket first, then UpdateListItemAll brings the
                        // matching entry in the item grid in line with it.
                        ListSaleReceiptDetails.Add(itemViewModel);

                        UpdateListItemAll(itemViewModel);

                        #endregion
                    }

                    // The configuration and totals are recomputed once, after all lines are
                    // loaded, rather than once per line.
                    InitAgainConfig();

                    UpdateTotaldetail();
                }
                else
                {
                    SendAutoFocusOrderedAlready = false;

                    SetVisibleButtonSend();
                }

                PrintVisible = true;
                // A freshly loaded receipt counts as unchanged, so leaving right away does not ask
                // for confirmation.
                _IsListItemChange = false;

                popupShowSaleReceiptVisible = false;

                // Any category filter is cleared so the whole item list is shown again.
                if (!string.IsNullOrEmpty(ValueCategoryFilter))
                {
                    ValueCategoryFilter = string.Empty;
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("SetAgainSaleReceipt on SalesViewModel", ex);
            }
        }

        /// <summary>
        /// Categories are set up before items.
        /// </summary>
        private void LoadData()
        {
            InitDataCategory();
            InitDataItems();
        }

        /// <summary>
        /// The static sales item list is rebuilt and copied into a new collection, so any per-item
        /// state held in the old ListItemAll is dropped.
        /// </summary>
        private void InitDataItems()
        {
            QOrderDBStatic.InitItemViewModelForSales();
            ListItemAll = new ObservableCollection<ItemViewModel>(QOrderDBStatic.ListAllItemViewModelForSales);
        }

        /// <summary>
        /// This command entry does nothing while busy or when the double-click guard trips. It
        /// calls the Task overload without awaiting it, so that overload's exceptions are not
        /// observed here.
        /// </summary>
        private void BackToHomeAsync(object obj)
        {
            if (IsBusy) return;
            if (AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }
            BackToHomeAsync();
        }

        private async Task BackToHomeAsync()
        {
            // With RememberMe off, the token and employee are cleared and OnDispose runs only
            // when the page is actually left, after any confirmation has been accepted.
            if (AppSettings.RememberMe)
            {
                // No recalled receipt means a new ticket. With no lines it leaves without asking;
                // with lines it asks first. To-go and other sale types pop to the root page, while
                // other tickets go back one page.
                if (findReceiptFromRecall == null || findReceiptFromRecall.SaleReceipts == null)
                {
                    if (ListSaleReceiptDetails == null || ListSaleReceiptDetails.Count == 0)
                    {
                        if (IsCallFromToGo || IsCallFromOtherSaleType)
                        {
                            await _navigationService.PopToRootAsync();
                        }
                        else
                        {
                            await _navigationService.NavigateBackAsync();
                        }
                        return;
                    }
                    else
                    {
                        if (await _dialogService.ShowConfirmAsync("Do you want to cancel this change?", "Warning", "OK", "Cancel", eMessage.Information))
                        {
                            if (IsCallFromToGo || IsCallFromOtherSaleType)
                            {
                                await _navigationService.PopToRootAsync();
                            }
                            else
                            {
                                await _navigationService.NavigateBackAsync();

                            }
                        }
                        return;
                    }
                }
                else if (_IsListItemChange)
                {
                    if (await _dialogService.ShowConfirmAsync("Do you want to cancel this change?", "Warning", "OK", "Cancel", eMessage.Information))
                    {
                        if (IsCallFromToGo || IsCallFromOtherSaleType)
                        {
                            await _navigationService.PopToRootAsync();
                        }
                        else
                        {
                            await _navigationService.NavigateBackAsync();
                        }
                    }
                    return;
                }
                else
                {
                    await _navigationService.NavigateBackAsync();
                }
            }
            else
            {
                // These branches mirror the RememberMe branches, but each confirmed exit signs out
                // before navigating. Cancelling the confirmation leaves the user signed in and the
                // page open.
                if (findReceiptFromRecall == null || findReceiptFromRecall.SaleReceipts == null)
                {
                    if (ListSaleReceiptDetails == null || ListSaleReceiptDetails.Count == 0)
                    {
                        SignOutAndDispose();

                        if (IsCallFromToGo || IsCallFromOtherSaleType)
                        {
                            await _navigationService.PopToRootAsync();
                        }
                        else
                        {
                            await _navigationService.NavigateBackAsync();
                        }
                    }
                    else
                    {
                        if (await _dialogService.ShowConfirmAsync("Do you want to cancel this change?", "Warning", "OK", "Cancel", eMessage.Information))
                        {
                            SignOutAndDispose();

                            if (IsCallFromToGo || IsCallFromOtherSaleType)
                            {
                                await _navigationService.PopToRootAsync();
                            }
                            else
                            {
                                await _navigationService.NavigateBackAsync();
                            }
                        }

                    }
                }
                else if (_IsListItemChange)
                {
                    if (await _dialogService.ShowConfirmAsync("Do you want to cancel this change?", "Warning", "OK", "Cancel", eMessage.Information))
                    {
                        SignOutAndDispose();

                        if (IsCallFromToGo || IsCallFromOtherSaleType)
                        {
                            await _navigationService.PopToRootAsync();
                        }
                        else
                        {
                            await _navigationService.NavigateBackAsync();
                        }
                    }
                    return;
                }
                else
                {
                    // An unchanged recalled receipt signs out and goes back one page without
                    // asking.
                    SignOutAndDispose();

                    await _navigationService.NavigateBackAsync();

                }
            }
        }

        /// <summary>
        /// Without RememberMe, leaving the page signs the user out and releases the page.
        /// </summary>
        private void SignOutAndDispose()
        {
            // The token and employee are cleared before OnDispose runs.
            AppSettings.OAuth_Token = null;
            AppSettings.Employee = null;

            OnDispose();
        }

        /// <summary>
        /// Asks for confirmation, then disposes and goes back one page; unlike BackToHomeAsync it
        /// ignores RememberMe and does not clear the sign-in.
        /// </summary>
        private async Task ShowInfoBackToHome()
        {
            if (await _dialogService.ShowConfirmAsync("Do you want to cancel this change?", "Warning", "OK", "Cancel", eMessage.Information))
            {
                OnDispose();

                await _navigationService.NavigateBackAsync();
            }
        }
        /// <summary>
        /// Leaves without any confirmation. Being async void, a failure in navigation is not
        /// returned to the caller. Without RememberMe, OnDispose runs before the token and employee
        /// are cleared.
        /// </summary>
        private async void AutoBackHomeAsync()
        {
            if (AppSettings.RememberMe)
            {
                await _navigationService.NavigateBackAsync();
            }
            else
            {
                OnDispose();

                AppSettings.OAuth_Token = null;
                AppSettings.Employee = null;
                await _navigationService.NavigateBackAsync();
            }
        }

        private async void RemoveAllAsync(object obj)
        {
            await RemoveAll();
        }
        /// <summary>
        /// Does nothing when there are no lines or when the double-click guard trips. If no line is
        /// saved yet, the ticket is fully reset: items are reloaded, the list is emptied, the
        /// receipt panel is hidden and the current category is applied again. Otherwise only
        /// unsaved group-head lines are removed.
        /// </summary>
        private async Task RemoveAll()
        {
            if (ListSaleReceiptDetails == null || ListSaleReceiptDetails.Count == 0)
            {
                return;
            }

            if (AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }

            bool confirm = await _dialogService.ShowConfirmAsync("Delete just added Items?", "Warning", "OK", "Cancel", eMessage.Information);

            if (confirm)
            {
                if (!ListSaleReceiptDetails.Any(o => o.IsExistsReceipt))
                {
                    InitDataItems();
                    ListSaleReceiptDetails = new ObservableCollection<ItemViewModel>();
                    SaleReceiptVisible = false;
                    OnClickCategory(CategorySelectedItem);
                }
                else
                {
                    List<ItemViewModel> list = ListSaleReceiptDetails.Where(o => !o.IsExistsReceipt && o.IsItemGroup).ToList();

                    // The loop walks a separate copy from last to first, so deleting from
                    // ListSaleReceiptDetails does not change the list being walked.
                    for (int i = list.Count() - 1; i >= 0; i--)
                    {
                        DeleteSaleReceipt(list[i]);
                    }
                }

                // After either path, totals are recomputed, the ticket counts as unchanged again
                // and the send button is refreshed.
                UpdateTotaldetail();

                _IsListItemChange = false;

                SetVisibleButtonSend();
            }
        }

        /// <summary>
        /// Toggles the menu. The auto-send-time option is shown once any line exists; it is not
        /// hidden again here.
        /// </summary>
        private void ExpandMenuAsync(object obj)
        {
            popupShowExpandMenuVisible = !popupShowExpandMenuVisible;

            if (ListSaleReceiptDetails != null && ListSaleReceiptDetails.Count > 0)
            {
                VisibleSetAutoSendTime = true;
            }

            // The waiting-for-server and vacant options appear only for a table with no recalled
            // lines. A table awaiting payment offers Vacant, and any other status offers Waiting
            // for server. A recall whose SaleReceiptDetails is null fails this test, because the
            // null count is not equal to 0, so both options are hidden.
            if (TableCurrent != null && (findReceiptFromRecall == null || findReceiptFromRecall.SaleReceiptDetails?.Count() == 0))
            {
                if (TableCurrent.Status == TableStatus.WaittingPayment)
                {
                    VisibleSetWaitingForServer = false;
                    VisibleSetVacant = true;
                }
                else
                {
                    VisibleSetWaitingForServer = true;
                    VisibleSetVacant = false;
                }
                return;
            }

            VisibleSetWaitingForServer = VisibleSetVacant = false;
        }

        /// <summary>
        /// The popup's scratch values start from the committed service fee, so cancelling and
        /// reopening shows the saved values again.
        /// </summary>
        private void ExpandMenu_ServiceCharge(object obj)
        {
            popupShowExpandMenuVisible = false;
            popupShowServiceChargeVisible = true;

            IsServiceChargePercent = IsServiceFeePercent;
            ServiceChargePercent = ServiceFeePercent;

            ServiceChargeMoney = ServiceFee;

            // Here the popup's total fee is the service fee plus the extra fee, area fee and party
            // gratuity.
            SaleOrderFee = ServiceFee + ExtraFeeAmount + AreaFee + Party_Gratuity;

            CaculatorServiceCharge();
        }

        private void ExpandMenu_Discount(object obj)
        {
            popupShowExpandMenuVisible = false;

            // When no line is selected, the last line is selected so the discount has a target.
            if (!ListSaleReceiptDetails.Any(o => o.IsChoose) && ListSaleReceiptDetails.Count > 0)
            {
                SetColorIsChoose(ListSaleReceiptDetails[ListSaleReceiptDetails.Count() - 1]);
            }

            var listItemIsChoose = ListSaleReceiptDetails.Where(o => o.IsChoose).ToList();
            ItemViewModel dis;
            dis = listItemIsChoose.FirstOrDefault();

            // With no lines there is nothing to discount, so the current discount item is cleared
            // and the popup stays closed.
            if (dis == null)
            {
                ItemDiscountCurrent = null;
                return;
            }

            popupShowDiscountVisible = true;

            DiscountSelectedItem = ListDiscount[0];
            DiscountPerItemPercent = dis.ItemDiscountRate;
            DiscountPerItemMoney = dis.ItemDiscountValue;
            DiscountEntirePercent = TotalSaleDiscountPercent;
            // The entire-ticket amount adds TotalDiscount back onto the base before applying the
            // percent. For example, 90 plus 10 at 10% gives 10.
            DiscountEntireMoney = (TotalAmountForServiceCharge + TotalDiscount) * DiscountEntirePercent / 100;
            // Edits go to a shallow copy, so the listed line's own fields are not changed through
            // ItemDiscountCurrent.
            ItemDiscountCurrent = dis.ShallowCopy();
            CaculatorDiscount(ItemDiscountCurrent);
        }

        private async Task NumberOfGuests(object obj)
        {
            try
            {
                if (AppSettings.CheckIsOpened_DoubleClick())
                {
                    return;
                }

                // A null employee converts to ID 0 for the permission check.
                if (!Utils.CheckPermission(Convert.ToInt32(AppSettings.Employee?.EmployeeID), ePermission.ALLOW_TO_EDIT_NUMBER_OF_GUESTS))
                {
                    // The confirm button is labelled "Overwrite", so a true result means the user
                    // chose a supervisor override.
                    bool confirm = await _dialogService.ShowConfirmAsync(constMessage.Show_Permission_Message_Confirm,
                        "Warning", "Overwrite", "OK", eMessage.Warning);

                    if (confirm)
                    {
                        Views.EmployeeLoginView pageEmployeeLoginView;

                        pageEmployeeLoginView = new Views.EmployeeLoginView(eOverridePermission.PermissionLogin, ePermission.ALLOW_TO_EDIT_NUMBER_OF_GUESTS);

                        await PopupNavigation.PushAsync(pageEmployeeLoginView);

                        // The handler is subscribed after the login popup is pushed and
                        // unsubscribes after the first message, so each override attempt handles
                        // one result. The guest popup opens only when the override succeeded and
                        // an override token and employee are both set; a false result closes the
                        // menu.
                        MessagingCenter.Subscribe<object>(this, "OverridePermission", async value1 =>
                        {
                            if (value1 != null && Convert.ToBoolean(value1))
                            {
                                if (!string.IsNullOrEmpty(AppSettings.OAuth_TokenOverride) && AppSettings.EmployeeOverride != null)
                                {
                                    NumberOfGuestsPermission();
                                }
                            }
                            else
                            {
                                popupShowExpandMenuVisible = false;
                            }

                            MessagingCenter.Unsubscribe<object>(this, "OverridePermission");
                        }
                        );
                        return;
                    }
                    else
                    {
                        popupShowExpandMenuVisible = false;
                        return;
                    }
                }
                else
                {
                    NumberOfGuestsPermission();
                }
            }
            catch (Exception ex)
            {
                // On failure the busy flag is cleared so the screen does not stay locked, and the
                // error is logged.
                IsBusy = false;
                MireTraOderLogger.Error("NumberOfGuests(object obj) on SalesViewModel", ex);
            }


        }

        /// <summary>
        /// The guest entry starts from the saved guest count.
        /// </summary>
        private void NumberOfGuestsPermission()
        {
            popupShowExpandMenuVisible = false;
            popupShowNumberOfGuestVisible = true;
            NumberOfGuestsString = NumberOfGuestsValue;
        }

        /// <summary>
        /// Both close handlers toggle the menu flag rather than setting it to false.
        /// </summary>
        private void ExpandMenu_Close(object obj)
        {
            popupShowExpandMenuVisible = !popupShowExpandMenuVisible;
        }

        private void CloseExpandMenu(object obj)
        {
            popupShowExpandMenuVisible = !popupShowExpandMenuVisible;
        }

        /// <summary>
        /// Keypad entry for the service charge, in which digits shift in from the right and the
        /// last two digits are always the decimals. The "clear" key resets both values to zero and
        /// shows zero in the current mode.
        /// </summary>
        private void InputServiceCharge(object obj)
        {

            var param = obj.ToString();
            var str = ServiceChargeString;

            if (param == "clear")
            {
                ServiceChargeString = IsServiceChargePercent ? "0.00%" : "$0.00";
                ServiceChargePercent = 0;
                ServiceChargeMoney = 0;
                return;
            }

            // The length check is made on the displayed text, symbols included, and any further
            // keys are ignored once it is over 12 characters.
            if (str.Length > 12)
            {
                return;
            }

            // For example, "$1.25" with key "3" becomes "1253", which splits into a = 12 and b =
            // 0.53, giving 12.53. In percent mode, "5.00%" with key "0" gives 50.00.
            str = str.Replace("%", "").Replace("$", "").Replace(".", "");

            str += param;

            decimal a = decimal.Parse(str.Substring(0, str.Length - 2));
            decimal b = decimal.Parse(str.Substring(str.Length - 2, 2)) / 100;

            if (IsServiceChargePercent)
            {
                ServiceChargePercent = a + b;
                // In percent mode the money amount is the percent of subtotal less total discount.
                // For example, subtotal 100, discount 20 and 10% give 8.
                ServiceChargeMoney = (SubTotal - TotalDiscount) * ServiceChargePercent / 100;
            }
            else
            {
                ServiceChargeMoney = a + b;
                // Money mode derives the percent from the base of subtotal less total discount.
                // When that base is zero, the percent is set to zero.
                ServiceChargePercent = (SubTotal - TotalDiscount) == 0 ? 0 : ServiceChargeMoney / (SubTotal - TotalDiscount) * 100;
            }

            // This total fee is recomputed from the typed charge, area fee and party gratuity.
            SaleOrderFee = ServiceChargeMoney + AreaFee + Party_Gratuity;

            CaculatorServiceCharge();
        }

        private void CancelServiceCharge(object obj)
        {
            popupShowServiceChargeVisible = false;
        }

        /// <summary>
        /// Only OK commits the scratch values to the service fee and recomputes totals; Cancel just
        /// hides the popup and leaves the committed values unchanged.
        /// </summary>
        private void OKServiceCharge(object obj)
        {
            IsServiceFeePercent = IsServiceChargePercent;
            ServiceFee = ServiceChargeMoney;
            ServiceFeePercent = ServiceChargePercent;
            popupShowServiceChargeVisible = false;
            UpdateTotaldetail();
        }

        /// <summary>
        /// Percent mode shows two decimals with a "%" sign. Money mode rounds to cents away from
        /// zero (12.345 becomes 12.35) and formats as currency in the current culture.
        /// </summary>
        private void CaculatorServiceCharge()
        {
            if (IsServiceChargePercent)
            {
                ServiceChargeString = ServiceChargePercent.ToString("#,##0.00") + "%";
                return;
            }
            ServiceChargeString = Math.Round(ServiceChargeMoney, 2, MidpointRounding.AwayFromZero).ToString("C", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Switching mode only changes how the value is shown. The stored percent and money values
        /// are not converted.
        /// </summary>
        private void ServiceChargeToggled(object obj)
        {
            CaculatorServiceCharge();
        }

        /// <summary>
        /// Extra fee for one line. Null lines and forced-modifier lines give 0. Type 1 is a fixed
        /// amount per unit, so quantity 3 at 2.00 gives 6. Any other type is a percent of the
        /// modified price, so price 10, quantity 2 and value 5 give 10 × 2 × 0.05 = 1.
        /// </summary>
        private decimal Calculate_ExtraFeeForItem(ItemViewModel itemViewModel)
        {
            if (itemViewModel == null)
            {
                return 0;
            }

            if (itemViewModel.IsForceModifier)
            {
                return 0;
            }

            if (itemViewModel.ServiceChargeTypeForItems == 1)
            {
                return itemViewModel.Quantity * itemViewModel.ServiceChargeValueForItems;
            }

            return itemViewModel.RegularPriceModify * itemViewModel.Quantity * (itemViewModel.ServiceChargeValueForItems / 100);
        }

        #endregion

        /// <summary>
        /// Single selection: every line is cleared and one is highlighted in blue. The match is
        /// made by ItemID, GroupItemID and IsForceModifier rather than by reference, so the first
        /// matching line wins. If no line matches, the current selection stays as it was.
        /// </summary>
        public void SetColorIsChoose(ItemViewModel item)
        {
            if (item == null)
            {
                return;
            }

            var itemSelected = ListSaleReceiptDetails.FirstOrDefault(o => o.ItemID == item.ItemID &&
                                                                          o.GroupItemID == item.GroupItemID &&
                                                                          o.IsForceModifier == item.IsForceModifier);

            if (itemSelected != null)
            {
                foreach (var receipt in ListSaleReceiptDetails)
                {
                    receipt.IsChoose = false;
                    receipt.ColorIsChoose = Color.Transparent;
                }

                itemSelected.IsChoose = true;
                itemSelected.ColorIsChoose = Color.Blue;
            }
        }
    }
}
