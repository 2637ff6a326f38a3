/*
 * Switches the sales screen between two views of the receipt-detail list: items not yet on the
 * receipt and items already on it. It does this by restyling two tab buttons and swapping the list
 * data source's filter predicate. The other handlers record the value a field held when the user
 * focuses it, and drive a custom date picker whose result goes into the model.
 */
using SolroNia.ControlUI;
using SolroNia.Database;
using SolroNia.Model;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels;
using FormsControls.Base;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPicker.XForms;
using Syncfusion.XForms.Buttons;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelectionChangedEventArgs = Syncfusion.SfPicker.XForms.SelectionChangedEventArgs;

namespace SolroNia.Views
{
    public partial class SalesView : ContentPage, IAnimationPage
    {
        #region Event

        /// <summary>
        /// Active tab is shown white on red and the inactive one black on light gray; this tab
        /// lists items whose IsExistsReceipt is false.
        /// </summary>
        private void AddedOrders()
        {
            try
            {
                btnAddedOrders.TextColor = Color.White;
                btnAddedOrders.BackgroundColor = Color.Red;

                btnOrderedAlready.TextColor = Color.Black;
                btnOrderedAlready.BackgroundColor = Color.LightGray;

                // The data source may not be bound yet, so filtering is skipped when it is null.
                if (listViewSaleReceiptDetail.DataSource != null)
                {
                    listViewSaleReceiptDetail.DataSource.Filter = FilterNoExists;
                    listViewSaleReceiptDetail.DataSource.RefreshFilter();
                }

                if (model != null)
                {
                    // Send stays visible if the model flags a list change or any item is not yet
                    // on the receipt; for example, one new item gives true even when
                    // _IsListItemChange is false.
                    model.ButtonSendVisible = model._IsListItemChange || (model.ListSaleReceiptDetails != null && model.ListSaleReceiptDetails.Any(o => !o.IsExistsReceipt));
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("AddedOrders on SalesView", ex);
            }
        }

        private void btnOrderedAlready_Clicked(object sender, EventArgs e)
        {
            // Only raises a flag on the model; the tab switch itself is done by OrderedAlready.
            model.SendAutoFocusOrderedAlready = true;
        }

        private void OrderedAlready()
        {
            try
            {
                btnAddedOrders.TextColor = Color.Black;
                btnAddedOrders.BackgroundColor = Color.LightGray;

                btnOrderedAlready.TextColor = Color.White;
                btnOrderedAlready.BackgroundColor = Color.Red;

                if (listViewSaleReceiptDetail.DataSource != null)
                {
                    // Existing predicates are cleared and refreshed before FilterExists is
                    // assigned, whereas AddedOrders only replaces Filter.
                    listViewSaleReceiptDetail.DataSource.FilterPredicates.Clear();
                    listViewSaleReceiptDetail.DataSource.RefreshFilter();
                    listViewSaleReceiptDetail.DataSource.Filter = FilterExists;
                    listViewSaleReceiptDetail.DataSource.RefreshFilter();
                }

                if (model != null)
                {
                    // Sending is hidden on this tab regardless of pending changes.
                    model.ButtonSendVisible = false;
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("AddedOrders on SalesView", ex);
            }
        }

        /// <summary>
        /// Objects that are not ItemViewModel always pass, so they show under both tabs; items pass
        /// only when IsExistsReceipt equals true.
        /// </summary>
        bool FilterExists(object obj)
        {
            var item = obj as ItemViewModel;

            if (item == null)
            {
                return true;
            }

            if (item.IsExistsReceipt == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Mirror of FilterExists, so together the two filters split ItemViewModel items by
        /// IsExistsReceipt.
        /// </summary>
        bool FilterNoExists(object obj)
        {
            var item = obj as ItemViewModel;

            if (item == null)
            {
                return true;
            }

            if (item.IsExistsReceipt == false)
            {
                return true;
            }

            return false;
        }

        private void ItemNameModify_Focused(object sender, FocusEventArgs e)
        {
            if (model != null)
            {
                // Stores the name before editing, or null when no item is selected.
                model.NameItemBefore = model.SaleReceiptSelectedItem?.ItemNameModify;
            }
        }
        
        private void ItemRegularPriceModify_Focused(object sender, FocusEventArgs e)
        {
            if (model != null)
            {
                // Falls back to zero when no item is selected.
                model.PriceItemBefore = model.SaleReceiptSelectedItem == null ? decimal.Zero : model.SaleReceiptSelectedItem.RegularPriceModify;
            }
        }

        private void ForceModifierItemNameModify_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                // The text is read from the focused Entry itself; any other sender type is
                // ignored.
                var senderControl = sender as Entry;

                if (model != null && senderControl != null)
                {
                    model.NameForceModifierBefore = senderControl.Text;
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                MireTraOderLogger.Error("ForceModifierItemNameModify_Focused() on SalesViewModel", ex);
            }
        }

        private void CustomDatePicker_Clicked(object sender, EventArgs e)
        {
            if (model != null)
            {
                // The model's custom date/time is prepared before the picker's open state is
                // toggled, so a second click closes it.
                model.SetDateTimeCustom();
            }

            DateTimePickerCustom.IsOpen = !DateTimePickerCustom.IsOpen;
        }

        private void CustomDatePicker_OkButtonClicked(object sender, SelectionChangedEventArgs e)
        {
            if (model != null)
            {
                // Only the model's GetDateTimeCustom result is used; the event arguments are
                // ignored.
                model.ReceivedDate = model.GetDateTimeCustom();
            }
        }
        #endregion

    }
}
