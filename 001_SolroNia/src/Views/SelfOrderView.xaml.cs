/*
 * Code-behind for a self-order page that builds its list templates in code and wires scroll,
 * pull-to-refresh, view-model and receipt-collection events to the bound SelfOrderViewModel. When
 * the item list is dragged past its last row, or pulled down, the view model loads another
 * category and the category strip scrolls to it. Footer height is tuned to the row count so the
 * last rows can still reach the top. The receipt lists switch between rows already on the receipt
 * and new rows through shared filters. IsScrollUp and IsChangeCategory are one-step flags that
 * pass state between event handlers, and broadcasts are handled only while the page is shown.
 */
using SolroNia.Model;
using SolroNia.Model.Class;
using SolroNia.Model.Class.HubConnection;
using SolroNia.Utility;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels;
using FormsControls.Base;
using Syncfusion.ListView.XForms;
using Syncfusion.ListView.XForms.Control;
using Syncfusion.ListView.XForms.Control.Helpers;
using Syncfusion.SfPullToRefresh.XForms;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using ScrollToPosition = Syncfusion.ListView.XForms.ScrollToPosition;
using SwipeStartedEventArgs = Syncfusion.ListView.XForms.SwipeStartedEventArgs;

namespace SolroNia.Views
{
    public partial class SelfOrderView : ContentPage, IAnimationPage
    {
        /// <summary>
        /// Visual container of ListViewItem, set in the constructor; its ScrollRows give the line
        /// count and last visible index used by the footer sizing and by the category paging.
        /// </summary>
        VisualContainer visualContainer;
        /// <summary>
        /// Taken once from BindingContext in the constructor, so a BindingContext assigned later is
        /// not seen by the handlers.
        /// </summary>
        SelfOrderViewModel model;

        #region IAnimationPage
        /// <summary>
        /// Builds a new short default slide animation on every read.
        /// </summary>
        public IPageAnimation PageAnimation
        {
            get
            {
                var animation = new SlidePageAnimation
                {
                    Duration = AnimationDuration.Short,
                    Subtype = AnimationSubtype.Default
                };
                return animation;
            }
        }
        public void OnAnimationFinished(bool isPopAnimation)
        {
        }

        public void OnAnimationStarted(bool isPopAnimation)
        {

        }
        #endregion

        /// <summary>
        /// Set once in the constructor from DeviceDisplay's main display width, which is in pixels.
        /// </summary>
        double CurrentWidthScreen = 0;
        /// <summary>
        /// True when the latest Scrolled event raised ScrollY, that is, the list moved toward its
        /// end; SetSrollChangeCategory reads it and may also set it.
        /// </summary>
        bool IsScrollUp = false;
        ExtendedScrollView SrcollViewItem = null;
        /// <summary>
        /// ScrollY from the previous Scrolled event, compared with the new one to set IsScrollUp.
        /// </summary>
        double ScrollYOld = 0;
        /// <summary>
        /// One-shot flag: set by the category selection just before it clears the filter text, so
        /// that the TextChanged raised by that clear is skipped and reset.
        /// </summary>
        bool IsChangeCategory = false;

