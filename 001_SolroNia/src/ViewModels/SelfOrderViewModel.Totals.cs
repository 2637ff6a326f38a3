/*
 * Keeps the self-order cart's totals in step with the rows of ListSaleReceiptDetails, and handles
 * the commands that change those rows. Edits to an item's quantity or price, or to a
 * forced-modifier row, recompute that row's discount and TotalAmount and push the row back to the
 * list. They then call UpdateTotaldetail, which rebuilds subtotal, fees, gratuities, taxes and the
 * card surcharge from the whole list, leaving comp items out of every money sum. Adding an item
 * opens the forced-modifier page and handles its reply through a MessagingCenter subscription,
 * which is removed once the reply is cancelled or processed.
 */
using SolroNia.Model;
using SolroNia.Model.CustomObject;
using SolroNia.ObjectStatic;
using SolroNia.Utility;
using SolroNia.Utility.Const;
using SolroNia.Utility.Enum;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels.Base;
using Plugin.Settings;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Task = System.Threading.Tasks.Task;

namespace SolroNia.ViewModels
{
    public partial class SelfOrderViewModel : ViewModelBase
    {
        #region  Sale Receipt Detail
        /// <summary>
        /// Rebuilds every cart total from ListSaleReceiptDetails and is called at the end of each
        /// row edit below. Fees are worked out first, then their tax is balanced to one rounded
        /// total, then the grand total, the card surcharge and the remaining balance follow.
        /// </summary>
        private void UpdateTotaldetail()
        {
            // An empty or null cart hides the cart panels and zeroes every total, TotalPAID
            // included, and TotalMoney shows a prompt instead of a currency amount.
            if (ListSaleReceiptDetails == null || ListSaleReceiptDetails.Count == 0)
            {
                ConfirmTheDishesVisible = false;
                TotalQuantityVisible = false;
                SaleReceiptVisible = false;
                SaleReceiptDetailVisible = false;


                TotalMoney = "Please select dishes";
                SubTotal = decimal.Zero;
                TotalAmount = decimal.Zero;
                Total = decimal.Zero;

                TotalTax = decimal.Zero;
                TotalServiceCharge = decimal.Zero;
                TotalDiscount = decimal.Zero;
                TotalAmountForServiceCharge = decimal.Zero;
                AutoGratuityAmount = decimal.Zero;
                TotalSVCFee = decimal.Zero;
                StartOrverVisible = false;
                TotalPAID = decimal.Zero;

                ServiceCharge_Total = decimal.Zero;
                TotalTaxServiceCharges = decimal.Zero;
            }
            else
            {
                decimal money;
                ConfirmTheDishesVisible = true;
                TotalQuantityVisible = true;


                
                // Each row is rounded to cents before summing. The fee base on the next line sums
                // unrounded, positive rows only, so a negative row lowers SubTotal but not the fee
                // base. With rows of 10.005 and -2, SubTotal is 8.01 and the base is 10.005.
                decimal total_Amount = ListSaleReceiptDetails.Where(o=>o.IsCompItem == false).Sum(o => Math.Round(o.TotalAmount, 2, MidpointRounding.AwayFromZero));
                TotalAmountForServiceCharge = ListSaleReceiptDetails.Where(o => o.IsCompItem == false && o.TotalAmount > decimal.Zero).Sum(o => o.TotalAmount);
                if (ServiceFeePercent == decimal.Zero && ServiceFee > decimal.Zero && TotalAmountForServiceCharge > decimal.Zero)
                {
                    // Turns a fixed ServiceFee into a percent once, only while the percent is
                    // still zero. After that, ServiceFee is worked from the percent on each run,
                    // so it scales with the cart. If every item is comp or nonpositive there is no
                    // base, so no percent is worked out.
                    ServiceFeePercent = (ServiceFee / TotalAmountForServiceCharge) * 100;
                }

                // When CalculateExtraFeeBeforeDiscount is set, fees apply to the pre-discount
                // amount: a base of 50 with TotalDiscount 5 gives 55. TotalDiscount is read as it
                // stands; this method never computes it.
                decimal localTotalAmount = AppSettings.CalculateExtraFeeBeforeDiscount
                ? TotalAmountForServiceCharge + TotalDiscount
                : TotalAmountForServiceCharge;

                // Each fee is rounded to cents first, and its tax is worked from the rounded fee
                // and rounded again. For example, a base of 55, an AreaFeePercent of 10 and a tax
                // rate of 8 give AreaFee 5.50 and AreaFeeTax 0.44.
                money = localTotalAmount * AreaFeePercent / 100;
                AreaFee = Math.Round(money, 2, MidpointRounding.AwayFromZero);
                money = AreaFee * ServiceChargeTaxRate / 100;
                AreaFeeTax = Math.Round(money, 2, MidpointRounding.AwayFromZero);

                // ServiceFee is overwritten on every call from ServiceFeePercent and the current
                // base.
                money = localTotalAmount * ServiceFeePercent / 100;
                ServiceFee = Math.Round(money, 2, MidpointRounding.AwayFromZero);
                money = ServiceFee * ServiceChargeTaxRate / 100;
                ServiceFeeTax = Math.Round(money, 2, MidpointRounding.AwayFromZero);

                // Extra fees are per-item amounts taken from non-comp rows, so they do not depend
                // on localTotalAmount.
                decimal extraAmountFee = Math.Round(ListSaleReceiptDetails.Where(o => o.IsCompItem == false).Sum(o => o.ExtraFeeAmountForItem), 2, MidpointRounding.AwayFromZero);
                ExtraFeeAmount = extraAmountFee;
                money = ExtraFeeAmount * ServiceChargeTaxRate / 100;
                ExtraFeeTaxAmount = Math.Round(money, 2, MidpointRounding.AwayFromZero);

                // ServiceCharge_Total covers only the service fee and extra fees; area fee and
                // gratuities are left out of it.
                ServiceCharge_Total = Math.Round(ServiceFee + ExtraFeeAmount, 2, MidpointRounding.AwayFromZero);

                // Party gratuity applies only once the guest count reaches MinimumPartySize; below
                // that, both it and its tax are zero.
                if (NumberOfGuestsValue >= AppSettings.MinimumPartySize)
                {
                    money = localTotalAmount * Party_GratuityPercent / 100;
                }
                else
                {
                    money = decimal.Zero;
                }
                Party_Gratuity = Math.Round(money, 2, MidpointRounding.AwayFromZero);
                money = Party_Gratuity * ServiceChargeTaxRate / 100;
                Party_GratuityTax = Math.Round(money, 2, MidpointRounding.AwayFromZero);

                TotalServiceCharge = ServiceFee + ExtraFeeAmount + AreaFee + Party_Gratuity;

                // Auto gratuity is worked on the base plus all the charges above, so the fees
                // carry gratuity too. A base of 100 with 10 in charges at 18 percent gives 19.80.
                money = localTotalAmount + TotalServiceCharge;


                AutoGratuityAmount = Math.Round(money * AppSettings.AutoGratuityPercent / 100, 2, MidpointRounding.AwayFromZero);
                AutoGratuityTax = Math.Round(AutoGratuityAmount * ServiceChargeTaxRate / 100, 2, MidpointRounding.AwayFromZero);

                // Added only after it is computed, so the auto gratuity is never part of its own
                // base.
                TotalServiceCharge += AutoGratuityAmount;

                // Tax on the charges is computed once from their summed amount. The per-charge
                // taxes, each rounded on its own, can differ from it by a cent or so.
                TotalTaxServiceCharges = Math.Round(
                       TotalServiceCharge * ServiceChargeTaxRate / 100,
                       2,
                       MidpointRounding.AwayFromZero);


                // The rounding gap is pushed onto a single charge tax, so the parts add up exactly
                // to TotalTaxServiceCharges.
                decimal totalTaxChange = Math.Round(
                        AreaFeeTax +
                        ServiceFeeTax +
                        ExtraFeeTaxAmount +
                        Party_GratuityTax
                        + AutoGratuityTax,
                        2,
                        MidpointRounding.AwayFromZero);
                // The first match in the order party gratuity, area fee tax, service fee tax,
                // extra fee tax, auto gratuity tax absorbs the gap. The first branch tests
                // Party_Gratuity itself, not its tax. For example, with ServiceFee 1.05 and
                // ExtraFee 1.05 at 10 percent, each tax is 0.11 and they sum to 0.22, while the
                // tax on 2.10 is 0.21, so ServiceFeeTax becomes 0.21 - (0.22 - 0.11) = 0.10.
                if (Party_Gratuity > decimal.Zero)
                {
                    Party_GratuityTax = TotalTaxServiceCharges - (totalTaxChange - Party_GratuityTax);
                }
                else if (AreaFeeTax > decimal.Zero)
                {
                    AreaFeeTax = TotalTaxServiceCharges - (totalTaxChange - AreaFeeTax);
                }
                else if (ServiceFeeTax > decimal.Zero)
                {
                    ServiceFeeTax = TotalTaxServiceCharges - (totalTaxChange - ServiceFeeTax);
                }
                else if (ExtraFeeTaxAmount > decimal.Zero)
                {
                    ExtraFeeTaxAmount = TotalTaxServiceCharges - (totalTaxChange - ExtraFeeTaxAmount);
                }
                else if (AutoGratuityTax > decimal.Zero)
                {
                    AutoGratuityTax = TotalTaxServiceCharges - (totalTaxChange - AutoGratuityTax);
                }

                // Item tax comes from each non-comp row's TotalTaxDetail, rounded once as a sum,
                // and then the balanced service-charge tax is added.
                money = Math.Round(ListSaleReceiptDetails.Where(o => o.IsCompItem == false).Sum(o => o.TotalTaxDetail), 2, MidpointRounding.AwayFromZero);
                money += TotalTaxServiceCharges;
                TotalTax = Math.Round(money, 2, MidpointRounding.AwayFromZero);

                SubTotal = total_Amount;

                // Total and TotalAmount hold the same value: the subtotal less the discount, plus
                // all charges, plus all tax.
                decimal totalAmountFinal = SubTotal - TotalDiscount + TotalServiceCharge + TotalTax;
                Total = totalAmountFinal;
                TotalAmount = totalAmountFinal;
                // The card surcharge uses the terminal's SVCFee percent, but only when
                // TerminalInfo exists and the workstation uses the virtual credit card; otherwise
                // the rate is zero. A total of zero or less gives no surcharge, and a total of 50
                // at 3 percent gives 1.50.
                money = (totalAmountFinal <= decimal.Zero) ? decimal.Zero
                       : Math.Round(totalAmountFinal * ((AppSettings.TerminalInfo == null || !AppSettings.WorkStation.IsUseCreditCardVitural) ? decimal.Zero : AppSettings.TerminalInfo.SVCFee) / 100, 2, MidpointRounding.AwayFromZero);
                TotalSVCFee = Math.Round(money, 2, MidpointRounding.AwayFromZero);

                // The remaining balance is the total less what has been paid so far (TotalPAID),
                // and its surcharge is worked the same way as above.
                var localTotalMoney = Math.Round(TotalAmount - TotalPAID, 2, MidpointRounding.AwayFromZero);
                var localTotalSVCFee = (localTotalMoney <= decimal.Zero) ? decimal.Zero
                       : Math.Round(localTotalMoney * ((AppSettings.TerminalInfo == null || !AppSettings.WorkStation.IsUseCreditCardVitural) ? decimal.Zero : AppSettings.TerminalInfo.SVCFee) / 100, 2, MidpointRounding.AwayFromZero);

                // Once PAID is positive, the surcharge becomes PAID minus TotalPAID plus the
                // surcharge on the balance. For example, PAID 30, TotalPAID 28 and a balance of 20
                // at 3 percent give 2 + 0.60 = 2.60.
                if (PAID > decimal.Zero)
                {
                    TotalSVCFee = PAID - TotalPAID + localTotalSVCFee;
                }

                // TotalFinal includes the surcharge, while TotalMoney shows only the unpaid
                // balance plus its surcharge, formatted as currency in the current culture.
                TotalFinal = TotalAmount + TotalSVCFee;

                TotalMoney = (localTotalMoney + localTotalSVCFee).ToString("C", CultureInfo.CurrentCulture);
                // Only main (group) rows are counted, so forced-modifier rows do not add to the
                // dish quantity.
                TotalQuantity = ListSaleReceiptDetails.Where(o => o.IsItemGroup).Sum(o => o.Quantity);

                // Start over is offered only while no row comes from an existing receipt.
                StartOrverVisible = ListSaleReceiptDetails.Any(o => o.IsExistsReceipt) == false;
            }
            // These refreshes run for both the empty and the filled cart, and the change flag is
            // set after them.
            UpdateTotalCategory();
            SetVisibleButtonSend();
            CaculatorAgainHeight_ListView();
            _IsListItemChange = true;
        }
        /// <summary>
        /// Sizes the two detail lists at 55 per row, split into new rows and rows already on a
        /// receipt: 3 new and 2 existing give 165 and 110. Any exception is swallowed, and the
        /// heights keep their earlier values.
        /// </summary>
        private void CaculatorAgainHeight_ListView()
        {
            try
            {
                if (ListSaleReceiptDetails == null || ListSaleReceiptDetails.Count == 0)
                {
                    HeightListViewDetail = 0;
                    HeightListViewDetail_Exists = 0;
                }
                else
                {
                    HeightListViewDetail = ListSaleReceiptDetails.Where(o => o.IsExistsReceipt == false).ToList()
                        .Count() * 55;
                    HeightListViewDetail_Exists = ListSaleReceiptDetails.Where(o => o.IsExistsReceipt).ToList()
                        .Count() * 55;
                }
            }
            catch (Exception) { }


        }
        /// <summary>
        /// Sums the tax of every row through the tax tables, comp items included. It returns zero
        /// when the cart is empty or either static tax list is null. As a side effect, each row's
        /// TaxRate is updated.
        /// </summary>
        private decimal Calculator_TotalTax()
        {
            if (ListSaleReceiptDetails == null || ListSaleReceiptDetails.Count == 0)
            {
                return decimal.Zero;
            }
            else
            {
                if (QOrderDBStatic.ListAllTaxCodeDetail == null || QOrderDBStatic.ListAllTaxAuthority == null)
                {
                    return decimal.Zero;
                }
                decimal money = default(decimal);
                foreach (var item in ListSaleReceiptDetails)
                {
                    money += Calculator_TotalTaxForItem(item);
                }

                return money;
            }

        }
        /// <summary>
        /// Looks up the row's tax code detail, then that code's tax authority, and applies the
        /// single rate to TotalAmount, rounded to cents. For example, 12.50 at 8.25 percent gives
        /// 1.03125, which rounds to 1.03. Both static tax lists must already be loaded;
        /// Calculator_TotalTax checks this before its loop.
        /// </summary>
        private decimal Calculator_TotalTaxForItem(ItemViewModel item)
        {
            decimal money = default(decimal);
            var tax = QOrderDBStatic.ListAllTaxCodeDetail.FirstOrDefault(o => o.TaxCodeID == item.TaxCodeID);
            if (tax != null)
            {
                var taxAuthority = QOrderDBStatic.ListAllTaxAuthority.FirstOrDefault(o => o.TaxAuthorityID == tax.TaxAuthorityID);
                if (taxAuthority != null)
                {
                    decimal localTax = item.TotalAmount * taxAuthority.SingleTaxRatePercentage / 100;
                    money += Math.Round(localTax, 2, MidpointRounding.AwayFromZero);

                    // The row remembers the rate it was taxed at.
                    item.TaxRate = taxAuthority.SingleTaxRatePercentage;
                }
            }
            else
            {
                // With no matching tax code, a positive TaxRate is reset to zero and a zero or
                // negative one is kept. If the code exists but its authority does not, the result
                // is zero and TaxRate is left unchanged.
                item.TaxRate = item.TaxRate > decimal.Zero ? decimal.Zero : item.TaxRate;
            }

            return money;
        }
        /// <summary>
        /// Closes the detail view and clears the selection, so the same row can be selected again.
        /// </summary>
        private void OnCloseViewSaleReceiptDetail(object obj)
        {
            SaleReceiptDetailVisible = false;
            SaleReceiptSelectedItem = null;
        }
        /// <summary>
        /// Writes the same instance back at its own index, so the ObservableCollection raises a
        /// replace notification and bound views redraw the renamed row. Items not in the list are
        /// ignored.
        /// </summary>
        private void ItemNameModifyChange(object obj)
        {
            var item = obj as ItemViewModel;

            if (item == null)
            {
                return;
            }
            int index = ListSaleReceiptDetails.IndexOf(item);
            if (index != -1)
            {
                ListSaleReceiptDetails[index] = item;
            }

        }
        private void ItemQuantityChange(object obj)
        {
            var item = obj as ItemViewModel;

            if (item == null)
            {
                return;
            }

            // Rows already sent on a receipt cannot go below the quantity recorded there; the
            // quantity is reset and the user is told to reduce it on the POS.
            if (item.IsExistsReceipt && item.Quantity < item.QuantityExistsReceipt)
            {
                _dialogService.ShowDialog("Please decrease quantity of item on POS", "Information", "OK", eMessage.Information);
                item.Quantity = item.QuantityExistsReceipt;
            }
            CaculatorDiscountForItemModel(item);
            // The row amount is price times quantity less the discount, for example 4.50 times 3
            // less 1 gives 12.50. The discount must be recomputed first, since it can depend on
            // quantity.
            item.TotalAmount = item.RegularPriceModify * item.Quantity - item.SumDiscountAmount;
            // At zero or less the row leaves the cart, its quantity controls are hidden and its
            // quantity is clamped to zero before it is passed to UpdateListItemAll.
            if (item.Quantity <= decimal.Zero)
            {
                SaleReceiptDetailVisible = false;
                ListSaleReceiptDetails.Remove(item);
                item.VisibleImageMinus = false;
                item.VisibleQuantity = false;
                item.Quantity = decimal.Zero;
                UpdateListItemAll(item);
            }
            else
            {
                UpdateItem(item);
            }

            // Forced-modifier rows are then brought in line with the new main quantity, and the
            // totals are rebuilt last.
            UpdateAll_Quantity_Force_Modifier_FromItem(item);

            UpdateTotaldetail();


        }
        private void ItemRegularPriceModifyChange(object obj)
        {
            var item = obj as ItemViewModel;

            if (item == null)
            {
                return;
            }

            // Paid-in/out cash rows and items with a negative base price stay negative, so an
            // entered price of 20 is stored as -20.
            if (item.DepartmentID == (int)eDepartment.PaidInAndOut_Cash
                || item.RegularPrice < decimal.Zero)
            {
                if (item.RegularPriceModify > decimal.Zero)
                {
                    item.RegularPriceModify = decimal.Zero - item.RegularPriceModify;
                }
            }
            CaculatorDiscountForItemModel(item);
            item.TotalAmount = item.RegularPriceModify * item.Quantity - item.SumDiscountAmount;
            UpdateItem(item);
            UpdateTotaldetail();
        }

