/*
 * Drives a point-of-sale sales page: it builds the list templates, sizes the receipt and basket
 * panels from the page width, and reacts to view-model property changes and receipt-detail
 * collection changes by restyling the total button or scrolling to the affected row. Scroll events
 * on the item list feed a direction flag and footer height, and reaching the end of the list (or
 * pulling to refresh) asks the view model for the next or previous category and scrolls the
 * category list to it. The search box and category selection share a flag so that clearing the
 * text on a category change does not trigger a second filter. Handlers are attached in the
 * constructor and only detached, with the page's controls released, when the view model reports it
 * is being disposed.
 */
using SolroNia.Model;
using SolroNia.Model.Class;
using SolroNia.Model.Class.HubConnection;
using SolroNia.Utility;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels;
using Syncfusion.ListView.XForms;
using Syncfusion.ListView.XForms.Control.Helpers;
using Syncfusion.SfPullToRefresh.XForms;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FormsControls.Base;
using Syncfusion.GridCommon.ScrollAxis;
using Syncfusion.ListView.XForms.Control;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using ScrollToPosition = Syncfusion.ListView.XForms.ScrollToPosition;
using SwipeStartedEventArgs = Syncfusion.ListView.XForms.SwipeStartedEventArgs;

namespace SolroNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalesView : ContentPage, IAnimationPage
    {
        #region Variable/Contructor

        /// <summary>
        /// Item list's visual container; its ScrollRows give the line count and last visible line
        /// used for footer sizing and end-of-list detection.
        /// </summary>
        private VisualContainer visualContainer;
        SalesViewModel model;
        private double CurrentWidthScreen;
        /// <summary>
        /// True when the last scroll moved the vertical offset to a larger value than before; also
        /// forced true once the end of the list is reached, so the next scroll-state event may load
        /// another category.
        /// </summary>
        private bool IsScrollUp;
        /// <summary>
        /// Scroll view inside the item list; its Scrolled event updates ScrollYOld and IsScrollUp.
        /// </summary>
        private ExtendedScrollView SrcollViewItem = null;
        private double ScrollYOld = 0;
        /// <summary>
        /// Set when a category selection clears the search text, so the resulting TextChanged event
        /// is skipped once instead of filtering again.
        /// </summary>
        private bool IsChangeCategory = false;

        public IPageAnimation PageAnimation
        {
            // A new zero-duration slide animation is built on every read, so page transitions
            // appear instantly.
            get
            {
                SlidePageAnimation animation = new SlidePageAnimation();
                animation.Duration = AnimationDuration.Zero;
                animation.Subtype = AnimationSubtype.Default;
                return animation;
            }
        }

        public void OnAnimationFinished(bool isPopAnimation)
        {

        }

        public void OnAnimationStarted(bool isPopAnimation)
        {

        }

        public SalesView()
        {
            try
            {
                // Templates are assigned in code after XAML loads; the receipt-detail template
                // gets this page as its parent value.
                InitializeComponent();

                NavigationPage.SetHasNavigationBar(this, false);
                listViewObject.ItemTemplate = CreateForcedModifierRowTemplate();
                ListViewItem.ItemTemplate = new DataTemplate(CreateMenuItemView);
                ListViewItem.FooterTemplate = CreateFooterTemplate();
                listViewSaleReceiptDetail.ItemTemplate = new DataTemplate(() => new SaleItemTemplate { parentValues = new object[] { this } }.LoadDataTemplate());
                listItemPreHold.ItemTemplate = CreateHoldSendRowTemplate();
                listHoldMinutes.ItemTemplate = CreateHoldMinutesTemplate();

                // The view model comes from the XAML binding context; if it is not a
                // SalesViewModel, model stays null and its property handler is never attached.
                model = BindingContext as SalesViewModel;
                visualContainer = ListViewItem.GetVisualContainer();
                // Each handler is removed before it is added, so running this code again never
                // leaves a handler attached twice.
                visualContainer.ScrollRows.Changed -= ScrollRows_Changed;
                visualContainer.ScrollRows.Changed += ScrollRows_Changed;
                SrcollViewItem = ListViewItem.GetScrollView();

                SrcollViewItem.Scrolled -= SrcollViewItem_Scrolled;
                SrcollViewItem.Scrolled += SrcollViewItem_Scrolled;
                // The pull-to-refresh handler is attached only when ScrollNextCategory is enabled
                // at construction; turning the setting on later has no effect on this page
                // instance.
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
                listViewSaleReceiptDetail.DataSource.SourceCollectionChanged -= DataSource_SourceCollectionChanged;
                listViewSaleReceiptDetail.DataSource.SourceCollectionChanged += DataSource_SourceCollectionChanged;

                AddUnfocusTapGesture();
            }
            catch (Exception ex)
            {
                // Any failure during construction is only logged, so the page may open with some
                // templates or handlers missing.
                MireTraOderLogger.Error("SalesView() ", ex);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // A received date in the past is moved forward to the current time each time the
                // page is shown.
                if (model != null && model.ReceivedDate < DateTime.Now)
                {
                    model.ReceivedDate = DateTime.Now;
                }
                // Subscribed on every appearance and unsubscribed on every disappearance, so
                // broadcasts are handled only while the page is visible.
                MessagingCenter.Subscribe<ClsOnBroadCast>(this, "OnBroadCastMessageForSaleReceipts", OnBroadCastMessageForSaleReceipts);
                Space_SendAndPrint.IsVisible = AppSettings.ShowSendAndPrint;
                btnSendAndPrint.IsVisible = AppSettings.ShowSendAndPrint;
                // Receipt panel gets 40% of the page width minus 2 and the detail panel 50%; for a
                // width of 1000 that is 398 and 500. The forced-modifier tap area matches the
                // receipt panel.
                double ItemWidth = SalesMain.Width / 10 * 4 - 2;
                viewSaleReceipt.WidthRequest = ItemWidth;
                double ItemWidthx5 = SalesMain.Width / 10 * 5;
                viewSaleReceiptDetail.WidthRequest = ItemWidthx5;
                viewTapOutForceModifier.WidthRequest = ItemWidth;
                SetWithBasketTotal();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("OnAppearing() On SalesView", ex);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<ClsOnBroadCast>(this, "OnBroadCastMessageForSaleReceipts");
            // Handlers and controls are released only when the view model is marked for disposal;
            // otherwise everything stays attached so the page can be shown again.
            if (model != null && model.IsDispose)
            {
                //Unsubscrisbes event prevent from memory leak
                visualContainer.ScrollRows.Changed -= ScrollRows_Changed;
                SrcollViewItem.Scrolled -= SrcollViewItem_Scrolled;
                pullToRefresh.Refreshing -= PullToRefresh_Refreshing;
                model.PropertyChanged -= Model_PropertyChanged;
                listViewSaleReceiptDetail.DataSource.SourceCollectionChanged -= DataSource_SourceCollectionChanged;


                // Controls, content, model and binding context are set to null, then a full
                // collection runs twice around waiting for finalizers so objects freed by
                // finalizers are collected as well.
                UnapplyBindings();
                visualContainer = null;
                SrcollViewItem = null;
                pullToRefresh = null;
                listViewCategory = null;
                ListViewItem = null;
                listViewSaleReceiptDetail = null;
                listViewForceModifier = null;
                popupShowExpandMenu = null;
                popupShowItem = null;
                popupShowNumberOfGuest = null;
                viewContentSaleReceipt = null;
                viewTapOutForceModifier = null;
                viewSaleReceipt = null;
                viewSaleReceiptDetail = null;
                SalesMain = null;
                Content = null;
                model = null;
                BindingContext = null;
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect();
            }
        }

        /// <summary>
        /// The open ticket was changed by another workstation: it is loaded again.
        /// </summary>
        private void OnBroadCastMessageForSaleReceipts(ClsOnBroadCast broadCast)
        {
            // The open ticket is the first receipt of the recalled result; every step is
            // null-checked, and an empty ID never matches, so no reload happens when nothing is
            // open.
            string openID = model?.findReceiptFromRecall?.SaleReceipts?.FirstOrDefault()?.SaleReceiptID;
            if (!string.IsNullOrEmpty(openID) && openID == broadCast?.SaleReceiptID)
            {
                model.RefreshTicket(openID);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back button, so it never navigates away from
            // this page.
            return true;
        }

        #endregion

        #region Event

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Property names are compared as literal strings, so renaming a view-model
                // property silently stops these reactions.
                if (e.PropertyName == "TotalQuantityVisible")
                {
                    // With the total quantity shown the total text is larger (30) and bold only
                    // while the receipt panel is visible; otherwise it is 25 and plain.
                    if (model.TotalQuantityVisible)
                    {
                        btnToTalMoney.FontAttributes = model != null && model.SaleReceiptVisible ? FontAttributes.Bold : FontAttributes.None;
                        btnToTalMoney.FontSize = 30;
                    }
                    else
                    {
                        btnToTalMoney.FontAttributes = FontAttributes.None;
                        btnToTalMoney.FontSize = 25;
                    }
                }
                else if (e.PropertyName == "SaleReceiptVisible" || e.PropertyName == "ConfirmTheDishesVisible")
                {
                    SetAgainBasketTotal(model.SaleReceiptVisible);
                }
                else if (e.PropertyName == "SendAutoFocusOrderedAlready" && model.IsCallFromSelfOrder)
                {
                    if (model.SendAutoFocusOrderedAlready)
                    {
                        OrderedAlready();
                    }
                    else
                    {
                        AddedOrders();
                    }
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Model_PropertyChanged On SalesView", ex);
            }
        }

        /// <summary>
        /// Scrolls the receipt-detail list to a row added or replaced in the source;
        /// NewStartingIndex is used as an index into model.ListSaleReceiptDetails, so both
        /// collections are expected to have the same order.
        /// </summary>
        private void DataSource_SourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ItemViewModel temp;
            try
            {
                if (model.ListSaleReceiptDetails != null && model.ListSaleReceiptDetails.Count > 0)
                {
                    if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
                    {
                        if (model.IsCallFromSelfOrder)
                        {
                            temp = model.ListSaleReceiptDetails[e.NewStartingIndex];
                            // On a self-order page, the first newly added item that is not yet on
                            // a saved receipt turns SendAutoFocusOrderedAlready off and stops
                            // here; that property change in turn shows the added-orders view.
                            if (e.Action == NotifyCollectionChangedAction.Add && model.SendAutoFocusOrderedAlready && !temp.IsExistsReceipt)
                            {
                                model.SendAutoFocusOrderedAlready = false;
                                return;
                            }
                            // When some rows are already on a saved receipt, the filter is
                            // refreshed first and the scroll is delayed (100 ms after an add, 200
                            // ms after a replace) so the row exists in the refreshed view before
                            // ScrollTo runs.
                            if (temp != null && model.ListSaleReceiptDetails.Any(o => o.IsExistsReceipt))
                            {
                                if (e.Action == NotifyCollectionChangedAction.Add)
                                {
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        listViewSaleReceiptDetail.DataSource.RefreshFilter();
                                        await Task.Delay(100);
                                        listViewSaleReceiptDetail.ScrollTo(temp, ScrollToPosition.MakeVisible, false);
                                    });
                                    return;
                                }
                                else if (e.Action == NotifyCollectionChangedAction.Replace)
                                {
                                    // A replaced row scrolls only if it is a group row or the last
                                    // row of its group; for example, replacing the middle modifier
                                    // of a three-row group does nothing here.
                                    ItemViewModel lastoflist = model.ListSaleReceiptDetails.LastOrDefault(o => o.GroupItemID == temp.GroupItemID);
                                    if (temp.IsItemGroup || temp == lastoflist)
                                    {
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            listViewSaleReceiptDetail.DataSource.RefreshFilter();
                                            await Task.Delay(200);
                                            listViewSaleReceiptDetail.ScrollTo(temp, ScrollToPosition.MakeVisible, false);
                                        });
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                // With no saved-receipt rows there is no filter refresh, so the
                                // row is scrolled to immediately.
                                listViewSaleReceiptDetail.ScrollTo(temp, ScrollToPosition.MakeVisible, false);
                            }
                        }
                        else
                        {
                            listViewSaleReceiptDetail.ScrollTo(model.ListSaleReceiptDetails[e.NewStartingIndex], ScrollToPosition.MakeVisible, false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DataSource_SourceCollectionChanged On SalesView", ex);
            }
        }

        private void SrcollViewItem_Scrolled(object sender, ScrolledEventArgs e)
        {
            try
            {
                double currentScrollY = e.ScrollY;
                // Compares with the previous offset: going from 120 to 180 sets IsScrollUp to
                // true, and from 180 to 120 sets it to false.
                IsScrollUp = ScrollYOld < currentScrollY;
                ScrollYOld = currentScrollY;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("SrcollViewItem_Scrolled on SalesView", ex);
            }
        }

        /// <summary>
        /// Sets the item list footer height from how many rows exist, so short lists get a taller
        /// footer; for example, with ItemSize 100 and a line count of 3 (one row), a footer under
        /// 600 becomes 350.
        /// </summary>
        private void ScrollRows_Changed(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                if (model == null)
                {
                    return;
                }

                // The checks use line count minus two; each branch rewrites the height only when
                // it is outside the range its branch accepts, which limits repeated property
                // changes.
                if (visualContainer.ScrollRows.LineCount - 2 == 0)
                {
                    if (model.HeightFooterListItems < 800)
                    {
                        model.HeightFooterListItems = ((ListViewItem.ItemSize) * 4) + 50;
                    }
                }
                else if (visualContainer.ScrollRows.LineCount - 2 == 1)
                {
                    if (model.HeightFooterListItems < 600)
                    {
                        model.HeightFooterListItems = ((ListViewItem.ItemSize) * 3) + 50;
                    }
                }
                else if (visualContainer.ScrollRows.LineCount - 2 == 2)
                {
                    if (model.HeightFooterListItems < 400 || model.HeightFooterListItems > 600)
                    {
                        model.HeightFooterListItems = ((ListViewItem.ItemSize) * 2) + 50;
                    }
                }
                else if (visualContainer.ScrollRows.LineCount - 2 == 3)
                {
                    if (model.HeightFooterListItems < 200 || model.HeightFooterListItems > 300)
                    {
                        model.HeightFooterListItems = ListViewItem.ItemSize + 50;
                    }
                }
                else if (visualContainer.ScrollRows.LineCount - 2 == 4)
                {
                    if (model.HeightFooterListItems != 40)
                    {
                        model.HeightFooterListItems = 40;
                    }
                }
                else
                {
                    // With five or more rows a positive footer height is reset to 20; a zero or
                    // negative height is left unchanged.
                    if (model.HeightFooterListItems > 0)
                    {
                        model.HeightFooterListItems = 20;
                    }
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("ScrollRows_Changed on SalesView", ex);
            }
        }

        private void ListViewItem_ScrollStateChanged(object sender, ScrollStateChangedEventArgs e)
        {
            try
            {
                // iOS checks for the next category when scrolling settles to Idle, other platforms
                // when dragging starts.
                switch (e.ScrollState)
                {
                    case ScrollState.Idle:
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            SetSrollChangeCategory();
                        }
                        break;
                    case ScrollState.Dragging:
                        if (Device.RuntimePlatform != Device.iOS)
                        {
                            SetSrollChangeCategory();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("ListViewItem_ScrollStateChanged on SalesView", ex);
            }
        }

        /// <summary>
        /// Loads the next category when the item list is scrolled to its last line and
        /// ScrollNextCategory is on.
        /// </summary>
        private async void SetSrollChangeCategory()
        {
            try
            {
                // If the offset did not grow but the last line is already visible, the flag is set
                // and this call ends, so the next scroll-state event is the one that loads.
                if (!IsScrollUp)
                {
                    if (visualContainer.ScrollRows.LastBodyVisibleLineIndex == visualContainer.ScrollRows.LineCount - 1)
                    {
                        IsScrollUp = true;
                    }
                    return;
                }
                // Skipped while a pull-to-refresh load or another next-category load is still
                // running.
                if (pullToRefresh.IsRefreshing)
                {
                    return;
                }
                if (ListViewItem.IsBusy)
                {
                    return;
                }
                if (AppSettings.ScrollNextCategory && visualContainer.ScrollRows.LastBodyVisibleLineIndex == visualContainer.ScrollRows.LineCount - 1)
                {
                    // The list is marked busy and disabled during the load; the 100 ms delay lets
                    // the busy state render before LoadMoreItems runs on the UI thread.
                    ListViewItem.IsBusy = true;
                    ListViewItem.IsEnabled = false;
                    await Task.Delay(100);
                    // LoadMoreItems returns the index of the category it moved to, or -1 when
                    // there is none, in which case the category list is not scrolled.
                    int categoryindex = model.LoadMoreItems(true);
                    if (categoryindex != -1)
                    {
                        listViewCategory.ScrollTo(model.ListCategory[categoryindex], ScrollToPosition.MakeVisible, true);
                    }
                    ListViewItem.IsEnabled = true;
                    ListViewItem.IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                // On an error, the busy flags are cleared so later scrolls are not blocked.
                // The item list is enabled again as well.
                if (pullToRefresh != null)
                {
                    pullToRefresh.IsRefreshing = false;
                }
                if (ListViewItem != null)
                {
                    ListViewItem.IsBusy = false;
                    ListViewItem.IsEnabled = true;
                }
                MireTraOderLogger.Error("SetSrollChangeCategory on SalesView", ex);
            }
        }

        /// <summary>
        /// Pulling at the top of the item list loads the previous category (LoadMoreItems with
        /// false) unless a next-category load holds the busy flag.
        /// </summary>
        private async void PullToRefresh_Refreshing(object sender, EventArgs e)
        {
            try
            {
                if (ListViewItem.IsBusy)
                {
                    return;
                }
                if (AppSettings.ScrollNextCategory)
                {
                    // IsRefreshing is set explicitly and cleared after the load;
                    // SetSrollChangeCategory checks it to avoid running a load at the same time.
                    pullToRefresh.IsRefreshing = true;
                    await Task.Delay(100);
                    int categoryindex = model.LoadMoreItems(false);
                    if (categoryindex != -1)
                    {
                        listViewCategory.ScrollTo(model.ListCategory[categoryindex], ScrollToPosition.MakeVisible, true);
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
                MireTraOderLogger.Error("PullToRefresh_Refreshing on SalesView", ex);
            }
        }

        private void FilterItemText_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // The text was cleared by a category change, so the reset flag is consumed and no
                // filter runs.
                if (IsChangeCategory)
                {
                    IsChangeCategory = false;
                    return;
                }
                // A null text is treated as empty before it is passed to the view-model filter.
                string str = filterItemText.Text;
                if (str == null)
                {
                    str = string.Empty;
                }
                if (model == null)
                {
                    return;
                }
                model.OnFilterItemTextChanged(str);
                if (ListViewItem == null)
                {
                    return;
                }
                // Automatic load-more is on only with an empty search; while filtering it is
                // turned off, so scrolling does not add unfiltered items.
                if (string.IsNullOrEmpty(str))
                {
                    ListViewItem.LoadMoreOption = LoadMoreOption.Auto;
                }
                else
                {
                    if (ListViewItem.LoadMoreOption != LoadMoreOption.None)
                    {
                        ListViewItem.LoadMoreOption = LoadMoreOption.None;
                    }
                }
                // If filtering left no category selected in the model, the category list's visible
                // selection is cleared to match.
                if (model.CategorySelectedItem == null)
                {
                    listViewCategory.SelectedItems.Clear();
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("FilterItemText_TextChanged on SalesView", ex);
            }
        }

        private void ListViewCategory_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            try
            {
                // Setting IsChangeCategory before clearing the text makes the TextChanged event
                // that follows skip filtering.
                if (!string.IsNullOrEmpty(filterItemText.Text))
                {
                    IsChangeCategory = true;
                    filterItemText.Text = string.Empty;
                }
                ListViewItem.LoadMoreOption = LoadMoreOption.Auto;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("ListViewCategory_SelectionChanged on SalesView", ex);
            }
        }

        #endregion

        #region Pages View


        /// <summary>
        /// The basket total bar is made as wide as the receipt panel, then the buttons inside it
        /// are laid out for the current receipt state.
        /// </summary>
        private void SetWithBasketTotal()
        {
            Basket_TotalMoney.WidthRequest = viewSaleReceipt.WidthRequest;
            if (model != null)
            {
                SetAgainBasketTotal(model.SaleReceiptVisible);
            }
        }


        /// <summary>
        /// Lays out the total bar buttons for receipt shown or hidden; for a bar width of 400, the
        /// total is 275 and bold with the receipt shown, 325 with the receipt hidden and no items,
        /// and 160 with items.
        /// </summary>
        private void SetAgainBasketTotal(bool SaleReceiptVisible)
        {
            try
            {
                // The calling thread is blocked for 10 ms before the widths are read.
                Thread.Sleep(10);
                if (SaleReceiptVisible)
                {
                    btnToTalMoney.WidthRequest = Basket_TotalMoney.WidthRequest - 125;
                    btnToTalMoney.FontAttributes = FontAttributes.Bold;
                }
                else
                {
                    btnToTalMoney.WidthRequest = model != null && (model.ListSaleReceiptDetails == null || model.ListSaleReceiptDetails.Count == 0) ? Basket_TotalMoney.WidthRequest - 75 : Basket_TotalMoney.WidthRequest - 240;
                    btnToTalMoney.FontAttributes = FontAttributes.None;
                }
                // The confirm button shows only while the receipt is hidden and there are detail
                // items, or while the receipt is hidden and model is null.
                btnConfirmOrder.IsVisible = (model == null || (model.ListSaleReceiptDetails != null && model.ListSaleReceiptDetails.Count != 0)) && !SaleReceiptVisible;
                btnShowTotalDetail.IsVisible = SaleReceiptVisible;
                // The quantity button sits 61 down from the top with a right margin of bar width
                // minus 80, e.g. 320 for a width of 400.
                btnTotalQuantity.Margin = new Thickness(0, 61, Basket_TotalMoney.WidthRequest - 80, 0);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("SetAgainBasketTotal() on SalesView", ex);
            }

        }

        /// <summary>
        /// Decides whether a receipt-detail row may be swiped: swiping is cancelled on self-order
        /// pages and for rows that are not group rows.
        /// </summary>
        private void listViewSaleReceiptDetail_SwipeStarted(object sender, SwipeStartedEventArgs e)
        {
            try
            {
                if(model != null && model.IsCallFromSelfOrder)
                {
                    e.Cancel = true;
                }    
                ItemViewModel temp = e.ItemData as ItemViewModel;
                if (temp != null)
                {
                    if (!temp.IsItemGroup)
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        // A group row already on the recalled receipt stays swipeable only if its
                        // matching recalled detail (same group and item ID) has status 1; that
                        // case marks the item list as changed in the model, and any other status
                        // or no match cancels the swipe.
                        if (temp.IsExistsReceipt && model != null && model.findReceiptFromRecall != null && model.findReceiptFromRecall.SaleReceiptDetails != null)
                        {
                            SaleReceiptDetails rcdetail = model.findReceiptFromRecall.SaleReceiptDetails.FirstOrDefault(o => o.GroupID == temp.GroupItemID && o.ItemID == temp.ItemID);
                            if (rcdetail != null && rcdetail.Status == 1)
                            {
                                model._IsListItemChange = true;
                            }
                            else
                            {
                                e.Cancel = true;
                            }
                        }
                    }
                }
            }
            catch { }
        }
        #endregion

        private void btnAddedOrders_Clicked(object sender, EventArgs e)
        {
            // Clearing this flag raises the view-model property handler above, which on self-order
            // pages switches to the added-orders view.
            model.SendAutoFocusOrderedAlready = false;
        }
    }
}