        public SelfOrderView()
        {
            try
            {
                InitializeComponent();
                NavigationPage.SetHasNavigationBar(this, false);
                // The templates built in code.
                listViewCategory.ItemTemplate = new DataTemplate(CreateCategoryRowView);
                ListViewItem.ItemTemplate = new DataTemplate(LoadItemTemplate);
                ListViewItem.LoadMoreTemplate = new DataTemplate(CreateLoadMoreView);
                ListViewItem.FooterTemplate = new DataTemplate(new FooterTemplateLoader { root = this }.LoadDataTemplate);
                listViewSaleReceiptDetail_Exists.ItemTemplate = new DataTemplate(LoadReceiptItemTemplate);
                ItemCollectionListView.ItemTemplate = new DataTemplate(CreateOrderCell);
                // InitializeComponent must already have set BindingContext from the XAML;
                // otherwise model stays null and the property hook below is skipped.
                model = BindingContext as SelfOrderViewModel;
                visualContainer = SfListViewHelper.GetVisualContainer(ListViewItem);
                // Removing the handler before adding it keeps it attached exactly once.
                visualContainer.ScrollRows.Changed -= ScrollRows_Changed;
                visualContainer.ScrollRows.Changed += ScrollRows_Changed;

                SrcollViewItem = SfListViewHelper.GetScrollView(ListViewItem);
                SrcollViewItem.Scrolled -= SrcollViewItem_Scrolled;
                SrcollViewItem.Scrolled += SrcollViewItem_Scrolled;

                // AppSettings.ScrollNextCategory is read only here, so changing it later does not
                // attach or detach the pull handler.
                pullToRefresh.Refreshing -= PullToRefresh_Refreshing;
                if (AppSettings.ScrollNextCategory)
                {
                    pullToRefresh.Refreshing += PullToRefresh_Refreshing;
                }

                CurrentWidthScreen = DeviceDisplay.MainDisplayInfo.Width;
                if (model != null)
                {
                    model.PropertyChanged -= Model_PropertyChanged;
                    model.PropertyChanged += Model_PropertyChanged;
                }
                // New or replaced receipt rows are scrolled into view by
                // DataSource_SourceCollectionChanged.
                listViewSaleReceiptDetail.DataSource.SourceCollectionChanged -= DataSource_SourceCollectionChanged;
                listViewSaleReceiptDetail.DataSource.SourceCollectionChanged += DataSource_SourceCollectionChanged;

            }
            catch (Exception ex)
            {
                // A failure anywhere in setup is only logged; the page is still created, but the
                // hooks after the failing step are missing.
                MireTraOderLogger.Error("SelfOrderView() ", ex);
            }

        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Subscribed only while the page is visible; OnDisappearing removes it, so a hidden
            // page does not reload the receipt.
            MessagingCenter.Subscribe<ClsOnBroadCast>(this, "OnBroadCastMessageForSaleReceipts", OnBroadCastMessageForSaleReceipts);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<ClsOnBroadCast>(this, "OnBroadCastMessageForSaleReceipts");
        }

