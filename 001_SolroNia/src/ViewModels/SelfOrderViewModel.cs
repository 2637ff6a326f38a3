/*
 * Rebuilds a self-order sale screen from a recalled ticket, and handles the screen's back, clear,
 * expand-menu, service-charge and discount commands. SetAgainSaleReceipt copies header fees,
 * payments, guests and cashier from the first recalled receipt into view-model properties. It then
 * turns each receipt detail into an ItemViewModel, enriched from the QOrderDBStatic catalog, and
 * recomputes totals. Popup commands edit temporary fields such as ServiceChargeMoney,
 * DiscountPerItemMoney and ItemDiscountCurrent; OKServiceCharge copies the service-charge edits
 * back into the committed fee. The _IsListItemChange flag decides whether leaving the screen asks
 * for confirmation first.
 */
using SolroNia.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using SolroNia.Utility.Enum;
using SolroNia.Model.Class;
using SolroNia.Model;
using SolroNia.Utility.Const;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Globalization;
using SolroNia.Views;
using SolroNia.Model.CustomObject;
using SolroNia.ViewModels.Base;
using SolroNia.ObjectStatic;
using SolroNia.Utility.Logs;
using static SolroNia.Model.Item;

namespace SolroNia.ViewModels
{
    public partial class SelfOrderViewModel : ViewModelBase
    {
        #region "func private"
        /// <summary>
        /// Loads findReceiptFromRecall into the screen, or, when it has no details, only resets
        /// state and the send button. A ticket with any payment or any comp line is refused: a
        /// warning is shown and the screen navigates back. Any exception is logged and swallowed,
        /// so the screen may be left partly filled.
        /// </summary>
        private void SetAgainSaleReceipt()
        {
            
            try
            {
                // reset first for case call form home
                InitData();
                // A category filter left from an earlier session would hide items of the reopened
                // ticket, so it is cleared.
                if (!string.IsNullOrEmpty(ValueCategoryFilter))
                {
                    ValueCategoryFilter = string.Empty;
                }
                IsCallFromSelfOrder = findReceiptFromRecall.CallFromSelfOrder;
                if (findReceiptFromRecall.SaleReceiptDetails != null)
                {
                    if (findReceiptFromRecall.SaleReceipts != null)
                    {
                        var receipt = findReceiptFromRecall.SaleReceipts[0];
                        if (receipt != null)
                        {
                            // Only an unpaid ticket may be edited here; for example, a PaidAmount
                            // of 0.01 already blocks it.
                            if (receipt.PaidAmount > decimal.Zero)
                            {
                                var messagePaid = "This ticket has been made partial payment so SOrder cannot open. Please use the main POS terminal to open the ticket";
                                _dialogService.ShowDialog(messagePaid, "Warning", "OK", eMessage.Warning);
                                BackToHomeAsync();
                                return;
                            }

                            // sale receipt header
                            ServiceFee = receipt.ServiceFee;
                            ServiceFeePercent = receipt.ServiceFeePercent;
                            ServiceFeeTax = receipt.ServiceFeeTaxAmount;
                            // Percent mode is off only when the percent is zero and a fixed fee is
                            // set. For example, percent 0 with fee 5 gives a fixed fee; percent 0
                            // with fee 0 gives percent mode.
                            IsServiceFeePercent = ServiceFeePercent == decimal.Zero && ServiceFee != decimal.Zero ? false : true;

                            AreaFeePercent = receipt.AreaFee;
                            AreaFee = receipt.AreaFeeAmount;
                            AreaFeeTax = receipt.AreaFeeTaxAmount;

                            Party_GratuityPercent = receipt.PartyServiceFee;
                            Party_Gratuity = receipt.PartyServiceFeeAmount;
                            Party_GratuityTax = receipt.PartyServiceFeeTaxAmount;

                            ServiceChargeTaxRate = receipt.ServiceChargeTaxRate;

                            TotalPAID = receipt.PaidAmount;
                            // PAID also includes the paid service-fee amount, while TotalPAID
                            // holds the item payment alone.
                            PAID = receipt.PaidAmount + receipt.SVCFeePaidAmount;

                            NumberOfGuestsValue = NumberOfGuestsString = receipt.GuestsNum;

                            if (TotalPAID > decimal.Zero)
                            {
                                NavigateToPaymentSaleVisible = false;
                            }

                            TicketNote = receipt.Comments;

                            ////Employee Edit
                            var nameFinBy = QOrderDBStatic.ListAllEmployee.Find(o => o.EmployeeID == receipt.CashierID)?.EmployeeFirstName;

                            // LoginName is kept unchanged when the cashier is not in the employee
                            // list.
                            if (nameFinBy != null)
                            {
                                LoginName = nameFinBy;
                            }
                            
                            ListEmployees = receipt.EmployeeList;

                        }
                    }

                    // The detail list is replaced with a new collection, so no lines from an
                    // earlier session stay in it.
                    ListSaleReceiptDetails = new ObservableCollection<ItemViewModel>(); 

                    GroupTitleHeaderVisible = true;
                    GroupTitleHeaderSize = 40;

                    //Init again new item

                    if (findReceiptFromRecall.Items == null)
                        findReceiptFromRecall.Items = new List<Model.Item>();

                    // Details are handled in receipt order, so the new list keeps that order; the
                    // loop stops at the first comp line and leaves the screen.
                    foreach (var details in findReceiptFromRecall.SaleReceiptDetails)
                    {
                        if (details.IsCompItem)
                        {
                            var messageWarning = "This ticket has a compt item so SOrder cannot open. Please use the main POS terminal to open the ticket";
                            _dialogService.ShowDialog(messageWarning, "Warning", "OK", eMessage.Warning);
                            BackToHomeAsync();
                            return;
                        }
                        // get item from all item
                        var itemCurrent = QOrderDBStatic.ListAllItem.FirstOrDefault(o => o.ItemID == details.ItemID);

                        // create new Itemviewmodel
                        var itemView = new ItemViewModel();
                        // A detail whose item is no longer in the catalog gets department -9,
                        // keeps the receipt description as its name, and cannot change price.
                        itemView.DepartmentID = itemCurrent == null ? -9: itemCurrent.DepartmentID;
                        itemView.DeptDeptID = itemCurrent == null ? -9: itemCurrent.DeptDeptID;
                        itemView.ItemID = details.ItemID;
                        itemView.GroupItemID = details.GroupID;
                        itemView.ItemName = itemCurrent == null ? details.Description : itemCurrent.ItemName;
                        itemView.ItemNameModify = details.Description;
                        itemView.RegularPrice = details.Price;
                        // Split lines show their extended price as the modified price; other lines
                        // show their unit price.
                        itemView.RegularPriceModify = details.IsSplitItems ? details.ExtendedPrice : details.Price;
                        itemView.Quantity = details.Quantity;
                        itemView.TaxRate = details.TaxRate;
                        itemView.Taxable = details.Taxable;
                        itemView.TaxCodeID = details.TaxCodeID;
                        itemView.ItemDiscountRate = details.ItemDiscountRate;
                        itemView.ItemDiscountValue = details.ItemDiscountValue;
                        itemView.TotalSaleDiscountPercent = details.TotalSaleDiscountPercent;
                        itemView.TotalSaleDiscountAmount = details.TotalSaleDiscountAmount;
                        itemView.TotalAmount = details.ExtendedPrice;
                        itemView.TotalTax = details.TaxAmount;
                        itemView.VisibleImageMinus = true;
                        itemView.VisibleQuantity = true;
                        itemView.ChangePrice = itemCurrent != null ? itemCurrent.ChangePrice : false;
                        itemView.Status = details.Status;
                        // HoldDateTime and HoldMinutes fall back to their default values when a
                        // detail has none set.
                        itemView.ItemHoldDateTime = details.HoldDateTime.GetValueOrDefault();
                        itemView.ItemHoldMinutes = details.HoldMinutes.GetValueOrDefault();
                        itemView.IsCompItem = details.IsCompItem;
                        itemView.ReturnCode = details.ReturnCode;
                        itemView.EmployeeIDComp = details.EmployeeIDComp;
                        itemView.EmployeeNameCOMP = details.EmployeeNameCOMP;
                        itemView.IsSplitItems = details.IsSplitItems;
                        itemView.PriceInitial = details.PriceInitial;
                        itemView.Attribute = details.Attribute;
                        itemView.QuantityExistsReceipt = details.Quantity;
                        
                        // The group line marked "P" is the parent of the group; each line's
                        // modifier quantity is its quantity per parent unit. For example, a line
                        // with quantity 4 in a group whose parent has quantity 2 gets 2.
                        var receiptGroup = findReceiptFromRecall.SaleReceiptDetails.Where(o => o.GroupID == itemView.GroupItemID && o.PriceInitial == "P").FirstOrDefault();
                        if (receiptGroup != null)
                        {
                            itemView.QuantityForceModifier = itemView.Quantity / receiptGroup.Quantity;
                        }
                        // get Picture

                        var item = ListItemAll.FirstOrDefault(o => o.ItemID == itemView.ItemID);

                        // price is < 0 is comp
                        if (itemView.RegularPriceModify < decimal.Zero)
                        {
                            // A negative modified price marks a comp line, so it is shown with no
                            // picture, a transparent background and no description.
                            itemView.UrlImage = string.Empty;
                            itemView.BackgroundColor = constColor.ColorTransparent;
                            itemView.DetailDescription = string.Empty;
                        }
                        else
                        {
                            // Picture, color and description come from the loaded ListItemAll;
                            // black is used when the item is not there.
                            itemView.UrlImage = item?.UrlImage;
                            itemView.BackgroundColor = item != null ? item.BackgroundColor : constColor.ColorBlack;
                            itemView.DetailDescription = item?.DetailDescription;
                        }

                        // get item if item group
                        if (itemView.IsItemGroup)
                        {
                            // The sub lines of a group are those with the same GroupID whose
                            // PriceInitial is lowercase "p"; they become the group's
                            // forced-modifier list.
                            var subItemsList = findReceiptFromRecall.SaleReceiptDetails.Where(o => o.GroupID == itemView.GroupItemID && o.PriceInitial == "p").ToList();

                            List<SubItemViewModel> subs = new List<SubItemViewModel>();

                            // get item detail modifier forcemodifier
                            if (subItemsList != null)
                            {
                                subs = subItemsList.Select(o => ConvertReceiptDetailToSubItem(o, itemView)).ToList();

                                if (findReceiptFromRecall.Items != null && findReceiptFromRecall.Items.Count > 0)
                                {
                                    // ChangePrice on each sub is overwritten from the matching
                                    // entry in findReceiptFromRecall.Items only when at least one
                                    // of those entries allows price change.
                                    if (findReceiptFromRecall.Items.Any(o => o.ChangePrice))
                                    {
                                        foreach (var sub in subs)
                                        {
                                            var subInDB = findReceiptFromRecall.Items.FirstOrDefault(o => o.ItemID == sub.SubItemID);
                                            if (subInDB != null)
                                            {
                                                sub.ChangePrice = subInDB.ChangePrice;
                                            }

                                        }
                                    }
                                }
                            }

                            itemView.SubItemForcedModifierViewModels = new ObservableCollection<SubItemViewModel>(
                                subs
                                );

                        }

                        // Lines loaded from the receipt are flagged as already existing, so
                        // RemoveAll and the back checks treat them apart from newly added lines.
                        itemView.IsExistsReceipt = true;
                        itemView.GroupTitleHeader = constGroupHeaderSaleReceipt.Previous_Orser;
                        itemView.BackgroundColorItem = itemView.SetBackgroundColorItem();
                        itemView.IsSelfOrder = findReceiptFromRecall.CallFromSelfOrder;
                        itemView.Comments = details.Comments;


                        //Update For Feature ServiceCharge per item
                        itemView.ServiceChargeTemplateID = itemCurrent?.ServiceChargeTemplateID ?? Guid.Empty;
                        // Items without a catalog entry get an empty template, type 0 and value 0,
                        // so Calculate_ExtraFeeForItem takes its percent branch and yields zero.
                        itemView.ServiceChargeTypeForItems = itemCurrent?.ServiceChargeTypeForItems ?? 0;
                        itemView.ServiceChargeValueForItems = itemCurrent?.ServiceChargeValueForItems ?? 0;

                        itemView.ExtraFeeAmountForItem = Calculate_ExtraFeeForItem(itemView);

                        //Update for Feature Modifier combined 
                        itemView.IsModifierCombine = itemCurrent?.IsModifierCombine ?? false;
                        ListSaleReceiptDetails.Add(itemView);

                        //update List item change state to support feature __multi__instance__
                        UpdateListItemAll(itemView);
                    }

                    if (ListSaleReceiptDetails != null && ListSaleReceiptDetails.Count > 0)
                    {
                        // The sale-wide discount percent is stored on every detail, so it is read
                        // from the first line.
                        TotalSaleDiscountPercent = ListSaleReceiptDetails[0].TotalSaleDiscountPercent;

                        // The last line is marked as selected, so the discount popup works on it
                        // by default.
                        SetColorIsChoose(ListSaleReceiptDetails[ListSaleReceiptDetails.Count - 1]);
                    }

                    if (findReceiptFromRecall.SaleReceipts.Count > 0)
                    {
                        var tableOlds = QOrderDBStatic.ListAllTable?.FirstOrDefault(o => o.TableID == findReceiptFromRecall.SaleReceipts[0].TableID);

                        if (tableOlds != null)
                        {
                            // TableCurrent and TableOld are built as two separate TableModel
                            // objects from the same table row.
                            TableCurrent = new Models.TableModel(tableOlds);
                            TicketName = tableOlds.TableName;
                            TableOld = new Models.TableModel(tableOlds);
                        }
                        else
                        {
                            // With no matching table, the receipt comment becomes the ticket name.
                            TicketName = findReceiptFromRecall.SaleReceipts[0].Comments;
                        }

                        TicketNote = findReceiptFromRecall.SaleReceipts[0].Comments;

                    }

                    // Totals are recomputed only after every line and the config are in place.
                    InitAgainConfig();

                    UpdateTotaldetail();

                    _CallFromFullService = findReceiptFromRecall.CallFromFullService;
                    SendAutoFocusOrderedAlready = true;
                }
                else
                {
                    SendAutoFocusOrderedAlready = false;
                    SetVisibleButtonSend();
                }
                // Printing is hidden when the screen was opened from self order.
                PrintVisible = IsCallFromSelfOrder ? false : true;
                // The change flag is cleared after loading, so backing out at once does not ask
                // for confirmation.
                _IsListItemChange = false;
                popupShowSaleReceiptVisible = false;
                popupShowQuestionViewOrderVisible = false;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("SetAgainSaleReceipt on SalesViewModel", ex);
            }
            
        }

