/*
 * Handles sales-screen edits to the receipt lines in ListSaleReceiptDetails: open-price changes,
 * forced-modifier quantity and name changes, line removal, category paging, and the ticket-note
 * and open-price screens. When the current employee lacks a permission, the code shows a confirm
 * dialog, pushes EmployeeLoginView, and waits for a one-shot "OverridePermission" MessagingCenter
 * message before applying the change through a WithPermission method; declining restores the value
 * saved before editing (PriceItemBefore, NameForceModifierBefore). Price and quantity changes
 * recompute a line the same way: CaculatorDiscountForItemModel, then TotalAmount as price times
 * quantity minus SumDiscountAmount, then Calculator_TotalTaxForItem, then UpdateTotaldetail.
 * Utils.IsConfirmOverridePermission and _GoEditForceModifier let a pending forced-modifier edit
 * wait until a name-permission check ends.
 */
using SolroNia.Model;
using SolroNia.Model.CustomObject;
using SolroNia.Models;
using SolroNia.Utility;
using SolroNia.Utility.Const;
using SolroNia.Utility.Enum;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels.Base;
using SolroNia.Views;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SolroNia.ViewModels
{
    public partial class SalesViewModel : ViewModelBase
    {
        /// <summary>
        /// Applies an edited price to a receipt line, asking for an override login first when the
        /// price differs from PriceItemBefore and the employee lacks the open-price permission. Any
        /// exception is logged and clears IsBusy.
        /// </summary>
        private async Task ItemRegularPriceModifyChange(object obj)
        {
            try
            {
                if (!(obj is ItemViewModel item))
                    return;
                
                // Lines in department -3 and lines with a negative regular price keep a negative
                // price, so a typed 5 becomes -5 and the line lowers the total.
                if (item.DepartmentID == -3 || item.RegularPrice < 0)
                {
                    if (item.RegularPriceModify > 0)
                    {
                        item.RegularPriceModify = -item.RegularPriceModify;
                    }
                }
      
                // An unchanged price skips the permission check and goes straight to the
                // recalculation at the end.
                if (item.RegularPriceModify != PriceItemBefore)//Check Permission
                {
                    bool hasPermission = Utils.CheckPermission(Convert.ToInt32(AppSettings.Employee?.EmployeeID), ePermission.ALLOW_TO_SET_NEW_PRICE_FOR_OPEN_PRICE_ITEM);
                    if (!hasPermission)
                    {
                        // A true result pushes the override login popup; a false result puts
                        // PriceItemBefore back into the line.
                        bool IsConfirm = await _dialogService.ShowConfirmAsync(constMessage.Show_Permission_Message_Confirm, "Warning", "Overwrite", "OK", eMessage.Warning);
                        if (IsConfirm)
                        {
                            await PopupNavigation.PushAsync(new EmployeeLoginView(eOverridePermission.PermissionLogin, ePermission.ALLOW_TO_SET_NEW_PRICE_FOR_OPEN_PRICE_ITEM));
                            // The handler unsubscribes itself after the first message, so each
                            // login attempt gets exactly one answer; a null or false answer
                            // reverts the price to PriceItemBefore.
                            MessagingCenter.Subscribe<object>(this, "OverridePermission", async (value1) =>
                            {
                                if (value1 != null && Convert.ToBoolean(value1))
                                {
                                    // A true answer applies the price only when the override login
                                    // left both a token and an override employee; otherwise the
                                    // line is not recalculated.
                                    if(!string.IsNullOrEmpty(AppSettings.OAuth_TokenOverride) && AppSettings.EmployeeOverride != null)
                                    {
                                        ItemRegularPriceModifyChangeWithPermission(item);
                                    }
                                }
                                else
                                {
                                    item.RegularPriceModify = PriceItemBefore;
                                }
                                MessagingCenter.Unsubscribe<object>(this, "OverridePermission");
                            });
                        }
                        else
                        {
                            item.RegularPriceModify = PriceItemBefore;
                        }
                        // Returns here so the price is not applied before the override answer
                        // arrives; the subscription above does that work later.
                        return;
                    }
                }
                ItemRegularPriceModifyChangeWithPermission(item);
            }
            catch (Exception ex)
            {
                IsBusy = false;
                MireTraOderLogger.Error($"{nameof(ItemRegularPriceModifyChange)}(object obj) on {nameof(SalesViewModel)}", ex);
            }
        }

        /// <summary>
        /// Recomputes a line after a price change: price 4, quantity 3 and summed discount 2 give
        /// TotalAmount 10. Department -3 lines skip the tax step and keep their previous TotalTax.
        /// The line is written back with UpdateItem before the receipt totals are refreshed.
        /// </summary>
        private void ItemRegularPriceModifyChangeWithPermission(ItemViewModel item)
        {
            CaculatorDiscountForItemModel(item);
            item.TotalAmount = item.RegularPriceModify * item.Quantity - item.SumDiscountAmount;
            if (item.DepartmentID != -3)
                item.TotalTax = Calculator_TotalTaxForItem(item, false);
            UpdateItem(item);
            UpdateTotaldetail();
        }

        /// <summary>
        /// Toggles the receipt panel and its icon, closes the detail panel and clears the selected
        /// line; an empty receipt leaves everything as it is.
        /// </summary>
        private void ConfirmTheDishes(object obj)
        {
            if (IsBusy)
                IsBusy = false;

            if (ListSaleReceiptDetails.Count == 0)
                return;
            SaleReceiptVisible = !SaleReceiptVisible;

            ConfirmTheImage = SaleReceiptVisible ? icons_collapse : icons_expand;
            SaleReceiptDetailVisible = false;
            SaleReceiptSelectedItem = null;

            // When no line is marked as chosen, the last line is passed to SetColorIsChoose.
            var IsChoose = ListSaleReceiptDetails.Any(o => o.IsChoose);
            if (!IsChoose)
                SetColorIsChoose(ListSaleReceiptDetails[ListSaleReceiptDetails.Count - 1]);
        }

        /// <summary>
        /// Toggles the subtotal area and swaps its arrow icon to match the new state.
        /// </summary>
        private void ShowSubTotal(object obj)
        {
            try
            {
                if (IsBusy) IsBusy = false;
                SaleReceiptDetail_SubTotal_Visible = !SaleReceiptDetail_SubTotal_Visible;

                if (SaleReceiptDetail_SubTotal_Visible)
                {
                    ImageSubTotal = "icons_up.png";
                }
                else
                {
                    ImageSubTotal = "icons_drop_down.png";
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                MireTraOderLogger.Error($"{nameof(ShowSubTotal)}(object obj) on {nameof(SalesViewModel)}", ex);
            }
        }

        /// <summary>
        /// Takes a line off the receipt: quantity goes to zero, the minus and quantity controls are
        /// hidden and its sub items are dropped, then UpdateSaleReceiptDetails and
        /// UpdateListItemAll take the zeroed line. Lines already on a saved receipt
        /// (IsExistsReceipt) are left unchanged.
        /// </summary>
        private void DeleteSaleReceipt(object obj)
        {
            if (!(obj is ItemViewModel item))
            {
                return;
            }

            if (item.IsExistsReceipt)
                return;

            item.Quantity = 0;
            item.VisibleImageMinus = false;
            item.VisibleQuantity = false;
            item.SubItemViewModels = new ObservableCollection<SubItemViewModel>();
            UpdateSaleReceiptDetails(item, false);
            UpdateListItemAll(item);
        }

        /// <summary>
        /// Copies a forced modifier's RegularPrice onto its receipt line, matched on group, level
        /// and the modifier's SubItemID against the line's ItemID.
        /// </summary>
        private void ForceModifierItemRegularPriceModifyChange(object obj)
        {
            if (!(obj is SubItemViewModel subItem))
            {
                return;
            }
            ItemViewModel item = ListSaleReceiptDetails.FirstOrDefault(o => o.GroupItemID == subItem.GroupItemID && o.ItemID == subItem.SubItemID && o.LevelID == subItem.LevelID);
            int index = ListSaleReceiptDetails.IndexOf(item);
            // When no line matches, item is null and IndexOf gives -1, so only the receipt totals
            // are refreshed.
            if (index != -1)
            {
                item.RegularPriceModify = subItem.RegularPrice;
                CaculatorDiscountForItemModel(item);
                item.TotalAmount = item.RegularPriceModify * item.Quantity - item.SumDiscountAmount;
                item.TotalTax = Calculator_TotalTaxForItem(item, false);
                UpdateItem(item);
            }
            UpdateTotaldetail();
        }

        /// <summary>
        /// Handles an edited forced-modifier name, asking for the edit-name permission when the
        /// name differs from NameForceModifierBefore. The flag is set first so that
        /// EditSubForceModifier, if invoked while this check is pending, records
        /// _GoEditForceModifier instead of navigating; the branches that finish the edit clear it.
        /// </summary>
        private async Task ForceModifierItemNameModifyChange(object obj)
        {
            try
            {
                Utils.IsConfirmOverridePermission = true;
                if (!(obj is SubItemViewModel subItem))
                {
                    return;
                }

                if (subItem.ItemNameModify.Equals(NameForceModifierBefore)==false)
                {
                    // Saved in a local so the login handler and the cancel branch restore the name
                    // as it was when this check began.
                    var NameBefore = NameForceModifierBefore;
                    if (Utils.CheckPermission(Convert.ToInt32(AppSettings.Employee?.EmployeeID), ePermission.ALLOW_TO_EDIT_MODIFIER_NAME) == false)
                    {
                        bool isConfirm = await _dialogService.ShowConfirmAsync(constMessage.Show_Permission_Message_Confirm, "Warning", "Overwrite", "OK", eMessage.Warning);
                        if (isConfirm)
                        {
                            await PopupNavigation.PushAsync(new EmployeeLoginView(eOverridePermission.PermissionLogin, ePermission.ALLOW_TO_EDIT_MODIFIER_NAME));
                            MessagingCenter.Subscribe<object>(this, "OverridePermission", async (value1) =>
                            {
                                if (value1 != null && Convert.ToBoolean(value1))              
                                {
                                    if(string.IsNullOrEmpty(AppSettings.OAuth_TokenOverride) == false && AppSettings.EmployeeOverride != null)
                                    {
                                        ForceModifierItemNameModifyChangeWithPermission(subItem);
                                    }
                                }
                                else
                                {
                                    // After a declined override the old name is restored and still
                                    // passed on, so the receipt line and any deferred edit screen
                                    // get the restored name.
                                    subItem.ItemNameModify = NameBefore;
                                    ForceModifierItemNameModifyChangeWithPermission(subItem);
                                }
                                MessagingCenter.Unsubscribe<object>(this, "OverridePermission");
                            });
                        }
                        else//Cancel EmployeeLoginView
                        {
                            subItem.ItemNameModify = NameBefore;
                            ForceModifierItemNameModifyChangeWithPermission(subItem);
                        }
                    }
                    else//Có permission
                    {
                        // With permission the flag is cleared here, before the change is applied.
                        Utils.IsConfirmOverridePermission = false;
                        ForceModifierItemNameModifyChangeWithPermission(subItem);
                    }
                }
                else
                {
                    // An unchanged name needs no check, so the flag set on entry is cleared.
                    Utils.IsConfirmOverridePermission = false;
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                MireTraOderLogger.Error($"{nameof(ForceModifierItemNameModifyChange)}(object obj) on {nameof(SalesViewModel)}", ex);
            }
        }

        /// <summary>
        /// Copies a sub item's edited name to its receipt line (same group, level, and SubItemID as
        /// ItemID) and, for forced modifiers, to the matching entry in SaleReceiptSelectedItem's
        /// forced-modifier list. Clearing IsConfirmOverridePermission first lets a deferred
        /// EditSubForceModifier call navigate.
        /// </summary>
        private void ForceModifierItemNameModifyChangeWithPermission(SubItemViewModel subItem)
        {
            try
            {
                Utils.IsConfirmOverridePermission = false;
                ItemViewModel item = ListSaleReceiptDetails.FirstOrDefault(o => o.GroupItemID == subItem.GroupItemID && o.ItemID == subItem.SubItemID && o.LevelID == subItem.LevelID);
                if (item == null)
                    return;
                var indexSaleReceiptDetail = ListSaleReceiptDetails.IndexOf(item);
                if (indexSaleReceiptDetail != -1)
                {
                    item.ItemNameModify = subItem.ItemNameModify;
                }

                if (subItem.IsForceModifier)
                {
                    SubItemViewModel itemSubItem = SaleReceiptSelectedItem?.SubItemForcedModifierViewModels?.FirstOrDefault(o => o.GroupItemID == subItem.GroupItemID && o.SubItemID == subItem.SubItemID && o.LevelID == subItem.LevelID);
                    if (itemSubItem != null)
                    {
                        itemSubItem.ItemNameModify = subItem.ItemNameModify;
                    }

                    // Runs the edit screen that EditSubForceModifier deferred while the permission
                    // check was open.
                    if (_GoEditForceModifier)
                    {
                        Utils.IsConfirmOverridePermission = false;
                        EditSubForceModifier(itemSubItem);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.IsConfirmOverridePermission = false;
                MireTraOderLogger.Error($"{nameof(ForceModifierItemNameModifyChangeWithPermission)}()", ex);
            }
        }

        /// <summary>
        /// Removes one unit of a forced modifier and updates or removes its receipt line. A
        /// modifier already on a saved receipt with Quantity 1 is not decreased.
        /// </summary>
        private void ForcedModifier_MinusQuantity(object obj)
        {
            try
            {
                if (IsBusy)
                    IsBusy = false;
                if (!(obj is SubItemViewModel sbitem))
                {
                    return;
                }

                if (sbitem.IsExistsReceipt && sbitem.Quantity == 1)
                    return;

                sbitem.QuantityForceModifier -= 1;

                // At zero the minus button and quantity label are hidden, matching the unselected
                // state.
                if (sbitem.QuantityForceModifier == 0)
                {
                    sbitem.VisibleImageMinus = false;
                    sbitem.VisibleQuantity = false;
                }

                // The modifier's own receipt line: same group, ItemID equal to the modifier's
                // SubItemID, and not flagged IsForceModifier.
                ItemViewModel item = ListSaleReceiptDetails.FirstOrDefault(o => o.ItemID == sbitem.SubItemID && o.GroupItemID == sbitem.GroupItemID && !o.IsForceModifier);
                if (item != null)
                {
                    // A zero count takes the line off the receipt; a positive count recalculates
                    // it.
                    if (sbitem.QuantityForceModifier == 0)
                    {
                        ListSaleReceiptDetails.Remove(item);
                    }
                    else
                    {
                        // GroupModifier is the group's IsItemGroup line; its Quantity is the
                        // parent dish count.
                        var GroupModifier = ListSaleReceiptDetails.FirstOrDefault(o => o.GroupItemID == sbitem.GroupItemID && o.IsItemGroup);
                        item.QuantityForceModifier = sbitem.QuantityForceModifier;
                        // Modifier count times parent count: 2 per dish on 3 dishes gives a line
                        // quantity of 6.
                        item.Quantity = sbitem.QuantityForceModifier * GroupModifier.Quantity;
                        item.RegularPriceModify = sbitem.RegularPrice;
                        CaculatorDiscountForItemModel(item);
                        item.TotalAmount = item.RegularPriceModify * item.Quantity - item.SumDiscountAmount;
                        // The line takes the selected item's tax code, when one is selected, before
                        // tax is recalculated.
                        item.TaxCodeID = SaleReceiptSelectedItem?.TaxCodeID ?? item.TaxCodeID;
                        item.TotalTax = Calculator_TotalTaxForItem(item, false);
                    }
                }
                UpdateTotaldetail();
            }
            catch (Exception ex)
            {
                IsBusy = false;
                MireTraOderLogger.Error($"{nameof(ForcedModifier_MinusQuantity)}(object obj) on {nameof(SalesViewModel)}", ex);
            }
        }

        /// <summary>
        /// Adds one unit of a forced modifier, creating its receipt line on the first press and
        /// recalculating it on later presses.
        /// </summary>
        private void ForcedModifier_PlusQuantity(object obj)
        {
            try
            {
                if (IsBusy)
                    IsBusy = false;
                if (!(obj is SubItemViewModel sbitem))
                {
                    return;
                }
                sbitem.QuantityForceModifier += 1;

                // The first unit makes the minus button and quantity label visible.
                if (sbitem.VisibleImageMinus == false)
                {
                    sbitem.VisibleImageMinus = true;
                    sbitem.VisibleQuantity = true;
                }

                // The group's IsItemGroup line supplies the parent quantity and tax settings for
                // the modifier line.
                ItemViewModel GroupForceModifier = ListSaleReceiptDetails.FirstOrDefault(o => o.GroupItemID == sbitem.GroupItemID && o.IsItemGroup);
                ItemViewModel item = ListSaleReceiptDetails.FirstOrDefault(o => o.ItemID == sbitem.SubItemID && o.GroupItemID == sbitem.GroupItemID && !o.IsForceModifier);
                if (item == null)
                {
                    // TotalAmount set here is replaced at the recalculation below, once discount
                    // is known.
                    item = new ItemViewModel
                    {
                        GroupItemID = GroupForceModifier.GroupItemID,
                        ItemID = sbitem.SubItemID,
                        ItemName = sbitem.ItemName,
                        ItemNameModify = sbitem.ItemNameModify,
                        RegularPrice = sbitem.RegularPrice,
                        RegularPriceModify = sbitem.RegularPrice,
                        QuantityForceModifier = sbitem.QuantityForceModifier,
                        Quantity = sbitem.QuantityForceModifier * GroupForceModifier.Quantity,
                        Taxable = false,
                        ItemDiscountRate = 0,
                        ItemDiscountValue = 0,
                        TotalAmount = sbitem.RegularPrice * sbitem.Quantity,
                        VisibleImageMinus = sbitem.VisibleImageMinus,
                        VisibleQuantity = sbitem.VisibleQuantity,
                        PriceInitial = sbitem.PriceInitial,
                        Attribute = sbitem.Attribute,
                        IsModifierCombine = sbitem.IsModifierCombine//Add IsModifierCombine
                    };

                    // Tax flag and tax code are copied from the group line only while a receipt
                    // line is selected; otherwise the new line keeps Taxable false.
                    if (SaleReceiptSelectedItem != null)
                    {
                        item.Taxable = GroupForceModifier.Taxable;
                        item.TaxCodeID = GroupForceModifier.TaxCodeID;
                    }

                    CaculatorDiscountForItemModel(item);
                    item.TotalAmount = item.RegularPriceModify * item.Quantity - item.SumDiscountAmount;
                    item.TotalTax = Calculator_TotalTaxForItem(item, false);

                    // The new line goes right after the last line of the same group, so modifiers
                    // stay grouped under their parent.
                    ItemViewModel lastsubItem = ListSaleReceiptDetails.Last(o => o.GroupItemID == sbitem.GroupItemID);
                    var IndexSalesReceiptDetails = -1;
                    if (lastsubItem != null)
                    {
                        IndexSalesReceiptDetails = ListSaleReceiptDetails.IndexOf(lastsubItem);
                        // add trạng thái của món chính và màu background cho món phụ
                        item.Status = lastsubItem.Status;
                        item.BackgroundColorItem = lastsubItem.BackgroundColorItem;
                    }
                    if (IndexSalesReceiptDetails == -1)
                    {
                        ListSaleReceiptDetails.Add(item);
                    }
                    else
                    {
                        // Pre-increment places the line after that last line: a group ending at
                        // index 4 puts the new line at 5.
                        ListSaleReceiptDetails.Insert(++IndexSalesReceiptDetails, item);
                    }
                }
                else
                {
                    // An existing line takes the new count, scaled by the parent quantity, and the
                    // modifier's price, then is recalculated.
                    item.QuantityForceModifier = sbitem.QuantityForceModifier;
                    item.Quantity = sbitem.QuantityForceModifier * GroupForceModifier.Quantity;
                    item.RegularPriceModify = sbitem.RegularPrice;
                    CaculatorDiscountForItemModel(item);
                    item.TotalAmount = item.RegularPriceModify * item.Quantity - item.SumDiscountAmount;
                    item.TotalTax = Calculator_TotalTaxForItem(item, false);
                }
                UpdateTotaldetail();
            }
            catch (Exception ex)
            {
                IsBusy = false;
                MireTraOderLogger.Error($"{nameof(ForcedModifier_PlusQuantity)}(object obj) on {nameof(SalesViewModel)}", ex);
            }
        }

        /// <summary>
        /// Opens the forced-modifier edit screen for a sub item of the selected line. While a
        /// name-permission check is open (IsConfirmOverridePermission), it only sets
        /// _GoEditForceModifier, and ForceModifierItemNameModifyChangeWithPermission calls it again
        /// afterwards.
        /// </summary>
        private void EditSubForceModifier(object obj)
        {
            if (IsBusy)
                IsBusy = false;
            if (Utils.IsConfirmOverridePermission)
            {
                _GoEditForceModifier = true;
                return;
            }

            SubItemViewModel item = obj as SubItemViewModel;
            if (obj == null)
            {
                return;
            }

            EditForceMoidifierModel model = new EditForceMoidifierModel
            {
                SalesReceiptDetail = SaleReceiptSelectedItem,
                SubForceModifier = item
            };
            _navigationService.NavigateToAsync<ForceModifierViewModel>(model);
            // One-shot listener for the edit screen's result: unless the screen reports a cancel,
            // a non-null item is passed to AddItemForceModifier, and the deferred-edit flag is
            // cleared either way.
            MessagingCenter.Subscribe<ItemViewModel, bool>(this, "OpenForceModifier", (value, isCancelSelectForce) =>
            {
                _GoEditForceModifier= false;
                if (isCancelSelectForce == false)
                {
                    if (value != null)
                        AddItemForceModifier(value);
                }
                MessagingCenter.Unsubscribe<ItemViewModel, bool>(this, "OpenForceModifier");
            });
        }

        /// <summary>
        /// Shows or hides the detail panel; hiding also clears the selected receipt line.
        /// </summary>
        private void VisibleForcedModifier(bool visible = false)
        {
            SaleReceiptDetailVisible = visible;
            if (!visible)
            {
                SaleReceiptSelectedItem = null;
            }
        }

        /// <summary>
        /// Writes a line back into ListSaleReceiptDetails. Assigning through the
        /// ObservableCollection indexer raises a Replace change, so bound views redraw even when
        /// the same instance is stored.
        /// </summary>
        private void UpdateItem(ItemViewModel item)
        {
            try
            {
                int index = ListSaleReceiptDetails.IndexOf(item);
                // With one line or none nothing is written back; with more, a line not found by
                // reference is matched by group and item ID and replaced by item.
                if (index != -1 && ListSaleReceiptDetails.Count > 1)
                {
                    ListSaleReceiptDetails[index] = item;
                }
                else
                {
                    var receiptDetail = ListSaleReceiptDetails.FirstOrDefault(o => o.GroupItemID == item.GroupItemID && o.ItemID == item.ItemID);
                    index = ListSaleReceiptDetails.IndexOf(receiptDetail);

                    if (index != -1 && ListSaleReceiptDetails.Count > 1)
                    {
                        ListSaleReceiptDetails[index] = item;
                    }
                    else if (index == -1 && ListSaleReceiptDetails.Count > 1)
                    {
                        // No match in a receipt with more than one line is only logged.
                        MireTraOderLogger.Error($"{nameof(UpdateItem)} in SaleViewModel with Index", index.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error($"{nameof(UpdateItem)} in SaleViewModel", ex);
            }
        }

        /// <summary>
        /// Moves the category list to the next category; the returned index is not used here.
        /// </summary>
        private void LoadMoreItemFromCategory(object obj)
        {
            int index = LoadMoreItems(true);
        }

        /// <summary>
        /// Load More Item Will Return Index
        /// </summary>
        /// <param name="IsDirectionBottom"></param>
        /// <returns></returns>
        public int LoadMoreItems(bool IsDirectionBottom)
        {
            try
            {
                int index = ListCategory.IndexOf(CategorySelectedItem);
                if (index != -1)
                {
                    if (IsDirectionBottom == true && index < ListCategory.Count - 1)
                    {
                        CategorySelectedItem = ListCategory[++index];
                    }
                    else if (IsDirectionBottom == false && index > 0)
                    {
                        CategorySelectedItem = ListCategory[--index];
                    }
                    return index;
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("LoadMoreItems on SalesViewModel", ex);
            }
            return -1;
        }

        /// <summary>
        /// Sets the next-category label to "&gt;&gt; " plus the following category's name, or "The
        /// End" when the selected category is last or not in the list; a null list leaves it as it
        /// is.
        /// </summary>
        private void SetNextCategoryName()
        {
            try
            {
                if (ListCategory == null) return;
                string nextCategoryName = "The End";

                int index = ListCategory.IndexOf(CategorySelectedItem);
                if (index != -1 && index < ListCategory.Count - 1)
                {
                    nextCategoryName = ">> " + ListCategory[++index].name;
                }
                NextCategoryName = nextCategoryName;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("SetNextCategoryName on SalesViewModel", ex);
            }
        }

        /// <summary>
        /// Opens the item popup for the tapped item, starting its quantity at the item's current
        /// quantity.
        /// </summary>
        private void OnClickImageItem(object obj)
        {
            if (!(obj is ItemViewModel item))
            {
                return;
            }

            popupShowItem_Quantity = item.Quantity;
            ItemSelectedItem = item;
            popupShowItemVisible = true;
        }

        private void OnCloseImageItem(object obj)
        {
            popupShowItemVisible = false;
        }

        private void ClosePopupShowItem(object obj)
        {
            popupShowItemVisible = false;
        }

        /// <summary>
        /// Only changes the popup's counter; the item itself is not touched here.
        /// </summary>
        private void popupShowItem_PlusQuantity(object obj)
        {
            popupShowItem_Quantity += 1;
        }

        /// <summary>
        /// Opens the ticket-note popup, ignoring the tap while busy or when
        /// CheckIsOpened_DoubleClick reports a repeat tap.
        /// </summary>
        private async Task NavigateToTicketNoteAsync()
        {
            if (IsBusy)
                return;

            if (AppSettings.CheckIsOpened_DoubleClick())
                return;

            string TicketNote = string.Empty;
            // Sale type "0" edits this view model's own note; other sale types start from
            // PreviousSaleType's note when one exists, else from the current sale type's.
            if (!CurrentSaleType.SaleTypeID.Equals("0"))
            {
                if (PreviousSaleType != null)
                {
                    TicketNote = PreviousSaleType.TicketNote;
                }
                else
                {
                    TicketNote = CurrentSaleType.TicketNote;
                }
            }
            else
            {
                TicketNote = this.TicketNote;
            }

            await PopupNavigation.PushAsync(new TicketNoteView(TicketNote));
            // One-shot listener: with an open table the note is appended to TicketName ("T1" with
            // "VIP" becomes "T1 - VIP"); otherwise the note becomes the name. Marking the list as
            // changed lets SetVisibleButtonSend recalculate.
            MessagingCenter.Subscribe<string>(this, "TicketNote", value =>
            {
                if (TableCurrent != null)
                {
                    this.TicketNote = value;
                    TicketName = TicketName + " - " + value;
                }
                else
                {
                    this.TicketNote = value;
                    TicketName = value;
                }
                _IsListItemChange = true;
                SetVisibleButtonSend();

                MessagingCenter.Unsubscribe<string>(this, "TicketNote");
            });
        }

        /// <summary>
        /// Opens the open-price screen with the same busy and repeat-tap guards, then takes one
        /// "OpenPrice" message and adds a non-null item via AddItemOpenPrice.
        /// </summary>
        private async Task NavigateToOpenPriceAsync()
        {
            if (IsBusy)
                return;

            if (AppSettings.CheckIsOpened_DoubleClick())
                return;

            await _navigationService.NavigateToAsync<OpenPriceViewModel>();

            MessagingCenter.Subscribe<ItemViewModel>(this, "OpenPrice", (value) =>
            {
                if (value != null)
                    AddItemOpenPrice(value);
                MessagingCenter.Unsubscribe<ItemViewModel>(this, "OpenPrice");
            });
        }

        /// <summary>
        /// Lowers the popup counter by one, stopping at zero.
        /// </summary>
        private void popupShowItem_MinusQuantity(object obj)
        {
            if (popupShowItem_Quantity == 0)
                return;
            popupShowItem_Quantity -= 1;

            if (popupShowItem_Quantity < 0)
            {
                popupShowItem_Quantity = 0;
            }
        }

        /// <summary>
        /// Needs a selected item; creates the backing receipt collection if missing. An item
        /// already on a saved receipt with quantity zero gets a message to lower the quantity on
        /// the POS instead.
        /// </summary>
        private void OnConfirmItem(object obj)
        {
            if (ItemSelectedItem == null)
                return;
            if (_ListSaleReceiptDetails == null)
                _ListSaleReceiptDetails = new ObservableCollection<ItemViewModel>();

            var itemPopup = ItemSelectedItem;
            if (itemPopup.IsExistsReceipt && itemPopup.Quantity == 0)
            {
                _dialogService.ShowDialog("Please decrease quantity of item on POS", "Information", "OK", eMessage.Information);
                return;
            }
        }

        /// <summary>
        /// Turns a forced-modifier JSON list into sub items under ItemParent. Entries with an empty
        /// SubItemID or no matching item in ListItemAll are skipped, names and prices come from
        /// that item, and limits come from the JSON. Each sub item starts at MinQty with controls
        /// hidden. A parse or conversion error is logged and the sub items built before it are
        /// returned.
        /// </summary>
        private List<SubItemViewModel> ConvertForcedModifierToListSubItem(string strforcedModifier, ItemViewModel ItemParent)
        {
            if (string.IsNullOrEmpty(strforcedModifier))
            {
                return new List<SubItemViewModel>();
            }

            var lst = new List<SubItemViewModel>();
            try
            {
                //Convert List ForceModifierModel
                List<ForcedModifier> lsTmpView = JsonConvert.DeserializeObject<List<ForcedModifier>>(strforcedModifier);

                // A JSON null or empty array gives an empty list.
                if (lsTmpView == null || lsTmpView.Count == 0)
                {
                    return new List<SubItemViewModel>();
                }

                // Order counts only kept entries: if the second of three entries is skipped, the
                // others get 1 and 2.
                int Order = 1;
                foreach (ForcedModifier modifier in lsTmpView)
                {
                    if (string.IsNullOrEmpty(modifier.SubItemID) == false)
                    {
                        var item = ListItemAll.FirstOrDefault(o => o.ItemID == modifier.SubItemID);
                        if (item != null)
                        {
                            SubItemViewModel subItem = new SubItemViewModel
                            {
                                GroupItemID = ItemParent.GroupItemID,
                                ItemID = ItemParent.ItemID,
                                SubItemID = item.ItemID,
                                ItemName = item.ItemName,
                                LevelID = modifier.LevelID,
                                MaxQty = Convert.ToInt32(modifier.MaxQty),
                                MinQty = Convert.ToInt32(modifier.MinQty),
                                LevelMaxQty = Convert.ToInt32(modifier.LevelMaxQty),
                                LevelMinQty = Convert.ToInt32(modifier.LevelMinQty),
                                JumpWhenMax = Convert.ToBoolean(modifier.JumpWhenMax),
                                QuantityForceModifier = Convert.ToInt32(modifier.MinQty),
                                LevelDescription = modifier.LevelDescription,
                                AllowSkip = !string.IsNullOrEmpty(modifier.AllowSkip) && Convert.ToBoolean(modifier.AllowSkip),
                                Quantity = 0,
                                RegularPrice = item.RegularPrice,
                                ChangePrice = item.ChangePrice,
                                VisibleImageMinus = false,
                                VisibleQuantity = false,
                                PriceInitial = "p",
                                Attribute = "F",
                                Order = Order++,
                                ItemNameModify = item.ItemName,
                                IsModifierCombine = item.IsModifierCombine,
                                IsOverwritePrintModifier = item.IsOverwritePrintModifier
                            };
                            lst.Add(subItem);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error($"ConvertForcedModifierToListSubItem on SalesViewModel", ex);
            }
            return lst;
        }

    }
}
