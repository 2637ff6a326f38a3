/*
 * Keeps the sales receipt's line list and its money totals in step as items are added,
 * re-quantified, removed or renamed. Quantity edits go through ItemQuantityChange or
 * UpdateSaleReceiptDetails. These recompute a line's discount, amount and tax, push a parent's
 * quantity to the other lines in its group through UpdateAll_Quantity_Force_Modifier_FromItem, and
 * end in UpdateTotaldetail. UpdateTotaldetail rebuilds subtotal, fees, gratuities, taxes, card
 * surcharge and the balance text from the whole list, so it must run after any line change.
 * Per-line tax comes from Calculator_TotalTaxForItem, which takes tax codes chosen by order type
 * in GetTaxCodeBySaleType and rates from the static tax tables.
 */
using SolroNia.Model;
using SolroNia.Model.CustomObject;
using SolroNia.ObjectStatic;
using SolroNia.Utility;
using SolroNia.Utility.Const;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels.Base;
using SolroNia.Views;
using NLog;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.Buttons;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using SolroNia.Utility.Enum;

namespace SolroNia.ViewModels
{
    public partial class SalesViewModel : ViewModelBase
    {
        /// <summary>
        /// Adds, updates or removes the receipt line matching item. PlusQuantity true adds a new
        /// line or refreshes an existing one; false removes the line when item.Quantity is zero and
        /// otherwise refreshes it. Every path ends by re-syncing group quantities and rebuilding
        /// receipt totals. Any exception is logged and clears IsBusy instead of propagating.
        /// </summary>
        private void UpdateSaleReceiptDetails(ItemViewModel item, bool PlusQuantity)
        {
            try
            {
                // Creates the list on first use so the lookups below never run against null.
                if (ListSaleReceiptDetails == null)
                {
                    ListSaleReceiptDetails = new ObservableCollection<ItemViewModel>();
                }

                // A modifier line shares its item's GroupItemID, so the line is its group, item and level.
                ItemViewModel detail = ListSaleReceiptDetails.FirstOrDefault(p => p.GroupItemID == item.GroupItemID && p.ItemID == item.ItemID && p.LevelID == item.LevelID);
                // This is the first line sharing the item's MainItem value. Non-group lines take
                // its TaxCodeID, so they are taxed under the same code.
                var taxDetail = ListSaleReceiptDetails.FirstOrDefault(p => p.MainItem == item.MainItem);
                if (PlusQuantity)
                {
                    if (detail == null)
                    {
                        detail = new ItemViewModel();
                        // The incoming item object itself becomes the receipt line, so later edits
                        // to that object show on the receipt directly.
                        detail = item;
                        detail.GroupTitleHeader = constGroupHeaderSaleReceipt.Current_Orser;
                        detail.ExtraFeeAmountForItem = Calculate_ExtraFeeForItem(item);
                        if (taxDetail != null && !detail.IsItemGroup)
                        {
                            detail.TaxCodeID = taxDetail.TaxCodeID;
                        }
                        detail.TotalTax = Calculator_TotalTaxForItem(detail);
                        // For group lines, modifiers and forced modifiers are merged into one list
                        // stored in SubItemForcedModifierViewModels, with the forced ones first.
                        if (detail.IsItemGroup)
                        {
                            detail.SubItemModifierViewModels = new ObservableCollection<SubItemViewModel>(GetModifierForListSubItem(detail));
                            // Forced modifiers already on the item are kept; otherwise they are
                            // built from the JSON description.
                            if (!string.IsNullOrEmpty(detail.ForcedModifierTypeJson))
                            {
                                if (item.SubItemForcedModifierViewModels != null && item.SubItemForcedModifierViewModels.Count > 0)
                                {
                                    detail.SubItemForcedModifierViewModels = item.SubItemForcedModifierViewModels;
                                }
                                else
                                {
                                    detail.SubItemForcedModifierViewModels = new ObservableCollection<SubItemViewModel>(ConvertForcedModifierToListSubItem(detail.ForcedModifierTypeJson, detail));
                                }

                            }
                            if (detail.SubItemForcedModifierViewModels == null) detail.SubItemForcedModifierViewModels = new ObservableCollection<SubItemViewModel>();
                            List<SubItemViewModel> listSubItem = detail.SubItemForcedModifierViewModels.ToList();
                            if (detail.SubItemModifierViewModels != null && detail.SubItemModifierViewModels.Count > 0)
                                listSubItem.AddRange(detail.SubItemModifierViewModels);
                            // The predicate always returns true, so All visits every element and
                            // tags each one as a sub item.
                            listSubItem.All(o => { o.TypeItemNormal = TypeItemNormal.SubItem; return true; });

                            detail.SubItemForcedModifierViewModels = new ObservableCollection<SubItemViewModel>(listSubItem);
                        }
                        ListSaleReceiptDetails.Add(detail);
                        // Adding the first line assigns a fresh collection instance through the
                        // property; later additions reuse the same instance through Add.
                        if (ListSaleReceiptDetails.Count == 1)
                        {
                            ListSaleReceiptDetails = new ObservableCollection<ItemViewModel>(ListSaleReceiptDetails);
                        }
                    }
                    else
                    {
                        detail.Quantity = item.Quantity;
                        // Item discount is price times quantity times the rate percent, e.g. price
                        // 10, quantity 3 and rate 10 give 3.00.
                        detail.ItemDiscountValue = item.RegularPriceModify * item.Quantity * (item.ItemDiscountRate / 100);
                        detail.TotalSaleDiscountPercent = TotalSaleDiscountPercent;
                        // An item-level discount shuts out the whole-sale percentage on this line.
                        // Without one, e.g. price 10 and quantity 3 at a 5 percent sale discount
                        // give 1.50.
                        if (detail.ItemDiscountValue > 0)
                        {
                            detail.TotalSaleDiscountAmount = decimal.Zero;
                        }
                        else
                        {
                            detail.TotalSaleDiscountAmount = detail.RegularPriceModify * detail.Quantity * (detail.TotalSaleDiscountPercent / 100m);
                        }

                        // Line amount is gross price minus SumDiscountAmount, so the discounts set
                        // above must already be in place.
                        detail.TotalAmount = detail.RegularPriceModify * detail.Quantity - detail.SumDiscountAmount;
                        detail.ExtraFeeAmountForItem = Calculate_ExtraFeeForItem(item);
                        if (taxDetail != null && !detail.IsItemGroup)
                        {
                            detail.TaxCodeID = taxDetail.TaxCodeID;
                        }
                        detail.TotalTax = Calculator_TotalTaxForItem(detail);
                        UpdateItem(detail);
                    }
                }
                else
                {
                    if (detail != null)
                    {
                        // Zero quantity removes the line and every line whose MainItem equals its
                        // GroupItemID, then highlights the last remaining line.
                        if (item.Quantity == decimal.Zero)
                        {
                            SaleReceiptDetailVisible = false;
                            ListSaleReceiptDetails.Remove(detail);
                            // ToList takes a snapshot, so removing from the collection does not
                            // break the enumeration.
                            foreach (var itemChild in ListSaleReceiptDetails.Where(o => o.MainItem == detail.GroupItemID).ToList())
                            {
                                ListSaleReceiptDetails.Remove(itemChild);
                            }
                            if (ListSaleReceiptDetails != null && ListSaleReceiptDetails.Count > 0)
                            {
                                SetColorIsChoose(ListSaleReceiptDetails[ListSaleReceiptDetails.Count - 1]);
                            }
                        }
                        else
                        {
                            detail.Quantity = item.Quantity;
                            CaculatorDiscountForItemModel(item);

                            detail.TotalAmount = detail.RegularPriceModify * detail.Quantity - detail.SumDiscountAmount;
                            detail.ExtraFeeAmountForItem = Calculate_ExtraFeeForItem(item);
                            if (taxDetail != null && !detail.IsItemGroup)
                            {
                                detail.TaxCodeID = taxDetail.TaxCodeID;
                            }
                            detail.TotalTax = Calculator_TotalTaxForItem(detail);
                            UpdateItem(detail);
                        }

                    }
                }
                // Group lines push their quantity to the lines sharing their GroupItemID before
                // totals are rebuilt.
                if (detail != null && detail.IsItemGroup) UpdateAll_Quantity_Force_Modifier_FromItem(detail);
                UpdateTotaldetail();
            }
            catch (Exception ex)
            {
                IsBusy = false;
                MireTraOderLogger.Error("UpdateSaleReceiptDetails on SalesViewModel", ex);
            }
        }