        /// <summary>
        /// Toggles the receipt panel after closing the order question popup. An empty cart always
        /// forces the panel hidden, and any error is logged, not raised.
        /// </summary>
        private void ConfirmTheDishes(object obj)
        {
            try
            {
                popupShowQuestionViewOrderVisible = false;
                if (ListSaleReceiptDetails.Count == 0)
                {
                    SaleReceiptVisible = false;
                    return;
                }
                SaleReceiptVisible = !SaleReceiptVisible;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("ConfirmTheDishes On SelfOrderViewModel", ex);
            }
        }
        private void ShowSubTotal(object obj)
        {
            // Only flips the subtotal section's visibility; no totals are recomputed.
            SaleReceiptDetail_SubTotal_Visible = !SaleReceiptDetail_SubTotal_Visible;
        }
        /// <summary>
        /// Removes a new row after confirmation. Rows from an existing receipt are left untouched
        /// without asking.
        /// </summary>
        private async Task DeleteSaleReceiptAsync(object obj)
        {
            var item = obj as ItemViewModel;

            if (item == null)
            {
                return;
            }
            if (item.IsExistsReceipt)
            {
                return;
            }
            if (!await _dialogService.ShowConfirmAsync("Delete Item?", "Warning", "OK", "Cancel", eMessage.Information
                          ))
            {
                return;
            }
            // The quantity is zeroed and the sub items cleared before the row is handed to
            // UpdateSaleReceiptDetails and UpdateListItemAll.
            item.Quantity = decimal.Zero;
            item.VisibleImageMinus = false;
            item.VisibleQuantity = false;
            item.SubItemViewModels = new ObservableCollection<SubItemViewModel>();
            UpdateSaleReceiptDetails(item, false);
            UpdateListItemAll(item);
        }
        #endregion

