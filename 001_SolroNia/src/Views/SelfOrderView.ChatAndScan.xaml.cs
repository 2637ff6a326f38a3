/*
 * Code-behind for a self-order page that mixes barcode scanning and a chat panel. The constructor
 * stores and binds the view model, builds the modifiers popup and subscribes to the main
 * navigation page's Popped event, so leaving this page can complete a tendered order. The barcode
 * handlers copy the entry text into the view model's tempUPCvariable before running
 * AddItemsCommand. The chat handlers call the view model's NChat methods and then rebind and
 * scroll the chat list, while the menu handler closes open layers one at a time.
 */
using SolroNia.ViewModels;
using SolroNia.Views.Popups;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.XForms.TextInputLayout;
using System;
using Syncfusion.ListView.XForms;
using Syncfusion.ListView.XForms.Control.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    public partial class SelfOrderView
    {
        /// <summary>
        /// Shared by every handler here; ScanBarcode_Clicked also reaches it through
        /// App.selfOrderView.
        /// </summary>
        ViewModels.SelfOrderViewModel _viewModel;
        AddModifiersPopup popupAddModifiers; 

        public SelfOrderView(ViewModels.SelfOrderViewModel _viewModel)
        {
            InitializeComponent();
            this._viewModel = _viewModel;
          

            this.BindingContext = _viewModel;
             // The popup is built once with the current MenuItem, and its back-reference to this
             // page is set later, in OnAppearing.
             popupAddModifiers = new AddModifiersPopup(_viewModel.MenuItem);
            (App.Current.MainPage as Xamarin.Forms.NavigationPage).Popped += SelfOrderView_Popped;
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
        }



        /// <summary>
        /// Completes the order only when this page is the one popped, the receipt has lines and
        /// balTendered is positive; for example, a receipt with two lines and balTendered of 0
        /// leaves the order as it is.
        /// </summary>
        private void SelfOrderView_Popped(object sender, NavigationEventArgs e)
        {
            if (e.Page == this)
            {
                if (_viewModel != null)
                {
                    if (_viewModel.SelfOrderReceipt.Count > 0)
                    {
                        if (_viewModel.balTendered > 0)
                        {
                            _viewModel.SelfOrder_CompleteOrder();
                        }
                    }


                }
            }
        }

        private void SelfOrderView_Appearing(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.UWP)
            {
                this.Content.IsEnabled = false;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so the popup points back at this page each time the page
            // is shown again.
            if (popupAddModifiers != null)
            {
                popupAddModifiers.SelfOrderView = this;
            }
            AnimationElement = StackLayoutContent;

            // Reset to fully opaque on each appearance.
            StackLayoutContent.Opacity = 1;
            clearNChatValues();
        }
        /// <summary>
        /// Only the first matching branch runs per click: a pending chat-click flag is cleared
        /// first, otherwise a visible overlay is hidden, otherwise the sale list is hidden and the
        /// back arrow replaces the menu arrow.
        /// </summary>
        private void LeftMenu_Clicked(object sender, EventArgs e)
        {
            if (App.isNChatClick == true)
            {

                App.isNChatClick = false;

            }
            else if (FadeGridOverlay.IsVisible == true)
            {
                // Opacity, input transparency and visibility are reset together, undoing what
                // NChatOverlayButton_Clicked sets.
                FadeGridOverlay.Opacity = 0;
                FadeGridOverlay.InputTransparent = true;
                FadeGridOverlay.IsVisible = false;
            }
            else if (SaleOrderList.IsVisible == false || SaleOrderList.IsVisible == true)
            {
                SaleOrderList.IsVisible = false;
                BackArrow.IsVisible = true;
                MenuArrow.IsVisible = false;
                NChatOverlayButton.IsVisible = false;
            }
        }        
        void toggleIsSharedSwitch_Toggled(System.Object sender, Xamarin.Forms.ToggledEventArgs e)
        {
            // The names label is visible exactly when the shared-bill toggle is on.
            if (!ToggleIsSharedBill.IsToggled)
                lblHoldReceiptNames.IsVisible = false;
            else
                lblHoldReceiptNames.IsVisible = true;
        }
        private void ScanBarcode_Clicked(object sender, EventArgs e)
        {


            // Proceeds only when the scanner flag is set, no page is already marked displayed and
            // the barcode entry has focus.
            if (ViewModels.ScanBarcodeViewModel.IS_Scanner_Rendered == true && App.isPageDisplayed == false && entScanbarcode.IsFocused == true)
            {
                if (App.selfOrderView._viewModel.MenuItem.MenuItemCode == 0)
                {
                }
                else
                {
                    // Once set, the guard above fails on later clicks until something clears the
                    // flag.
                    App.isPageDisplayed = true;

                    if (!string.IsNullOrEmpty(entScanbarcode.Text))
                    {
                        _viewModel.tempUPCvariable = entScanbarcode.Text;
                    }
                    else
                    {
                        _viewModel.tempUPCvariable = "";
                    }
                    // The entry is disabled before the command runs, so no further text arrives
                    // while the item is being added.
                    this.entScanbarcode.IsEnabled = false;

                    _viewModel.AddItemsCommand.Execute(null);
                }
            }

        }


        private void entScanbarcode_Search(object sender, EventArgs e)
        {

            // Null text becomes an empty string, but the command still receives the raw text.
            if (entScanbarcode.Text!= null)
                _viewModel.tempUPCvariable = entScanbarcode.Text;
            else
                _viewModel.tempUPCvariable = "";
            _viewModel.AddItemsCommand.Execute(entScanbarcode.Text);
        }

        void Button_Clicked(System.Object sender, System.EventArgs e)
        {
            // Unlike the search handler, the text is copied as is, and the scan panel is hidden
            // before adding.
            _viewModel.tempUPCvariable = entScanbarcode.Text;
            ScanBarcode.IsVisible = false;
            _viewModel.AddItemsCommand.Execute(entScanbarcode.Text);
        }

        void SaleOrderList_BindingContextChanged(System.Object sender, System.EventArgs e)
        {
            
            clearNChatValues();
        }

        void SaleOrderList_ItemTapped(System.Object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            Console.WriteLine("Scroll to end off self order");

        }

        void Entry_Message_Completed(System.Object sender, System.EventArgs e)
        {
            Send();
        }
        void SendClicked(System.Object sender, System.EventArgs e)
        {
            Send();
        }

        void Send()
        {
            // Does nothing when the message is null or empty.
            if (!string.IsNullOrEmpty(_viewModel.NChtMessage))
            {
                clearNChatValues();
                NChatListView.BeginRefresh();
                _viewModel.NChatSend();
                NChatListView.EndRefresh();
                // The index is taken from the bound collection after sending and before rebinding;
                // with 5 messages it is 4, the newest one.
                int val = (NChatListView.ItemsSource as System.Collections.ObjectModel.ObservableCollection<SolroNia.Models.NChat>).Count - 1;
                NChatListView.ItemsSource = GetNChat();
                NChatListView.ScrollTo(val);
            }
        }
        void NChatOverlayButton_Clicked(System.Object sender, System.EventArgs e)
        {
            // A half-opaque overlay that captures touches; LeftMenu_Clicked hides it again.
            FadeGridOverlay.Opacity = 0.5;
            FadeGridOverlay.InputTransparent = false;
            FadeGridOverlay.IsVisible = true;
            NChatListView.ItemsSource = GetNChat();
            NChatListView.ScrollTo((NChatListView.ItemsSource as System.Collections.ObjectModel.ObservableCollection<SolroNia.Models.NChat>).Count - 1);
        }
        public System.Collections.ObjectModel.ObservableCollection<SolroNia.Models.NChat> GetNChat()
        {
            return _viewModel.GetNChat();
        }

        void clearNChatValues()
        {
            if (_viewModel.GetNChat().Count < 0)
            {
                AccountmanagerChatLable.Text = "";
                NchatImage.Source = null;
                WelcomeChat.Text = "";
            }
        }
    }
}