        /// <summary>
        /// Sets every other line in the item's group to the parent quantity, scaled by
        /// QuantityForceModifier when that is 1 or more. For example, parent 2 with factor 3 gives
        /// 6, and factor 0 gives 2. Each such line gets its discount, amount and tax recomputed,
        /// and the matching entry in the parent's sub-item list mirrors the new quantity.
        /// IsItemGroup is tested inside the filter, so a non-group item matches nothing.
        /// </summary>
        private void UpdateAll_Quantity_Force_Modifier_FromItem(ItemViewModel item)
        {
            foreach (ItemViewModel ob in ListSaleReceiptDetails.Where(o => o.GroupItemID == item.GroupItemID && o.ItemID != item.ItemID && item.IsItemGroup).ToList())
            {
                ob.Quantity = ob.QuantityForceModifier < 1 ? item.Quantity : item.Quantity * ob.QuantityForceModifier;
                CaculatorDiscountForItemModel(ob);
                ob.TotalAmount = ob.RegularPriceModify * ob.Quantity - ob.SumDiscountAmount;
                ob.TotalTax = Calculator_TotalTaxForItem(ob);
                UpdateItem(ob);
                // Matching uses both the sub-item ID and the forced flag, so a forced and a plain
                // modifier with the same ID stay apart.
                SubItemViewModel subItemViewModel = item.SubItemForcedModifierViewModels.Where(o => o.SubItemID == ob.ItemID && o.IsForceModifier == ob.IsForceModifier).FirstOrDefault();
                if (subItemViewModel != null)
                {
                    subItemViewModel.Quantity = ob.Quantity;
                }
            }
        }