        /// <summary>
        /// Categories are loaded before items.
        /// </summary>
        private void LoadData()
        {
            InitDataCategory();
            InitDataItems();
        }

        /// <summary>
        /// Keeps only the visible categories that have at least one visible sale item with the
        /// category's id as DepartmentID. When the sale item list is null the comparison is false,
        /// so the result is empty.
        /// </summary>
        public List<CategoryViewModel> GetCategories()
        {
            var list = new List<CategoryViewModel>();
            foreach (var category in ListVisibleCategory)
            {
                if (QOrderDBStatic.ListAllItemViewModelForSales?.Where(o => o.DepartmentID == category.id && o.IsVisible).ToList().Count() > 0)
                {
                    list.Add(category);
                }
                
            }

            return list;
        }


        /// <summary>
        /// Rebuilds the static sale item list and copies it into ListItemAll, dropping per-item
        /// state set earlier, for example by UpdateListItemAll.
        /// </summary>
        private void InitDataItems()
        {
            QOrderDBStatic.InitItemViewModelForSales();
            ListItemAll = new ObservableCollection<ItemViewModel>(QOrderDBStatic.ListAllItemViewModelForSales);
        }

        #endregion

        #region "event"
        /// <summary>
        /// binding button back to home
        /// </summary>
        /// <param name="obj"></param>
        private void BackToHomeAsync(object obj)
        {
            // A second tap that comes too soon is ignored.
            if (AppSettings.CheckIsOpened_DoubleClick())
                return;
            // In self-order mode, leaving needs an employee login. The "PopupLogin" message from
            // the login popup clears AppSettings.Employee, disposes the screen and navigates back,
            // but only when it is true and a token and employee are present.
            if (IsCallFromSelfOrder)
            {
                // Check logout
                IsBusy = true;
                PopupNavigation.PushAsync(new EmployeeLoginView(true), true);
                MessagingCenter.Subscribe<object>(this, "PopupLogin", async value =>
                {
                    if (Convert.ToBoolean(value))
                    {
                        if (AppSettings.OAuth_Token != null && AppSettings.Employee != null)
                        {
                            // Clear employee and back to login view
                            AppSettings.Employee = null;
                            OnDispose();

                            _navigationService.NavigateBackAsync();
                        }
                    }
                    // The handler unsubscribes after the first message, so each back tap listens
                    // for a single login result.
                    MessagingCenter.Unsubscribe<object>(this, "PopupLogin");
                });
                IsBusy = false;
                return;
            }
            BackToHomeAsync();
            return;
        }