        #region Force Modifier
        /// <summary>
        /// Finds the cart row for this modifier by group, sub-item id and level, copies the new
        /// price into it, and recomputes its discount and amount. Nothing changes if no such row
        /// exists; otherwise the totals are rebuilt.
        /// </summary>
        private void ForceModifierItemRegularPriceModifyChange(object obj)
        {
            var item = obj as SubItemViewModel;

            if (item == null)
            {
                return;
            }
            var oldItem = ListSaleReceiptDetails.FirstOrDefault(o => o.GroupItemID == item.GroupItemID && o.ItemID == item.SubItemID && o.LevelID == item.LevelID);
            if (oldItem == null)
            {
                return;
            }
            int index = ListSaleReceiptDetails.IndexOf(oldItem);
            if (index != -1)
            {
                oldItem.RegularPriceModify = item.RegularPrice;

                CaculatorDiscountForItemModel(oldItem);
                oldItem.TotalAmount = oldItem.RegularPriceModify * oldItem.Quantity - oldItem.SumDiscountAmount;
                UpdateItem(oldItem);
            }
            UpdateTotaldetail();
        }
        /// <summary>
        /// Copies the modifier's name into the matching cart row's display name. Totals are not
        /// touched, since no amount changes.
        /// </summary>
        private void ForceModifierItemNameModifyChange(object obj)
        {
            var item = obj as SubItemViewModel;
            if (item == null)
            {
                return;
            }

            var oldItem = ListSaleReceiptDetails.FirstOrDefault(o => o.GroupItemID == item.GroupItemID && o.ItemID == item.SubItemID && o.LevelID == item.LevelID);

            if (oldItem == null)
            {
                return;
            }

            int index = ListSaleReceiptDetails.IndexOf(oldItem);
            if (index != -1)
            {
                oldItem.ItemNameModify = item.ItemName;
            }
        }
        /// <summary>
        /// Takes one off a forced modifier's count per dish and updates or removes its cart row,
        /// then rebuilds the totals.
        /// </summary>
        private void ForcedModifier_MinusQuantity(object obj)
        {
            var sbitem = obj as SubItemViewModel;
            if (sbitem == null)
            {
                return;
            }
            // A modifier from an existing receipt whose Quantity is 1 cannot be reduced here.
            if (sbitem.IsExistsReceipt && sbitem.Quantity == 1)
            {
                return;
            }

            sbitem.QuantityForceModifier -= 1;

            if (sbitem.QuantityForceModifier == 0)
            {
                sbitem.VisibleImageMinus = false;
                sbitem.VisibleQuantity = false;
            }
            // The cart row is matched by sub-item id and group, skipping rows flagged
            // IsForceModifier.
            var localFinal = ListSaleReceiptDetails.FirstOrDefault(o => o.ItemID == sbitem.SubItemID && o.GroupItemID == sbitem.GroupItemID && !o.IsForceModifier);
            if (localFinal != null)
            {
                if (sbitem.QuantityForceModifier == decimal.Zero)
                {
                    ListSaleReceiptDetails.Remove(localFinal);
                }
                else
                {

                    var itemMain = ListSaleReceiptDetails.FirstOrDefault(o => o.GroupItemID == sbitem.GroupItemID && o.IsItemGroup);


                    localFinal.QuantityForceModifier = sbitem.QuantityForceModifier;
                    // The row quantity is the count per dish times the main row's quantity: 2 per
                    // dish on 3 dishes gives 6.
                    localFinal.Quantity = sbitem.QuantityForceModifier * itemMain.Quantity;
                    localFinal.RegularPriceModify = sbitem.RegularPrice;

                    CaculatorDiscountForItemModel(localFinal);
                    localFinal.TotalAmount = localFinal.RegularPriceModify * localFinal.Quantity - localFinal.SumDiscountAmount;

                    //Calculator TaxCodeID
                    localFinal.TaxCodeID = SaleReceiptSelectedItem?.TaxCodeID ?? localFinal.TaxCodeID;
                    localFinal.TotalTax = Calculator_TotalTaxForItem(localFinal);
                }
            }

            UpdateTotaldetail();
        }