        /// <summary>
        /// Recomputes every receipt-level amount and visibility flag from ListSaleReceiptDetails; a
        /// null or empty list resets them to zero or hidden. Both branches end by refreshing
        /// category totals and the send button and by setting the change flag.
        /// </summary>
        private void UpdateTotaldetail()
        {
            if (ListSaleReceiptDetails == null || ListSaleReceiptDetails.Count == 0)
            {
                ConfirmTheDishesVisible = false;
                TotalQuantityVisible = false;
                SaleReceiptVisible = false;
                SaleReceiptDetailVisible = false;
                TotalMoney = string.Empty;
                SubTotal = decimal.Zero;
                TotalAmount = decimal.Zero;
                Total = decimal.Zero;
                TotalTax = decimal.Zero;
                TotalServiceCharge = decimal.Zero;
                TotalDiscount = decimal.Zero;
                TotalAmountForServiceCharge = decimal.Zero;
                AutoGratuityAmount = decimal.Zero;
                TotalSVCFee = decimal.Zero;
                TotalPAID = decimal.Zero;
                TotalBalanceDue = decimal.Zero;
                ServiceCharge_Total = decimal.Zero;
                TotalTaxServiceCharges = decimal.Zero;
            }
            else
            {
                decimal value = 0;
                ConfirmTheDishesVisible = true;
                TotalQuantityVisible = true;
                // Subtotal sums non-comp lines, each rounded to cents. The service-charge base
                // below also drops lines whose amount is zero or negative.
                var totalPrice = ListSaleReceiptDetails.Where(o => !o.IsCompItem).Sum(o => Math.Round(o.TotalAmount, 2, MidpointRounding.AwayFromZero));
                TotalAmountForServiceCharge = ListSaleReceiptDetails.Where(o => !o.IsCompItem && o.TotalAmount > 0).Sum(o => Math.Round(o.TotalAmount, 2, MidpointRounding.AwayFromZero));
                // A fixed ServiceFee with no percentage becomes a percentage of the base, e.g. fee
                // 5 on base 50 gives 10 percent. From then on the fee is recomputed from that
                // percentage as the base changes.
                if (ServiceFeePercent == decimal.Zero && ServiceFee > decimal.Zero && TotalAmountForServiceCharge > decimal.Zero)
                {
                    ServiceFeePercent = ServiceFee / TotalAmountForServiceCharge * 100;
                }

                // With CalculateExtraFeeBeforeDiscount set, fees are charged on the base plus
                // TotalDiscount.
                var totalSC = AppSettings.CalculateExtraFeeBeforeDiscount ? TotalAmountForServiceCharge + TotalDiscount : TotalAmountForServiceCharge;
                // Each fee is rounded to cents before its own tax is taken at
                // ServiceChargeTaxRate, and that tax is rounded again.
                value = totalSC * AreaFeePercent / 100;
                AreaFee = Math.Round(value, 2, MidpointRounding.AwayFromZero);
                value = AreaFee * ServiceChargeTaxRate / 100;
                AreaFeeTax = Math.Round(value, 2, MidpointRounding.AwayFromZero);

                value = totalSC * ServiceFeePercent / 100;
                ServiceFee = Math.Round(value, 2, MidpointRounding.AwayFromZero);
                value = ServiceFee * ServiceChargeTaxRate / 100;
                ServiceFeeTax = Math.Round(value, 2, MidpointRounding.AwayFromZero);

                // ExtraFeeAmount sums the per-line extra fees of non-comp lines rather than taking
                // a percentage of the base.
                value = Math.Round(ListSaleReceiptDetails.Where(o => !o.IsCompItem).Sum(o => o.ExtraFeeAmountForItem), 2, MidpointRounding.AwayFromZero);
                ExtraFeeAmount = value;
                value = ExtraFeeAmount * ServiceChargeTaxRate / 100;
                ExtraFeeTaxAmount = Math.Round(value, 2, MidpointRounding.AwayFromZero);

                // ServiceCharge_Total covers only the service and extra fees; TotalServiceCharge
                // below also adds area fee, party gratuity and auto gratuity.
                ServiceCharge_Total = Math.Round(ServiceFee + ExtraFeeAmount, 2, MidpointRounding.AwayFromZero);

                // Party gratuity applies only when the guest count reaches
                // AppSettings.MinimumPartySize; otherwise it and its tax are zero.
                if (NumberOfGuestsValue >= AppSettings.MinimumPartySize)
                {
                    value = totalSC * Party_GratuityPercent / 100;
                }
                else
                {
                    value = 0;
                }
                Party_Gratuity = Math.Round(value, 2, MidpointRounding.AwayFromZero);
                value = Party_Gratuity * ServiceChargeTaxRate / 100;
                Party_GratuityTax = Math.Round(value, 2, MidpointRounding.AwayFromZero);

                TotalServiceCharge = ServiceFee + ExtraFeeAmount + AreaFee + Party_Gratuity;
                // Auto gratuity is taken on the base plus the other charges, e.g. base 100 with 10
                // in charges at 18 percent gives 19.80.
                value = totalSC + TotalServiceCharge;
                AutoGratuityAmount = Math.Round(value * AppSettings.AutoGratuityPercent / 100, 2, MidpointRounding.AwayFromZero);
                AutoGratuityTax = Math.Round(AutoGratuityAmount * ServiceChargeTaxRate / 100, 2, MidpointRounding.AwayFromZero);
                TotalServiceCharge = TotalServiceCharge + AutoGratuityAmount;

                // Tax on the combined charges can differ by rounding from the sum of the
                // separately rounded component taxes. The difference goes into the first nonzero
                // component, in the order party gratuity, area fee, service fee, extra fee, auto
                // gratuity, so the parts add up to TotalTaxServiceCharges. For example, at 5
                // percent a 2.50 service fee and a 2.50 area fee each round to 0.13 tax, a sum of
                // 0.26, but 5.00 gives 0.25, so AreaFeeTax becomes 0.12.
                TotalTaxServiceCharges = Math.Round(TotalServiceCharge * ServiceChargeTaxRate / 100, 2, MidpointRounding.AwayFromZero);
                decimal TotalCal = Math.Round(AreaFeeTax + ServiceFeeTax + ExtraFeeTaxAmount + Party_GratuityTax + AutoGratuityTax, 2, MidpointRounding.AwayFromZero);
                if (Party_Gratuity > decimal.Zero)
                {
                    Party_GratuityTax = TotalTaxServiceCharges - (TotalCal - Party_GratuityTax);
                }
                else if (AreaFeeTax > decimal.Zero)
                {
                    AreaFeeTax = TotalTaxServiceCharges - (TotalCal - AreaFeeTax);
                }
                else if (ServiceFeeTax > decimal.Zero)
                {
                    ServiceFeeTax = TotalTaxServiceCharges - (TotalCal - ServiceFeeTax);
                }
                else if (ExtraFeeTaxAmount > decimal.Zero)
                {
                    ExtraFeeTaxAmount = TotalTaxServiceCharges - (TotalCal - ExtraFeeTaxAmount);
                }
                else if (AutoGratuityTax > decimal.Zero)
                {
                    AutoGratuityTax = TotalTaxServiceCharges - (TotalCal - AutoGratuityTax);
                }

                // Receipt tax is the rounded sum of non-comp line taxes plus the combined
                // service-charge tax.
                value = Math.Round(ListSaleReceiptDetails.Where(o => !o.IsCompItem).Sum(o => o.TotalTaxDetail), 2, MidpointRounding.AwayFromZero);
                value += TotalTaxServiceCharges;
                TotalTax = Math.Round(value, 2, MidpointRounding.AwayFromZero);

                SubTotal = totalPrice;
                // Total and TotalAmount both get subtotal minus the receipt discount plus all
                // charges and tax.
                var toTalCal = SubTotal - TotalDiscount + TotalServiceCharge + TotalTax;
                Total = toTalCal;
                TotalAmount = toTalCal;

                // The card surcharge applies only when terminal info exists and the workstation
                // uses the virtual card option, at TerminalInfo.SVCFee percent. A zero or negative
                // total gives no surcharge. WorkStation is read only when TerminalInfo is
                // non-null.
                value = toTalCal <= decimal.Zero ? decimal.Zero : Math.Round(toTalCal * ((AppSettings.TerminalInfo != null && AppSettings.WorkStation.IsUseCreditCardVitural) ? AppSettings.TerminalInfo.SVCFee : 0) / 100, 2, MidpointRounding.AwayFromZero);
                TotalSVCFee = Math.Round(value, 2, MidpointRounding.AwayFromZero);
                // This is the balance remaining after TotalPAID, and the next value is the
                // surcharge on that balance alone.
                var TotalCalculcate = Math.Round(TotalAmount - TotalPAID, 2, MidpointRounding.AwayFromZero);
                var TotalSVCFeeCalculcate = TotalCalculcate <= decimal.Zero ? decimal.Zero : Math.Round(TotalCalculcate * ((AppSettings.TerminalInfo != null && AppSettings.WorkStation.IsUseCreditCardVitural) ? AppSettings.TerminalInfo.SVCFee : 0) / 100, 2, MidpointRounding.AwayFromZero);

                // Once PAID is positive, the surcharge is PAID minus TotalPAID plus the surcharge
                // on what remains. For example, PAID 41.20 and TotalPAID 40 with 60 remaining at 3
                // percent give 1.20 + 1.80 = 3.00.
                if (PAID > 0)
                {
                    TotalSVCFee = PAID - TotalPAID + TotalSVCFeeCalculcate;
                }
                TotalFinal = TotalAmount + TotalSVCFee;
                // The displayed amount is the remaining balance plus its surcharge, formatted as
                // currency in the current culture.
                TotalMoney = (TotalCalculcate + TotalSVCFeeCalculcate).ToString("C", CultureInfo.CurrentCulture);
                // Lines that are not item groups are left out of the quantity count.
                TotalQuantity = ListSaleReceiptDetails.Where(o => o.IsItemGroup).Sum(o => o.Quantity);
                // Hides payment navigation after any payment or when there is no terminal info;
                // this method never sets it back to visible.
                if (TotalPAID > 0 || AppSettings.TerminalInfo == null)
                {
                    NavigateToPaymentSaleVisible = false;
                }
            }
            UpdateTotalCategory();
            SetVisibleButtonSend();
            _IsListItemChange = true;
        }