        /// <summary>
        /// With a recalled ticket, leaving asks for confirmation only when _IsListItemChange is
        /// set. A new, empty order leaves at once without OnDispose. A new order with lines asks
        /// first.
        /// </summary>
        private async Task BackToHomeAsync()
        {
            if (findReceiptFromRecall != null
                && findReceiptFromRecall.SaleReceiptDetails != null
                && findReceiptFromRecall.SaleReceiptDetails.Count > 0)
            {
                // check update
                if (_IsListItemChange)
                {
                    await ShowInfoBackToHome(); 
                }
                else
                {
                    OnDispose();
                    await _navigationService.NavigateBackAsync();
                }
            }
            else if (ListSaleReceiptDetails == null || ListSaleReceiptDetails.Count == 0)
            {
                await _navigationService.NavigateBackAsync();
            }
            else
            {
                await ShowInfoBackToHome();
            }
            return;
        }

        /// <summary>
        /// OnDispose and navigation run only when the user confirms; on Cancel the screen stays as
        /// it is.
        /// </summary>
        private async Task ShowInfoBackToHome()
        {
            var confirm = await _dialogService.ShowConfirmAsync("Do you want to cancel this change?", "Warning", "OK", "Cancel", eMessage.Information);
            if (confirm)
            {
                OnDispose();
                await _navigationService.NavigateBackAsync();
            }
        }