        /// <summary>
        /// Adds one to a forced modifier's count per dish. It creates the cart row on the first add
        /// and otherwise rescales the existing row, then rebuilds the totals.
        /// </summary>
        private void ForcedModifier_PlusQuantity(object obj)
        {
            var sbitem = obj as SubItemViewModel;
            if (sbitem == null)
            {
                return;
            }


            sbitem.QuantityForceModifier += 1;

            if (sbitem.VisibleImageMinus == false)
            {
                sbitem.VisibleImageMinus = true;
                sbitem.VisibleQuantity = true;
            }


            var itemMain = ListSaleReceiptDetails.FirstOrDefault(o => o.GroupItemID == sbitem.GroupItemID && o.IsItemGroup);

            var localFinal = ListSaleReceiptDetails.FirstOrDefault(o => o.ItemID == sbitem.SubItemID && o.GroupItemID == sbitem.GroupItemID && !o.IsForceModifier);

            if (localFinal == null)
            {
                // A new modifier row starts untaxed and without a discount. Its quantity scales
                // with the main row, as in the minus handler.
                localFinal = new ItemViewModel
                {
                    GroupItemID = itemMain.GroupItemID,
                    ItemID = sbitem.SubItemID,
                    ItemName = sbitem.ItemName,
                    ItemNameModify = sbitem.ItemName,
                    RegularPrice = sbitem.RegularPrice,
                    RegularPriceModify = sbitem.RegularPrice,
                    QuantityForceModifier = sbitem.QuantityForceModifier,
                    Quantity = sbitem.QuantityForceModifier * itemMain.Quantity,
                    Taxable = false,
                    ItemDiscountRate = decimal.Zero,
                    ItemDiscountValue = decimal.Zero,
                    TotalAmount = sbitem.RegularPrice * sbitem.Quantity,
                    VisibleImageMinus = sbitem.VisibleImageMinus,
                    VisibleQuantity = sbitem.VisibleQuantity,
                    PriceInitial = sbitem.PriceInitial,
                    Attribute = sbitem.Attribute,
                    IsModifierCombine = sbitem.IsModifierCombine,
                };


                // The taxable flag and tax code are copied from the main row only while a row is
                // selected.
                if (SaleReceiptSelectedItem != null)
                {
                    localFinal.Taxable = itemMain.Taxable;
                    localFinal.TaxCodeID = itemMain.TaxCodeID;
                }

                CaculatorDiscountForItemModel(localFinal);
                // Replaces the TotalAmount from the initializer with the discounted amount on the
                // scaled quantity.
                localFinal.TotalAmount = localFinal.RegularPriceModify * localFinal.Quantity - localFinal.SumDiscountAmount;

                localFinal.TotalTax = Calculator_TotalTaxForItem(localFinal);


                // The new row goes right after the group's last row and takes its status and
                // background colour, so modifiers stay grouped under their dish.
                var itemMainLast = ListSaleReceiptDetails.Last(o => o.GroupItemID == sbitem.GroupItemID);
                int insertIndex = -1;
                if (itemMainLast != null)
                {
                    insertIndex = ListSaleReceiptDetails.IndexOf(itemMainLast);
                    localFinal.Status = itemMainLast.Status;
                    localFinal.BackgroundColorItem = itemMainLast.BackgroundColorItem;
                }
                if (insertIndex == -1)
                {
                    ListSaleReceiptDetails.Add(localFinal);
                }
                else
                {

                    ListSaleReceiptDetails.Insert(insertIndex = insertIndex + 1, localFinal);
                }

            }
            else
            {
                // For an existing row, the quantity, price, discount, amount and tax are all
                // recomputed from the modifier's current values.
                localFinal.QuantityForceModifier = sbitem.QuantityForceModifier;
                localFinal.Quantity = sbitem.QuantityForceModifier * itemMain.Quantity;
                localFinal.RegularPriceModify = sbitem.RegularPrice;
                CaculatorDiscountForItemModel(localFinal);
                localFinal.TotalAmount = localFinal.RegularPriceModify * localFinal.Quantity - localFinal.SumDiscountAmount;


                localFinal.TotalTax = Calculator_TotalTaxForItem(localFinal);


            }

            UpdateTotaldetail();
        }