        /// <summary>
        /// The server says a ticket changed: the kiosk's open ticket is read again.
        /// </summary>
        private void OnBroadCastMessageForSaleReceipts(ClsOnBroadCast broadCast)
        {
            // Any null in the chain makes openID null and the broadcast is ignored. Example: open
            // receipt "A" with a broadcast for "A" reloads; a broadcast for "B" does nothing.
            string openID = model?.findReceiptFromRecall?.SaleReceipts?.FirstOrDefault()?.SaleReceiptID;
            if (!string.IsNullOrEmpty(openID) && openID == broadCast?.SaleReceiptID)
            {
                model.GetAgainSaleReceipt(openID);
            }
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back button, so it never pops this page.
            return true;
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == "TotalQuantityVisible")
                {
                }
                else if (e.PropertyName == "SaleReceiptVisible" || e.PropertyName == "ConfirmTheDishesVisible")
                {
                    // Changing either receipt visibility re-runs the basket total step with the
                    // current SaleReceiptVisible.
                    SetAgainBasketTotal(model.SaleReceiptVisible);
                }
                else if (e.PropertyName == "SendAutoFocusOrderedAlready" && model.IsCallFromSelfOrder)
                {
                    OrderedAlready();
                    AddedOrders();
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Model_PropertyChanged On SelfOrderView", ex);
            }
        }
        private void DataSource_SourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                // NewStartingIndex is applied to model.ListSaleReceiptDetails, so that list must
                // be the source whose changes raise this event.
                if (model.ListSaleReceiptDetails != null && model.ListSaleReceiptDetails.Count > 0)
                {
                    if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
                    {
                        if (model.IsCallFromSelfOrder)
                        {
                            var item = model.ListSaleReceiptDetails[e.NewStartingIndex];
                            if (e.Action == NotifyCollectionChangedAction.Add)
                            {
                                // In "ordered already" mode, adding a row not yet on the receipt
                                // clears the flag and returns without scrolling.
                                if (model.SendAutoFocusOrderedAlready == true)
                                {
                                    if (item.IsExistsReceipt == false)
                                    {
                                        model.SendAutoFocusOrderedAlready = false;
                                        return;
                                    }
                                }
                            }
                            // When some rows are already on the receipt the list is filtered, so
                            // the filter is refreshed and a short wait follows before ScrollTo,
                            // letting the new row appear in the filtered view.
                            if (item != null && model.ListSaleReceiptDetails.Any(o => o.IsExistsReceipt == true))
                            {
                                if (e.Action == NotifyCollectionChangedAction.Add)
                                {
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        listViewSaleReceiptDetail.DataSource.RefreshFilter();
                                        await Task.Delay(100);
                                        listViewSaleReceiptDetail.ScrollTo(item, ScrollToPosition.MakeVisible, false);
                                    });
                                }
                                else if (e.Action == NotifyCollectionChangedAction.Replace)
                                {
                                    // A replaced row scrolls only if it is flagged IsItemGroup or
                                    // is the last row of its group. Example: rows 2, 3 and 4 share
                                    // GroupItemID 7; replacing row 3 (not IsItemGroup) does not
                                    // scroll, replacing row 4 does.
                                    var lastOfGroup = model.ListSaleReceiptDetails.LastOrDefault(o => o.GroupItemID == item.GroupItemID);
                                    if (item.IsItemGroup || item == lastOfGroup)
                                    {
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            listViewSaleReceiptDetail.DataSource.RefreshFilter();
                                            await Task.Delay(200);
                                            listViewSaleReceiptDetail.ScrollTo(item, ScrollToPosition.MakeVisible, false);
                                        });
                                    }
                                }
                            }
                            else
                            {
                                // No row is on the receipt yet, so no filter refresh is needed and
                                // the scroll happens at once on the event's thread.
                                listViewSaleReceiptDetail.ScrollTo(item, ScrollToPosition.MakeVisible, false);
                            }
                        }
                        else
                        {
                            // Outside self-order every added or replaced row is scrolled into view
                            // without filter handling.
                            listViewSaleReceiptDetail.ScrollTo(model.ListSaleReceiptDetails[e.NewStartingIndex], ScrollToPosition.MakeVisible, false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DataSource_SourceCollectionChanged On SelfOrderView", ex);
            }
        }
        private void SrcollViewItem_Scrolled(object sender, ScrolledEventArgs e)
        {
            try
            {
                double ScrollYNew = e.ScrollY;
                // Example: ScrollY 120 then 180 gives true; 180 then 150 gives false; an equal
                // value also gives false.
                IsScrollUp = ScrollYOld < ScrollYNew ? true : false;
                ScrollYOld = ScrollYNew;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("SrcollViewItem_Scrolled on SelfOrderView", ex);
            }
        }
        private void ScrollRows_Changed(object sender, Syncfusion.GridCommon.ScrollAxis.ScrollChangedEventArgs e)
        {
            try
            {
                if (model == null)
                    return;
                // LineCount minus 2 is taken as the row count; fewer rows get a taller footer so
                // the list can still scroll. Example: ItemSize 120 and LineCount 3 give one row,
                // so a footer below 600 becomes 120 * 3 + 50 = 410.
                if (visualContainer.ScrollRows.LineCount - 2 == 0)
                {
                    if (model.HeightFooterListItems < 800)
                        model.HeightFooterListItems = (ListViewItem.ItemSize) * 4 + 50;
                }
                else if (visualContainer.ScrollRows.LineCount - 2 == 1)
                {
                    if (model.HeightFooterListItems < 600)
                        model.HeightFooterListItems = (ListViewItem.ItemSize) * 3 + 50;
                }
                else if (visualContainer.ScrollRows.LineCount - 2 == 2)
                {
                    // The upper bounds in this and the next case pull the height back down when it
                    // was left large by fewer rows.
                    if (model.HeightFooterListItems < 400 || model.HeightFooterListItems > 600)
                        model.HeightFooterListItems = (ListViewItem.ItemSize) * 2 + 50;
                }
                else if (visualContainer.ScrollRows.LineCount - 2 == 3)
                {
                    if (model.HeightFooterListItems < 200 || model.HeightFooterListItems > 300)
                        model.HeightFooterListItems = (ListViewItem.ItemSize) + 50;
                }
                else if (visualContainer.ScrollRows.LineCount - 2 == 4)
                {
                    if (model.HeightFooterListItems != 40)
                        model.HeightFooterListItems = 40;
                }
                else
                {
                    // With five or more rows the footer drops to 20, but a footer already at 0
                    // stays 0.
                    if (model.HeightFooterListItems > 0)
                        model.HeightFooterListItems = 20;
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("ScrollRows_Changed on SelfOrderView", ex);
            }
        }
        private void ListViewItem_ScrollStateChanged(object sender, ScrollStateChangedEventArgs e)
        {
            try
            {
                var scrollState = e.ScrollState;
                switch (scrollState)
                {
                    case ScrollState.Dragging:
                        // Outside iOS the paging check runs when dragging starts; on iOS it runs
                        // once the list comes to rest.
                        if (Device.RuntimePlatform != "iOS")
                        {
                            SetSrollChangeCategory();
                        }
                        break;
                    case ScrollState.Idle:
                        if (Device.RuntimePlatform == "iOS")
                        {
                            SetSrollChangeCategory();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("ListViewItem_ScrollStateChanged on SelfOrderView", ex);
            }
        }
        private async void SetSrollChangeCategory()
        {
            try
            {
                // A check after a backward move only arms the flag: if the last row is visible it
                // sets IsScrollUp, so the next drag or rest can load the next category.
                if (!IsScrollUp)
                {
                    if (visualContainer.ScrollRows.LastBodyVisibleLineIndex == visualContainer.ScrollRows.LineCount - 1)
                    {
                        IsScrollUp = true;
                    }
                    return;
                }
                // Skipped while a pull-to-refresh load is running or ListViewItem is marked busy,
                // so two loads never overlap.
                if (pullToRefresh.IsRefreshing)
                    return;
                if (ListViewItem.IsBusy)
                    return;
                if (AppSettings.ScrollNextCategory && visualContainer.ScrollRows.LastBodyVisibleLineIndex == visualContainer.ScrollRows.LineCount - 1)
                {
                    // The list is marked busy and disabled during the load, which also blocks the
                    // pull handler through its IsBusy guard.
                    ListViewItem.IsBusy = true;
                    ListViewItem.IsEnabled = false;

                    await Task.Delay(100);
                    // LoadMoreItems returns an index into ListCategory for the category to show,
                    // or -1 when the strip should not move.
                    int index = model.LoadMoreItems(true);
                    if (index != -1)
                    {
                        listViewCategory.ScrollTo(model.ListCategory[index], ScrollToPosition.MakeVisible, true);
                    }
                    ListViewItem.IsEnabled = true;
                    ListViewItem.IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                // On failure the refresh and busy flags are cleared so the guards above do not
                // block later paging.
                if (pullToRefresh != null)
                {
                    pullToRefresh.IsRefreshing = false;
                }
                if (ListViewItem != null)
                {
                    ListViewItem.IsBusy = false;
                }
                MireTraOderLogger.Error("SetSrollChangeCategory on SelfOrderView", ex);
            }
        }

        private async void PullToRefresh_Refreshing(object sender, EventArgs e)
        {
            try
            {
                // Does nothing while a scroll-triggered load holds IsBusy.
                if (ListViewItem.IsBusy)
                    return;
                if (AppSettings.ScrollNextCategory)
                {
                    pullToRefresh.IsRefreshing = true;
                    await Task.Delay(100);
                    // Same paging call as the scroll path, but with false instead of true; the
                    // returned index is handled the same way.
                    int index = model.LoadMoreItems(false);
                    if (index != -1)
                    {
                        listViewCategory.ScrollTo(model.ListCategory[index], ScrollToPosition.MakeVisible, true);
                    }

                    pullToRefresh.IsRefreshing = false;
                }
            }
            catch (Exception ex)
            {
                if (pullToRefresh != null)
                {
                    pullToRefresh.IsRefreshing = false;
                }
                if (ListViewItem != null)
                {

                    ListViewItem.IsBusy = false;
                }
                MireTraOderLogger.Error("PullToRefresh_Refreshing on SelfOrderView", ex);
            }
        }

        private void FilterItemText_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Consumes the flag set by ListViewCategory_SelectionChanged, so clearing the text
                // for a new category does not re-filter the items.
                if (IsChangeCategory)
                {
                    IsChangeCategory = false;
                    return;
                }
                var textFilter = filterItemText.Text;
                if (textFilter == null)
                    textFilter = string.Empty;

                if (model == null)
                    return;
                model.OnFilterItemTextChanged(textFilter);

                if (ListViewItem == null)
                    return;

                if (string.IsNullOrEmpty(textFilter))
                {
                    // Empty filter text restores automatic load-more paging; any filter text turns
                    // it off so further items are not appended to the filtered result.
                    ListViewItem.LoadMoreOption = Syncfusion.ListView.XForms.LoadMoreOption.Auto;

                }
                else
                {
                    if (ListViewItem.LoadMoreOption != Syncfusion.ListView.XForms.LoadMoreOption.None)
                    {
                        ListViewItem.LoadMoreOption = Syncfusion.ListView.XForms.LoadMoreOption.None;
                    }
                }
                // If the view model leaves no category selected after filtering, the strip's
                // selection is cleared to match.
                if (model.CategorySelectedItem == null)
                {
                    listViewCategory.SelectedItems.Clear();
                }

            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("FilterItemText_TextChanged on SelfOrderView", ex);
            }
        }

        private void ListViewCategory_SelectionChanged(object sender, Syncfusion.ListView.XForms.ItemSelectionChangedEventArgs e)
        {
            try
            {
                // The flag is set only when the text actually changes; otherwise no TextChanged
                // would come to reset it and the next real edit would be skipped.
                if (!string.IsNullOrEmpty(filterItemText.Text))
                {
                    IsChangeCategory = true;
                    filterItemText.Text = string.Empty;
                }
                ListViewItem.LoadMoreOption = Syncfusion.ListView.XForms.LoadMoreOption.Auto;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("ListViewCategory_SelectionChanged on SelfOrderView", ex);
            }
        }
        /// <summary>
        /// Re-runs the basket total step with the current SaleReceiptVisible value, when a model is
        /// bound.
        /// </summary>
        private void SetWithBasketTotal()
        {
            if (model != null)
            {
                SetAgainBasketTotal(model.SaleReceiptVisible);
            }
        }

        private void SetAgainBasketTotal(bool SaleReceiptVisible)
        {
            try
            {
                // Blocks the calling thread for about 10 ms.
                Thread.Sleep(10);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("SetAgainBasketTotal on SelfOrderView", ex);
            }
        }
        private void listViewSaleReceiptDetail_SwipeStarted(object sender, SwipeStartedEventArgs e)
        {
            try
            {
                // In self-order the swipe is cancelled, though the checks below still run and may
                // set _IsListItemChange.
                if (model != null && model.IsCallFromSelfOrder)
                {
                    e.Cancel = true;
                }

                var item = e.ItemData as ItemViewModel;
                if (item != null)
                {
                    // Only rows flagged IsItemGroup may be swiped; data that is not an
                    // ItemViewModel is left uncancelled.
                    if (item.IsItemGroup == false)
                    {
                        e.Cancel = true;
                        return;
                    }
                    else
                    {
                        if (item.IsExistsReceipt == true)
                        {
                            if (model != null)
                            {
                                if (model.findReceiptFromRecall != null && model.findReceiptFromRecall.SaleReceiptDetails != null)
                                {
                                    // A row already on the receipt is matched to the recalled
                                    // receipt detail by GroupID and ItemID; only a match with
                                    // Status 1 may be swiped, and it marks the list as changed.
                                    var findItemGroup = model.findReceiptFromRecall.SaleReceiptDetails.FirstOrDefault(o => o.GroupID == item.GroupItemID && o.ItemID == item.ItemID);
                                    if (findItemGroup != null && findItemGroup.Status == 1)
                                    {
                                        model._IsListItemChange = true;
                                    }
                                    else
                                    {
                                        // A missing match or any other status cancels the swipe;
                                        // when the recalled receipt or its details are null the
                                        // swipe is left allowed.
                                        e.Cancel = true;
                                    }
                                }


                            }
                        }

                    }
                }
            }
            catch
            {

            }
        }
        private void btnAddedOrders_Clicked(object sender, EventArgs e)
        {
            // Setting the flag raises the property change that re-applies both receipt filters
            // through Model_PropertyChanged.
            model.SendAutoFocusOrderedAlready = false;
        }
        private void AddedOrders()
        {
            try
            {
                if (listViewSaleReceiptDetail.DataSource != null)
                {
                    // The main receipt list shows only rows not yet on the receipt.
                    listViewSaleReceiptDetail.DataSource.Filter = FilterNoExists;
                    listViewSaleReceiptDetail.DataSource.RefreshFilter();
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("AddedOrders on SelfOrderView", ex);
            }
        }
        private void btnOrderedAlready_Clicked(object sender, EventArgs e)
        {
            model.SendAutoFocusOrderedAlready = true;
        }
        private void OrderedAlready()
        {
            try
            {
                if (listViewSaleReceiptDetail_Exists.DataSource != null)
                {
                    // Predicates are cleared first so FilterExists alone decides which rows show
                    // in the existing-rows list.
                    listViewSaleReceiptDetail_Exists.DataSource.FilterPredicates.Clear();
                    listViewSaleReceiptDetail_Exists.DataSource.RefreshFilter();
                    listViewSaleReceiptDetail_Exists.DataSource.Filter = FilterExists;
                    listViewSaleReceiptDetail_Exists.DataSource.RefreshFilter();
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("AddedOrders on SelfOrderView", ex);
            }
        }
        private bool FilterExists(object obj)
        {
            // Objects that are not ItemViewModel always pass; for items, only those on the receipt
            // pass.
            var item = obj as ItemViewModel;
            if (item == null)
                return true;
            else if (item.IsExistsReceipt == true)
                return true;
            else
            {
                return false;
            }
        }
        private bool FilterNoExists(object obj)
        {
            // Mirror of FilterExists: non-item objects pass and items pass only when not on the
            // receipt.
            var item = obj as ItemViewModel;
            if (item == null)
                return true;
            else if (item.IsExistsReceipt == false)
                return true;
            else
            {
                return false;
            }
        }
        private void TicketNote_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (model != null)
                {
                    // Only the first edit made while the editor has focus sets ChangeTicketNote
                    // and updates the send button; text set while unfocused is ignored.
                    if (model.ChangeTicketNote == false && model.FocusTicketNote == true)
                    {
                        model.ChangeTicketNote = true;
                        model.SetVisibleButtonSend();
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Focus state read by TicketNote_TextChanged to tell typing from text set by code.
        /// </summary>
        private void editorTicketNote_Focused(object sender, FocusEventArgs e)
        {
            if (model != null)
            {
                model.FocusTicketNote = true;
            }
        }

        private void editorTicketNote_Unfocused(object sender, FocusEventArgs e)
        {
            // Clearing focus makes later text changes count as set by code.
            if (model != null)
            {
                model.FocusTicketNote = false;
            }
        }
    }
}