        private async void RemoveAllAsync(object obj)
        {
            await RemoveAll();
        }
        /// <summary>
        /// Does nothing when the list is empty or the tap repeats too soon, and needs confirmation.
        /// For a new ticket it resets the item catalog and empties the list. For a recalled ticket
        /// it deletes only newly added lines that are group items.
        /// </summary>
        private async Task RemoveAll()
        {
            if (ListSaleReceiptDetails == null || ListSaleReceiptDetails.Count == 0)
                return;

            if (AppSettings.CheckIsOpened_DoubleClick())
                return;

            var confirm = await _dialogService.ShowConfirmAsync("Delete just added Items?", "Warning", "OK", "Cancel", eMessage.Information);
            if (!confirm)
                return;

            if (!ListSaleReceiptDetails.Any(o => o.IsExistsReceipt))
            {
                // clear all item tam thoi
                InitDataItems();

                ListSaleReceiptDetails = new ObservableCollection<ItemViewModel>();

                SaleReceiptVisible = false;
                // Re-selecting the current category refreshes the item grid from the freshly
                // loaded ListItemAll.
                OnClickCategory(CategorySelectedItem);
            }
            else
            {
                // conver to list to do not effect observable
                List<ItemViewModel> _listSearchItems = ListSaleReceiptDetails.Where(o => !o.IsExistsReceipt && o.IsItemGroup).ToList();

                // Deletes are made from a copied list, back to front, so removing lines from
                // ListSaleReceiptDetails does not disturb the loop.
                for (int i = _listSearchItems.Count() - 1; i >= 0; i--)
                {
                    DeleteSaleReceiptAsync(_listSearchItems[i]);
                }
            }

            UpdateTotaldetail();

            // After clearing, the screen counts as unchanged, so leaving does not ask for
            // confirmation.
            _IsListItemChange = false;
            SetVisibleButtonSend();
        }