        #endregion

        #region Sale
        /// <summary>
        /// Adds a fresh copy of the item currently shown.
        /// </summary>
        private void AddNewItem(object obj)
        {
            AddItem(ItemCurrent);
        }
        private void AddItem(object obj)
        {
            try
            {
                var itemView = obj as ItemViewModel;
                if (itemView == null)
                {
                    return;
                }

                // Skips the call when the double-click guard reports a page is already opening.
                if (AppSettings.CheckIsOpened_DoubleClick())
                {
                    return;
                }

                var item = new ItemViewModel();

                // A shallow copy with a new GroupItemID, so each add makes its own group and the
                // catalogue item is not changed. Quantity starts at zero and the modifier list
                // starts empty.
                item = itemView.ShallowCopy();

                item.GroupItemID = Guid.NewGuid().ToString();
                item.PriceInitial = "P";
                item.Quantity = 0;

                item.SubItemForcedModifierViewModels = new ObservableCollection<SubItemViewModel>();


                // Navigation is started without awaiting, and the reply handler is registered
                // right after it.
                _navigationService.NavigateToAsync<ForceModifier_SOrderViewModel>(item);


                // Handles the forced-modifier page's reply. On cancel it unsubscribes and adds
                // nothing. On a returned item it adds the item with its modifiers, shows the
                // added-to-cart question popup and then unsubscribes. On null it shows an error
                // and returns.
                MessagingCenter.Subscribe<ItemViewModel, bool>(this, "OpenForceModifier", (value, isCancelSelectForce) =>
                {

                    if (isCancelSelectForce)
                    {
                        MessagingCenter.Unsubscribe<ItemViewModel, bool>(this, "OpenForceModifier");
                        return;
                    }

                    if (value != null)
                    {
                        AddItemForceModifier(value, true);
                        AddToCartItemName = value.ItemNameModify;
                        popupShowQuestionViewOrderVisible = true;
                    }
                    else
                    {
                        _dialogService.ShowDialog("An error has occurred during processing of adding a modify to the item. Please check your listing selected items or add a modify of the item again", "ERROR", "OK", eMessage.Error);
                        return;
                    }
                    MessagingCenter.Unsubscribe<ItemViewModel, bool>(this, "OpenForceModifier");
                });
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("AddItem On SelfOrderViewModel", ex);
            }
        }

        #region Edit , Update Force Modifier


        /// <summary>
        /// Opens forced-modifier editing only for new main rows. Modifier rows and rows from an
        /// existing receipt are ignored.
        /// </summary>
        private void EditItemQuestion(object obj)
        {
            var itemView = obj as ItemViewModel;
            if (itemView == null)
            {
                return;
            }
            if (itemView.IsItemGroup == false || itemView.IsExistsReceipt)
            {
                return;
            }
            popupShowSaleReceiptDetailItemVisible = false;
            // The row is found again in the cart by group and item id, so edits apply to the
            // cart's own instance.
            var item = ListSaleReceiptDetails.FirstOrDefault(o => o.GroupItemID == itemView.GroupItemID && o.ItemID == itemView.ItemID && !o.IsExistsReceipt && o.IsItemGroup);
            if (item != null)
            {
                EditSubForceModifier(item);
            }

        }
        /// <summary>
        /// Only hides the detail item popup; the cart is not changed.
        /// </summary>
        private void ClosePopupSaleReceiptDetailItem(object obj)
        {
            popupShowSaleReceiptDetailItemVisible = false;
        }
        #endregion

        #endregion
    }
}
