/*
 * Handles the modifier, category paging, item popup, ticket note, open price and table change
 * flows of the self-order screen, all working on the view model's shared lists
 * (ListSaleReceiptDetails, ListItemAll, ListCategory) and current selections. Several flows push
 * another page or popup and then subscribe to a MessagingCenter message, and the callback
 * unsubscribes itself so it runs at most once. Modifier lists are built as SubItemViewModel rows
 * tied to a parent line through its GroupItemID and ItemID, either from a forced-modifier JSON
 * string or from the departments linked to the item. Most methods catch exceptions and log them
 * through MireTraOderLogger instead of rethrowing them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SolroNia.Model;
using SolroNia.Model.Class.FullService;
using SolroNia.Models;
using SolroNia.ObjectStatic;
using SolroNia.Utility;
using SolroNia.Utility.Enum;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels.Base;
using SolroNia.Views;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using EditForceMoidifierModel = SolroNia.Model.CustomObject.EditForceMoidifierModel;
using SubItemViewModel = SolroNia.Model.CustomObject.SubItemViewModel;

namespace SolroNia.ViewModels
{
    public partial class SelfOrderViewModel : ViewModelBase
    {
        #region private method


        /// <summary>
        /// Opens the forced-modifier editor for a grouped line that is not yet on a receipt, then
        /// waits for the editor's "OpenForceModifier" message to apply the result.
        /// </summary>
        private void EditSubForceModifier(object obj)
        {
            try
            {
                // Only a grouped item that does not already exist on a receipt can be edited; any
                // other argument returns without opening anything.
                if (!(obj is ItemViewModel intemModifier) || !intemModifier.IsItemGroup || intemModifier.IsExistsReceipt)
                {
                    return;
                }
                EditForceMoidifierModel editForceMoidifierModel = new EditForceMoidifierModel();
                editForceMoidifierModel.SalesReceiptDetail = intemModifier;
                // The editor gets a separate list built from the current lines rather than the
                // observable collection itself.
                editForceMoidifierModel.ListSalesReceiptDetails = ListSaleReceiptDetails.ToList();
                if (obj == null)
                {
                    return;
                }
                // PushAsync is not awaited, so the subscription below is registered right after
                // navigation starts.
                _navigationService.PushAsync<ForceModifier_SOrderViewModel>(editForceMoidifierModel);
                MessagingCenter.Subscribe(this, "OpenForceModifier", async delegate (ItemViewModel value, bool isCancelSelectForce)
                {
                    // A cancel message only removes the subscription, so the next edit starts from
                    // a clean listener.
                    if (isCancelSelectForce)
                    {
                        MessagingCenter.Unsubscribe<ItemViewModel, bool>(this, "OpenForceModifier");
                        return;
                    }
                    if (value != null)
                    {
                        // IsBusy stays set for at least 500 ms after the modifier line is added,
                        // which keeps the busy indicator visible.
                        IsBusy = true;
                        AddItemForceModifier(value, false);
                        await Task.Delay(500);
                        IsBusy = false;
                    }
                    // Unsubscribing after handling keeps each edit to a single callback, even when
                    // the editor returns a null item.
                    MessagingCenter.Unsubscribe<ItemViewModel, bool>(this, "OpenForceModifier");
                });
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("EditSubForceModifier On SelfOrderViewModel", ex);
            }
        }

        /// <summary>
        /// Hiding the forced-modifier panel also clears the selected receipt line; showing it
        /// leaves the selection as it is.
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
        /// Replaces a line in ListSaleReceiptDetails with the given item, first by reference and
        /// then by matching GroupItemID plus ItemID.
        /// </summary>
        private void UpdateItem(ItemViewModel item)
        {
            try
            {
                var index = ListSaleReceiptDetails.IndexOf(item);
                if (index != -1 && ListSaleReceiptDetails.Count > 1)
                {
                    ListSaleReceiptDetails[index] = item;
                }
                else
                {
                    // The fallback match finds the entry that stands for the same line when the
                    // item is a different instance from the one held in the list.
                    var tmpI = ListSaleReceiptDetails.FirstOrDefault(o => o.GroupItemID == item.GroupItemID && o.ItemID == item.ItemID);
                    index = ListSaleReceiptDetails.IndexOf(tmpI);
                    if (index != -1 && ListSaleReceiptDetails.Count > 1)
                    {
                        ListSaleReceiptDetails[index] = item;
                    }
                    else
                    if (index == -1 && ListSaleReceiptDetails.Count > 1)
                    {
                        // When no matching line exists, the index -1 is logged and the list is not
                        // changed.
                        MireTraOderLogger.Error("UpdateItem in SaleViewModel with Index", index.ToString());
                    }
                };
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("UpdateItem in SaleViewModel", ex);
            }
        }

        private void LoadMoreItemFromCategory(object obj)
        {
            LoadMoreItems(true);

        }

        /// <summary>
        /// Moves CategorySelectedItem one step forward or back and returns the resulting index.
        /// With 5 categories and index 2 selected, a bottom move selects index 3 and returns 3. At
        /// index 4 the selection stays put and 4 is returned. The result is -1 when the selection
        /// is not in the list or an exception occurs.
        /// </summary>
        public int LoadMoreItems(bool IsDirectionBottom)
        {
            try
            {
                var index = ListCategory.IndexOf(CategorySelectedItem);
                if (index != -1)
                {
                    if (IsDirectionBottom)
                    {
                        if (index < (ListCategory.Count - 1))
                        {
                            // The pre-increment changes index before it is returned, so callers
                            // receive the new position.
                            CategorySelectedItem = ListCategory[++index];
                        }
                    }
                    else
                    {
                        if (index > 0)
                        {
                            CategorySelectedItem = ListCategory[--index];
                        }
                    }
                }
                return index;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("LoadMoreItems on SalesViewModel", ex);
            }
            return -1;
        }

        /// <summary>
        /// Builds the label that names the following category, for example "&gt;&gt; Drinks" when
        /// Drinks comes next. It shows "The End" when the last category is selected or the
        /// selection is not in the list.
        /// </summary>
        private void SetNextCategoryName()
        {
            try
            {
                if (ListCategory == null) return;
                var strTemp = "The End";
                var index = ListCategory.IndexOf(CategorySelectedItem);
                if (index != -1)
                {
                    if (index < (ListCategory.Count - 1))
                    {
                        strTemp = ">> " + ListCategory[++index].name;
                    }
                }
                NextCategoryName = strTemp;

            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("SetNextCategoryName on SalesViewModel", ex);
            }
        }

        /// <summary>
        /// Seeds the popup quantity from the item before showing the popup, so plus and minus start
        /// from the item's current quantity.
        /// </summary>
        private void OnClickImageItem(object obj)
        {
            if (!(obj is ItemViewModel item)) return;
            popupShowItem_Quantity = item.Quantity;
            ItemSelectedItem = item;
            popupShowItemVisible = true;
        }

        private void OnCloseImageItem(object obj)
        {
            popupShowItemVisible = false;
        }

        /// <summary>
        /// Close popup
        /// </summary>
        /// <param name="obj"></param>
        private void ClosePopupShowItem(object obj)
        {
            popupShowItemVisible = false;
        }

        /// <summary>
        ///  + quantity for popup
        /// </summary>
        /// <param name="obj"></param>
        private void popupShowItem_PlusQuantity(object obj)
        {
            popupShowItem_Quantity = popupShowItem_Quantity + 1;
        }

        /// <summary>
        /// Opens the ticket-note popup and listens once for the edited note.
        /// </summary>
        private async Task NavigateToTicketNoteAsync()
        {
            // A second tap while a screen is already opening returns at once.
            if(AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }
            // The await finishes when the popup has been pushed, not when it closes, so the note
            // arrives later through the "TicketNote" message.
            await PopupNavigation.PushAsync(new TicketNoteView(TicketNote));

            // update TicketNote
            MessagingCenter.Subscribe<string>(this, "TicketNote", (value) =>
            {
                // The note goes on the receipt when one exists and is always kept in TicketNote.
                // Marking the list as changed and refreshing the send button lets the edited note
                // be sent.
                if(SaleReceipt!=null)
                    SaleReceipt.Comments=value;
                TicketNote = value;
                _IsListItemChange = true;
                SetVisibleButtonSend();
                MessagingCenter.Unsubscribe<string>(this, "TicketNote");
            });
            // The expand menu is closed after the popup opens.
            popupShowExpandMenuVisible = false;
        }
        /// <summary>
        /// Opens the open-price page and, when it returns a non-null Item, adds it as a new line;
        /// the message subscription is removed after one callback.
        /// </summary>
        private async Task NavigateToOpenPriceAsync()
        {
            if (AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }
            await _navigationService.NavigateToAsync<OpenPriceViewModel>();

            MessagingCenter.Subscribe<Item>(this, "OpenPrice", (value) =>
            {
                if (value != null)
                {
                    AddItemOpenPrice(value);
                }
                MessagingCenter.Unsubscribe<Item>(this, "OpenPrice");
            });
        }
        /// <summary>
        /// MinQuantity
        /// </summary>
        /// <param name="obj"></param>
        private void popupShowItem_MinusQuantity(object obj)
        {
            // Quantity cannot go below zero; at 0 the minus tap does nothing.
            if (popupShowItem_Quantity == 0) return;
            popupShowItem_Quantity = popupShowItem_Quantity - 1;
        }

        private void OnConfirmItem(object obj)
        {
            if (ItemSelectedItem == null) return;
            if (_ListSaleReceiptDetails == null)
            {
                _ListSaleReceiptDetails = new ObservableCollection<ItemViewModel>();
            }
            ItemViewModel item = ItemSelectedItem;
            // A line already on a receipt whose quantity has dropped to zero can't be confirmed
            // here, and the user is told to lower it on POS instead.
            if (item.IsExistsReceipt && item.Quantity == 0)
            {
                _dialogService.ShowDialog("Please decrease quantity of item on POS", "Information", "OK", eMessage.Information);
            }
        }

        /// <summary>
        /// Turns a JSON array of ForcedModifier entries into forced sub-items for the given parent
        /// line. Blank or empty input and a null or empty array give an empty list.
        /// </summary>
        private List<SubItemViewModel> ConvertForcedModifierToListSubItem(string strforcedModifier, ItemViewModel ItemParent)
        {
            if (string.IsNullOrEmpty(strforcedModifier))
            {
                return new List<SubItemViewModel>();
            }
            List<SubItemViewModel> result = new List<SubItemViewModel>();
            try
            {
                List<ForcedModifier> list = JsonConvert.DeserializeObject<List<ForcedModifier>>(strforcedModifier);
                if (list == null || list.Count == 0)
                {
                    return new List<SubItemViewModel>();
                }
                ItemViewModel itemViewModel;
                SubItemViewModel subItemViewModel;
                int num = 1;
                foreach (ForcedModifier modifier in list)
                {
                    // Entries with no SubItemID, or whose SubItemID has no match in ListItemAll,
                    // are skipped.
                    if (string.IsNullOrEmpty(modifier.SubItemID))
                    {
                        continue;
                    }
                    itemViewModel = ListItemAll.FirstOrDefault((ItemViewModel o) => o.ItemID == modifier.SubItemID);
                    if (itemViewModel != null)
                    {
                        // Order counts only the rows actually added. With three entries where the
                        // second is unknown, the two rows get Order 1 and 2. The starting
                        // QuantityForceModifier equals MinQty, and Attribute "F" marks the row as
                        // forced.
                        subItemViewModel = new SubItemViewModel
                        {
                            GroupItemID = ItemParent.GroupItemID,
                            ItemID = ItemParent.ItemID,
                            SubItemID = itemViewModel.ItemID,
                            ItemName = itemViewModel.ItemName,
                            LevelID = modifier.LevelID,
                            MaxQty = Convert.ToInt32(modifier.MaxQty),
                            MinQty = Convert.ToInt32(modifier.MinQty),
                            LevelMaxQty = Convert.ToInt32(modifier.LevelMaxQty),
                            LevelMinQty = Convert.ToInt32(modifier.LevelMinQty),
                            JumpWhenMax = Convert.ToBoolean(modifier.JumpWhenMax),
                            QuantityForceModifier = Convert.ToInt32(modifier.MinQty),
                            LevelDescription = modifier.LevelDescription,
                            AllowSkip = !string.IsNullOrEmpty(modifier.AllowSkip) && Convert.ToBoolean(modifier.AllowSkip),
                            Quantity = 0m,
                            RegularPrice = itemViewModel.RegularPrice,
                            ChangePrice = itemViewModel.ChangePrice,
                            VisibleImageMinus = false,
                            VisibleQuantity = false,
                            PriceInitial = "p",
                            Attribute = "F",
                            Order = num++,
                            IsModifierCombine = itemViewModel.IsModifierCombine
                        };
                        result.Add(subItemViewModel);
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                // On a parse or conversion error the rows added before the failure are still
                // returned.
                MireTraOderLogger.Error("ConvertForcedModifierToListSubItem on SalesViewModel", ex);
            }
            return result;
        }

        /// <summary>
        /// Lists every item in each department linked to the parent item as an optional modifier,
        /// all starting at quantity zero with an empty Attribute.
        /// </summary>
        private List<SubItemViewModel> GetModifierForListSubItem(ItemViewModel ItemParent)
        {
            if (ItemParent == null || string.IsNullOrEmpty(ItemParent.ItemID))
            {
                return new List<SubItemViewModel>();
            }
            List<ItemViewModel> list = new List<ItemViewModel>();
            // Each matching department row adds all of that department's items, so two rows for
            // the same department add its items twice.
            foreach (ItemDepartmentModifiers itemDepartment in ObjectStatic.QOrderDBStatic.ListAllItemDepartmentModifiers?.FindAll((ItemDepartmentModifiers o) => o.ItemID == ItemParent.ItemID))
            {
                if (itemDepartment != null)
                {
                    List<ItemViewModel> lstItemByDepartment = ListItemAll.Where((ItemViewModel o) => o.DeptDeptID == itemDepartment.DepartmentID).ToList();
                    if (lstItemByDepartment != null && lstItemByDepartment.Count > 0)
                    {
                        list.AddRange(lstItemByDepartment);
                    }
                }
            }
            if (list == null)
            {
                return new List<SubItemViewModel>();
            }
            // Each row points back to the parent through GroupItemID and ItemID, while SubItemID
            // holds the modifier item's own ID.
            return list.Select((ItemViewModel o) => new SubItemViewModel
            {
                GroupItemID = ItemParent.GroupItemID,
                ItemID = ItemParent.ItemID,
                SubItemID = o.ItemID,
                ItemName = o.ItemName,
                Quantity = 0m,
                ChangePrice = o.ChangePrice,
                RegularPrice = o.RegularPrice,
                VisibleImageMinus = false,
                VisibleQuantity = false,
                PriceInitial = "p",
                Attribute = string.Empty,
                IsModifierCombine = o.IsModifierCombine
            })
                .ToList();
        }
        #endregion 
    
        /// <summary>
        /// Lets the user pick another table on the full-service location page and applies the
        /// returned table when the "ChangeLocation" message arrives.
        /// </summary>
        private async Task ChangeLocationAsync(object obj)
        {
            if(AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }
            // The message subscription is registered on a background thread, while this method
            // goes on to navigate.
            Thread t = new Thread(() =>
            {
                MessagingCenter.Subscribe(this, "ChangeLocation", delegate (TableModel value)
                {
                    TicketName = value?.TableName;
                    TableCurrent = value;
                    // Without a table, both area fees are reset to zero. With a table, the fee
                    // percent comes from the Area matching the table's AreaID, or 0 if no Area
                    // matches.
                    if (TableCurrent == null)
                    {
                        AreaFeePercent = AreaFee = 0;
                    } else
                    {
                        Area areaFee = ObjectStatic.QOrderDBStatic.ListArea.Where((Area o) => o.AreaID == TableCurrent.AreaID).ToList().FirstOrDefault();
                        AreaFeePercent = ((areaFee != null) ? areaFee.AreaFee : 0m);
                    }
                    if (value != null && !string.IsNullOrEmpty(value.NumberOfGuest))
                    {
                        // A guest count that fails to parse becomes 0, and both guest properties
                        // get the same value.
                        int result = 0;
                        int.TryParse(value.NumberOfGuest, out result);
                        NumberOfGuestsValue = (NumberOfGuestsString = result);
                    }
                    // Tax is recomputed after the table changes, because the table decides which
                    // tax setup applies.
                    UpdateTaxFullService();

                    // When the receipt came from a recall, the change is submitted straight away
                    // so the stored receipt moves to the new table.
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
            // The current guest count and table are passed so the location page can open with them
            // preselected.
            _ParamsForSale.NumberOfGuests = this.NumberOfGuestsValue;
            if (TableCurrent != null)
            {
                _ParamsForSale.TableID = TableCurrent.TableID;
            }
            await _navigationService.NavigateToAsync<FullServiceViewModel>(_ParamsForSale);

        }

        /// <summary>
        /// Adds an open-price Item as a new receipt line with quantity 1.
        /// </summary>
        private void AddItemOpenPrice(Item item)
        {
            try
            {
                ItemViewModel itemViewModel = new ItemViewModel();
                itemViewModel.ItemID = item.ItemID;
                // A fresh GUID makes each open-price line its own group, so adding the same item
                // twice gives two lines.
                itemViewModel.GroupItemID = Guid.NewGuid().ToString();
                itemViewModel.ItemNameModify = (itemViewModel.ItemName = item.ItemName);
                itemViewModel.DepartmentID = item.DepartmentID;
                itemViewModel.RegularPrice = item.RegularPrice;
                // For department -2 with ChangePrice set, the entered ItemCost is used as the line
                // price; every other case uses RegularPrice. For example, ItemCost 4.50 gives a
                // line price of 4.50.
                itemViewModel.RegularPriceModify = ((item.DepartmentID == -2) ? (item.ChangePrice ? item.ItemCost : item.RegularPrice) : item.RegularPrice);
                itemViewModel.Taxable = item.Taxable;
                itemViewModel.Quantity = 1m;
                itemViewModel.VisibleImageMinus = true;
                itemViewModel.VisibleQuantity = true;
                itemViewModel.ChangePrice = item.ChangePrice;
                // With quantity 1 the total is the line price less SumDiscountAmount.
                itemViewModel.TotalAmount = itemViewModel.Quantity * itemViewModel.RegularPriceModify - itemViewModel.SumDiscountAmount;
                // A line added while a table is selected uses the full-service tax code. This is
                // set before TotalTax so the tax is computed with the chosen code.
                itemViewModel.TaxCodeID = ((TableCurrent == null) ? itemViewModel.TaxCodeID : itemViewModel.TaxCodeIDFullService);
                itemViewModel.TotalTax = Calculator_TotalTaxForItem(itemViewModel);
                itemViewModel.PriceInitial = "P";
                itemViewModel.IsModifierCombine = item.IsModifierCombine ?? false;
                // The new line is passed to UpdateSaleReceiptDetails with true.
                UpdateSaleReceiptDetails(itemViewModel, true);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("AddItemOpenPrice on SalesViewModel", ex);
            }
        }
    }
}