        private void ExpandMenuAsync(object obj)
        {
            // Toggles the menu; the location and server labels are refreshed only when it opens.
            popupShowExpandMenuVisible = !popupShowExpandMenuVisible;
            if (popupShowExpandMenuVisible == true)
            {
                CurrentLocation = $"Location: {TicketName}";
                CurrentServerName = $"Server Name: {LoginName}";
            }
            return;
        }

        /// <summary>
        /// Seeds the service-charge popup from the committed fee, so editing starts from the
        /// current value. SaleOrderFee sums the service fee, area fee and party gratuity.
        /// </summary>
        private void ExpandMenu_ServiceCharge(object obj)
        {
            popupShowExpandMenuVisible = false;
            popupShowServiceChargeVisible = true;

            IsServiceChargePercent = IsServiceFeePercent;
            ServiceChargePercent = ServiceFeePercent;
            ServiceChargeMoney = ServiceFee;

            SaleOrderFee = ServiceFee + AreaFee + Party_Gratuity;

            CaculatorServiceCharge();
        }
        /// <summary>
        /// Selects the last line when none is selected; with an empty list ItemDiscountCurrent is
        /// set to null and no popup opens.
        /// </summary>
        private void ExpandMenu_Discount(object obj)
        {
            popupShowExpandMenuVisible = false;

            // choose item last
            if (!ListSaleReceiptDetails.Any(o => o.IsChoose) && ListSaleReceiptDetails.Count > 0)
            {
                SetColorIsChoose(ListSaleReceiptDetails[ListSaleReceiptDetails.Count - 1]);
            }

            var item = ListSaleReceiptDetails.Where(o => o.IsChoose).FirstOrDefault();
            if (item == null)
            {
                ItemDiscountCurrent = null;
                return;
            }
            else
            {
                popupShowDiscountVisible = true;
                DiscountSelectedItem = ListDiscount[0];
                DiscountPerItemPercent = item.ItemDiscountRate;
                DiscountPerItemMoney = item.ItemDiscountValue;
                DiscountEntirePercent = TotalSaleDiscountPercent;
                // The entire-sale amount applies the percent to the total before discounts. For
                // example, 90 after service charge plus 10 discount at 10% gives 10.
                DiscountEntireMoney = (TotalAmountForServiceCharge + TotalDiscount) * DiscountEntirePercent / 100;

                // The popup edits a shallow copy, so previewing a discount does not set the line's
                // own fields.
                ItemDiscountCurrent = item.ShallowCopy();

                CaculatorDiscount(ItemDiscountCurrent);
            }
        }