        /// <summary>
        /// Picks the item's tax code for the current AppSettings.OrderType, writes it into
        /// item.TaxCodeID and returns it. An order type with no case returns an empty string and
        /// leaves TaxCodeID unchanged. An exception is logged and also yields an empty string.
        /// </summary>
        public string GetTaxCodeBySaleType(ItemViewModel item)
        {
            try
            {
                if (AppSettings.OrderType == eOrderType.GoTo)
                {
                    return item.TaxCodeID = item.TaxCodeIDGoTo;
                }
                else if (AppSettings.OrderType == eOrderType.FullService)
                {
                    return item.TaxCodeID = item.TaxCodeIDFullService;
                }
                else if (AppSettings.OrderType == eOrderType.DoorDash)
                {
                    return item.TaxCodeID = item.TaxCodeIDDoorDash;
                }
                else if (AppSettings.OrderType == eOrderType.GrubHub)
                {
                    return item.TaxCodeID = item.TaxCodeIDGrubHub;
                }
                else if (AppSettings.OrderType == eOrderType.UberEats)
                {
                    return item.TaxCodeID = item.TaxCodeIDUberEat;
                }
                else if (AppSettings.OrderType == eOrderType.Delivery)
                {
                    return item.TaxCodeID = item.TaxCodeIDDelivery;
                }
                else if (AppSettings.OrderType == eOrderType.Postmates)
                {
                    return item.TaxCodeID = item.TaxCodeIDPostmates;
                }
                else if (AppSettings.OrderType == eOrderType.Bento)
                {
                    return item.TaxCodeID = item.TaxCodeIDBento;
                }
                else if (AppSettings.OrderType == eOrderType.Bentocart)
                {
                    return item.TaxCodeID = item.TaxCodeIDBentocart;
                }
                else if (AppSettings.OrderType == eOrderType.FuanTuan)
                {
                    return item.TaxCodeID = item.TaxCodeIDFuantuan;
                }
                else if (AppSettings.OrderType == eOrderType.Tock)
                {
                    return item.TaxCodeID = item.TaxCodeIDTock;
                }
                else if (AppSettings.OrderType == eOrderType.Tuango)
                {
                    return item.TaxCodeID = item.TaxCodeIDTuango;
                }
                else if (AppSettings.OrderType == eOrderType.Walkin)
                {
                    return item.TaxCodeID = item.TaxCodeIDWalkin;
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetTaxCodeBySaleType on SalesViewModel", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the line tax as TotalAmount times the authority's single rate, rounded to cents,
        /// e.g. 12.50 at 8.875 percent gives 1.11, and stores that rate in item.TaxRate. The code
        /// used is the item's own TaxCodeID when IsChangeLocation is set or the item is not a
        /// group. Group items take the order-type code through GetTaxCodeBySaleType, which
        /// overwrites TaxCodeID. TotalAmount must already be current.
        /// </summary>
        private decimal Calculator_TotalTaxForItem(ItemViewModel item, bool IsChangeLocation = false)
        {
            string strTaxCodeID = string.Empty;
            if (IsChangeLocation)
            {
                strTaxCodeID = item.TaxCodeID;
            }
            else if (item.IsItemGroup)
            {

                strTaxCodeID = GetTaxCodeBySaleType(item);
            }
            else
            {
                strTaxCodeID = item.TaxCodeID;
            }

            decimal totalTax = decimal.Zero;
            // Only the first detail row for the code and its authority are used, so one rate
            // applies per line.
            TaxCodeDetail taxCodeDetail = QOrderDBStatic.ListAllTaxCodeDetail.FirstOrDefault(o => o.TaxCodeID == strTaxCodeID);
            if (taxCodeDetail != null)
            {
                TaxAuthority taxAuthority = QOrderDBStatic.ListAllTaxAuthority.FirstOrDefault(o => o.TaxAuthorityID == taxCodeDetail.TaxAuthorityID);
                if (taxAuthority != null)
                {
                    decimal total = item.TotalAmount * (taxAuthority.SingleTaxRatePercentage / 100);
                    totalTax = totalTax + Math.Round(total, 2, MidpointRounding.AwayFromZero);
                    item.TaxRate = taxAuthority.SingleTaxRatePercentage;
                }
            }
            else
            {
                // With no matching code detail, a positive TaxRate is reset to zero and the tax is
                // zero. If the detail exists but its authority does not, TaxRate keeps its old
                // value.
                item.TaxRate = item.TaxRate > decimal.Zero ? decimal.Zero : item.TaxRate;
            }
            return totalTax;
        }

        /// <summary>
        /// Hides the line detail panel and clears the selected line.
        /// </summary>
        private void OnCloseViewSaleReceiptDetail(object obj)
        {
            SaleReceiptDetailVisible = false;
            SaleReceiptSelectedItem = null;
        }

        /// <summary>
        /// Reacts to an edited line name and does nothing when the name equals NameItemBefore.
        /// Without ALLOW_TO_EDIT_ITEM_NAME, the user is asked to confirm, and then either an
        /// override login decides or the name reverts. A permitted edit is kept and written back so
        /// the list refreshes.
        /// </summary>
        private async Task ItemNameModifyChange(object obj)
        {
            try
            {
                ItemViewModel item = obj as ItemViewModel;
                if (item == null)
                {
                    return;
                }
                if (!item.ItemNameModify.Equals(NameItemBefore))
                {
                    // A missing employee converts to ID 0 for the permission check.
                    bool checkIsAllowEdit = Utils.CheckPermission(Convert.ToInt32(AppSettings.Employee?.EmployeeID), Utility.Enum.ePermission.ALLOW_TO_EDIT_ITEM_NAME, false);
                    if (!checkIsAllowEdit)
                    {
                        if (await _dialogService.ShowConfirmAsync(constMessage.Show_Permission_Message_Confirm, "Warning", "Overwrite", "OK", eMessage.Warning))
                        {
                            await PopupNavigation.PushAsync(new EmployeeLoginView(eOverridePermission.PermissionLogin, ePermission.ALLOW_TO_EDIT_ITEM_NAME), true);
                            // The handler unsubscribes itself after the first message, so one
                            // login result is handled per prompt. A positive result keeps the name
                            // only when an override token and an override employee are both set;
                            // otherwise nothing is done. A false or null result restores
                            // NameItemBefore.
                            MessagingCenter.Subscribe<object>(this, "OverridePermission", async (value1) =>
                            {
                                if (value1 != null && Convert.ToBoolean(value1))
                                {
                                    if (!string.IsNullOrEmpty(AppSettings.OAuth_TokenOverride) && AppSettings.EmployeeOverride != null)
                                    {
                                        ItemNameModifyChangeWithPermission(item);
                                    }
                                }
                                else
                                {
                                    item.ItemNameModify = NameItemBefore;
                                    ItemNameModifyChangeWithPermission(item);
                                }
                                MessagingCenter.Unsubscribe<object>(this, "OverridePermission");
                            });
                        }
                        else
                        {
                            item.ItemNameModify = NameItemBefore;
                            ItemNameModifyChangeWithPermission(item);
                        }
                    }
                    else
                    {
                        ItemNameModifyChangeWithPermission(item);
                    }
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                MireTraOderLogger.Error("ItemNameModifyChange(object obj) on SalesViewModel", ex);
            }
        }

        /// <summary>
        /// Writes the item back into its own slot, which makes the ObservableCollection raise a
        /// Replace change so bound views redraw the row. Does nothing when the item is not in the
        /// list.
        /// </summary>
        private void ItemNameModifyChangeWithPermission(ItemViewModel item)
        {
            int currentIndex = ListSaleReceiptDetails.IndexOf(item);
            if (currentIndex != -1)
            {
                ListSaleReceiptDetails[currentIndex] = item;
            }
        }

        /// <summary>
        /// Handles a quantity edit on a line. Lines already on a saved receipt change only when
        /// CheckItemOrderedBeforeChangeQty allows it, and never below QuantityExistsReceipt; a
        /// rejected edit restores that quantity. Then discount, amount and tax are recomputed,
        /// group lines re-synced and totals rebuilt.
        /// </summary>
        private void ItemQuantityChange(object obj)
        {
            try
            {
                ItemViewModel item = obj as ItemViewModel;
                if (item == null)
                {
                    return;
                }
                if (item.IsExistsReceipt)
                {
                    if (!CheckItemOrderedBeforeChangeQty(item))
                    {
                        IsBusy = false;
                        item.Quantity = item.QuantityExistsReceipt;
                        return;
                    }
                    else
                    {
                        if (item.Quantity < item.QuantityExistsReceipt)
                        {
                            IsBusy = false;
                            _dialogService.ShowDialog("Please decrease quantity of item on POS", "Information", "OK", eMessage.Information);
                            item.Quantity = item.QuantityExistsReceipt;
                            return;
                        }
                    }
                }
                CaculatorDiscountForItemModel(item);
                item.TotalAmount = item.RegularPriceModify * item.Quantity - item.SumDiscountAmount;
                item.TotalTax = Calculator_TotalTaxForItem(item);

                // A zero or negative quantity is clamped to zero and the line removed through
                // UpdateSaleReceiptDetails. The shallow copy carries the same group, item and
                // level keys with quantity zero, so the lookup there finds the line and takes the
                // removal path. That path also drops the lines whose MainItem equals its
                // GroupItemID.
                if (item.Quantity <= decimal.Zero)
                {
                    SaleReceiptDetailVisible = false;
                    item.VisibleImageMinus = false;
                    item.VisibleQuantity = false;
                    item.Quantity = decimal.Zero;
                    ItemViewModel itemCopy = item.ShallowCopy();
                    UpdateSaleReceiptDetails(itemCopy, false);
                    UpdateListItemAll(item);
                }
                else
                {
                    UpdateItem(item);
                    UpdateListItemAll(item);
                }
                // This runs after a removal too, and UpdateTotaldetail then runs again after the
                // call made inside UpdateSaleReceiptDetails.
                UpdateAll_Quantity_Force_Modifier_FromItem(item);
                UpdateTotaldetail();
            }
            catch (Exception ex)
            {
                IsBusy = false;
                MireTraOderLogger.Error("ItemQuantityChange(object obj) on SalesViewModel", ex);
            }
        }
    }
}