        private void NumberOfGuests(object obj)
        {
            popupShowExpandMenuVisible = false;
            popupShowNumberOfGuestVisible = true;
            // The editable guest string starts from the committed guest count.
            NumberOfGuestsString = NumberOfGuestsValue;
        }

        /// <summary>
        /// This handler and CloseExpandMenu toggle the menu rather than forcing it closed.
        /// </summary>
        private void ExpandMenu_Close(object obj)
        {
            popupShowExpandMenuVisible = !popupShowExpandMenuVisible;
            return;
        }
        private void CloseExpandMenu(object obj)
        {
            popupShowExpandMenuVisible = !popupShowExpandMenuVisible;
        }
        /// <summary>
        /// Reads keypad digits as cents typed from the right. For example, "$1.23" plus "4" strips
        /// to "123", becomes "1234", and splits into 12 and 0.34, giving 12.34. Input is ignored
        /// once the string is longer than 12 characters. "clear" zeroes both percent and money.
        /// </summary>
        private void InputServiceCharge(object obj)
        {
            string input = obj.ToString();
            string _numString = ServiceChargeString;
            if (input == "clear")
            {
                ServiceChargeString = IsServiceChargePercent ? "0.00%" : "$0.00";

                ServiceChargePercent = decimal.Zero;
                ServiceChargeMoney = decimal.Zero;

            }
            else
            {
                if (_numString.Length > 12)
                    return;

                _numString = _numString.Replace("%", "").Replace("$", "").Replace(".", "");
                _numString += input;

                var _integerNumber = decimal.Parse(_numString.Substring(0, _numString.Length - 2));
                var _decimalNumber = decimal.Parse(_numString.Substring(_numString.Length - 2, 2)) / 100;

                if (IsServiceChargePercent)
                {
                    // In percent mode the money follows from the net amount; for example, 12.34%
                    // of a net 100 gives 12.34.
                    ServiceChargePercent = _integerNumber + _decimalNumber;
                    ServiceChargeMoney = (TotalAmount - TotalDiscount) * ServiceChargePercent / 100;
                }
                else
                {
                    ServiceChargeMoney = _integerNumber + _decimalNumber;
                    // A fixed charge is turned back into a percent of the net amount; a zero net
                    // amount gives a zero percent.
                    ServiceChargePercent = (TotalAmount - TotalDiscount) == decimal.Zero ? decimal.Zero : ServiceChargeMoney / (TotalAmount - TotalDiscount) * 100;
                }
                // The fee shown in the popup is refreshed from the edited charge plus the area fee
                // and party gratuity.
                SaleOrderFee = ServiceChargeMoney + AreaFee + Party_Gratuity;
                CaculatorServiceCharge();

            }
        }

        /// <summary>
        /// Hides the popup without copying the edited values into the committed fee, so the edits
        /// are dropped.
        /// </summary>
        private void CancelServiceCharge(object obj)
        {
            popupShowServiceChargeVisible = false;
        }

        /// <summary>
        /// Commits the popup's mode, money and percent into the service fee, then recomputes
        /// totals.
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
        /// A percent shows as, for example, "12.34%". Money is rounded away from zero to two places
        /// and shown as currency in the current culture.
        /// </summary>
        private void CaculatorServiceCharge()
        {
            if (IsServiceChargePercent)
            {
                ServiceChargeString = ServiceChargePercent.ToString("#,##0.00") + "%";
            }
            else
            {
                ServiceChargeString = Math.Round(ServiceChargeMoney, 2, MidpointRounding.AwayFromZero).ToString("C", CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Forced modifiers and a null item add no fee. Type 1 is a fixed amount per unit, for
        /// example quantity 2 at 1.50 gives 3.00. Any other type is a percent of modified price
        /// times quantity, for example 10 x 2 at 5 gives 1.00.
        /// </summary>
        private decimal Calculate_ExtraFeeForItem(ItemViewModel itemViewModel)
        {
            if (itemViewModel == null)
                return decimal.Zero;

            if(itemViewModel.IsForceModifier)
                return decimal.Zero;

            if(itemViewModel.ServiceChargeTypeForItems == 1)
            {
                return itemViewModel.Quantity * itemViewModel.ServiceChargeValueForItems;
            }

            return itemViewModel.RegularPriceModify * itemViewModel.Quantity * ( itemViewModel.ServiceChargeValueForItems / 100 );
        }

        /// <summary>
        /// Switching between percent and money only reformats the display; the stored numbers stay
        /// as they are.
        /// </summary>
        private void ServiceChargeToggled(object obj)
        {
            CaculatorServiceCharge();
        }

        /// <summary>
        /// Looks up the matching instance in the list by item, group and modifier flag, so a copy
        /// passed in still selects the list's own line. All with a lambda that always returns true
        /// visits every line to clear its selection.
        /// </summary>
        public void SetColorIsChoose(ItemViewModel item)
        {
            if (item == null)
            {
                return;
            }

            item = ListSaleReceiptDetails.Where(o => o.ItemID == item.ItemID && o.GroupItemID == item.GroupItemID && o.IsForceModifier == item.IsForceModifier).FirstOrDefault();
            if (item != null)
            {
                ListSaleReceiptDetails.All(o => 
                { 
                    o.IsChoose = false; 
                    o.ColorIsChoose = Color.Transparent; 
                    return true; 
                });
                item.IsChoose = true; item.ColorIsChoose = Color.Blue;
            }
        }

        #region "Discount . method"
        /// <summary>
        /// Discount IDs 2 and 4 display as a percent and the others as money; IDs below 3 edit the
        /// per-item discount and the rest edit the entire-sale discount. Digits are appended as in
        /// the service-charge keypad, "clear" resets the fields of the current kind, and "." passes
        /// the stripped string on with the flag set.
        /// </summary>
        private void InputDiscount(object obj)
        {
            string input = obj.ToString();
            string _numString = DiscountString;
            if (input == ".")
            {
                if (_numString.Length > 12)
                    return;
            }
            else if (input == "clear")
            {
                DiscountString = (DiscountSelectedItem.ID == 2 ||
                                       DiscountSelectedItem.ID == 4)
                                      ? "0.00%" : "$0.00";

                if (DiscountSelectedItem.ID < 3)
                {
                    DiscountPerItemString = string.Empty;
                    DiscountPerItemPercent = decimal.Zero;
                    DiscountPerItemMoney = decimal.Zero;
                }
                else
                {
                    DiscountEntireString = string.Empty;
                    DiscountEntirePercent = decimal.Zero;
                    DiscountEntireMoney = decimal.Zero;
                }
                return;

            }
            else
            {
                if (_numString.Length > 12)
                    return;
            }

            _numString = _numString.Replace("%", "").Replace("$", "").Replace(".", "");

            if (input == ".")
            {
                CaculatorInputDiscount(_numString, true);

                CaculatorDiscount(ItemDiscountCurrent);
            }
            else
            {
                _numString += input;

                CaculatorInputDiscount(_numString, false);

                CaculatorDiscount(ItemDiscountCurrent);
            }
        }

        /// <summary>
        /// Switches the selection from ID 1 to the list entry at index 1, and from ID 3 to the
        /// entry at index 3, before applying the button value.
        /// </summary>
        private void InputButtonDiscount(object obj)
        {
            if (DiscountSelectedItem.ID == 1)
            {
                DiscountSelectedItem = ListDiscount[1];
            }
            else if (DiscountSelectedItem.ID == 3)
            {
                DiscountSelectedItem = ListDiscount[3];
            }

            string input = obj.ToString();

            CaculatorInputDiscount(input, true);

            CaculatorDiscount(ItemDiscountCurrent);
        }

        /// <summary>
        /// Only hides the popup; ItemDiscountCurrent is a copy, so the list line's own discount
        /// fields stay as they were.
        /// </summary>
        private void CancelDiscount(object obj)
        {
            popupShowDiscountVisible = false;
        }
        #endregion
        #endregion
    }
}
