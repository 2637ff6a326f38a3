/*
 * Builds the batch settlement page's mobile toolbar and a data template for total cells. The
 * constructor sets the title and loads the XAML. On mobile devices it then adds toolbar items
 * whose commands come from the BatchSettlementViewModel held in BindingContext: back, save, email,
 * two confirmation items, close, and two items that open a cash key tip popup in add or subtract
 * mode. When either popup disappears, the view model's RefreshDataCommand runs so the page reloads
 * its data. The total template builds buttons that send taps to the page's AddTipTotalCommand,
 * passing the row item.
 */
using SolroNia.Converters;
using SolroNia.Models;
using SolroNia.Resources;
using SolroNia.Utility;
using SolroNia.ViewModels;
using FormsControls.Base;
using Syncfusion.XForms.Buttons;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    public partial class BatchSettelmentView : ContentPage, IAnimationPage
    {
        #region Constructor
        public BatchSettelmentView()
        {
            // The title is set before InitializeComponent, so the page has its localized title
            // even before the XAML loads.
            this.Title = AppResources.BatchSettlement;
            InitializeComponent();

            // Toolbar items are added only on mobile devices, so other devices get no items from
            // this constructor.
            if (App.IsMobileDevice) // Only for mobile
            {
                // Each command is read from BindingContext once, here. InitializeComponent must
                // already have set a BatchSettlementViewModel. Otherwise the `as` cast yields null
                // and reading the command throws NullReferenceException. A later BindingContext
                // change does not rebind these items.
                BatchSettelmentPage.ToolbarItems.Add(new ToolbarItem
                {
                    Icon = "ic_arrow_back",
                    Order = ToolbarItemOrder.Primary,
                    Self = 0,
                    Text = AppResources.Back,
                    Priority = -2,
                    Command = (BindingContext as BatchSettlementViewModel).BackCommand
                }) ;
                BatchSettelmentPage.ToolbarItems.Add(new ToolbarItem
                {
                    Icon = "ic_settlement",
                    Order = ToolbarItemOrder.Primary,
                    Self = 0,
                    Text = AppResources.Save,
                    Priority = 3,
                    Command = (BindingContext as BatchSettlementViewModel).SettelmentCommand
                });
                BatchSettelmentPage.ToolbarItems.Add(new ToolbarItem
                {
                    Icon = "ic_settelment_email",
                    Order = ToolbarItemOrder.Primary,
                    Self = 0,
                    Text = AppResources.Email,
                    Priority = 1,
                    Command = (BindingContext as BatchSettlementViewModel).EmailCommand
                });
                BatchSettelmentPage.ToolbarItems.Add(new ToolbarItem
                {
                    Icon = "ic_settelment_email.png",
                    Order = ToolbarItemOrder.Primary,
                    Self = 0,
                    Text = Constants.CONFIRMED_LOCAL ,
                    Priority = 0,
                    Command = (BindingContext as BatchSettlementViewModel).ConfirmLocalCommand
                });
                BatchSettelmentPage.ToolbarItems.Add(new ToolbarItem
                {
                    Icon = "ic_settelment_email.png",
                    Order = ToolbarItemOrder.Primary,
                    Self = 0,
                    Text = Constants.CONFIRMED_FROM_ODOO,
                    Priority = 0,
                    Command = (BindingContext as BatchSettlementViewModel).ConfirmFromODOOCommand
                });
                BatchSettelmentPage.ToolbarItems.Add(new ToolbarItem
                {
                    Icon = "ic_settelment_close",
                    Order = ToolbarItemOrder.Primary,
                    Self = 0,
                    Text = AppResources.Close,
                    Priority = 4,
                    Command = (BindingContext as BatchSettlementViewModel).CloseCommand
                });
                BatchSettelmentPage.ToolbarItems.Add(new ToolbarItem
                {
                    Icon = "ic_checkin.png",
                    Order = ToolbarItemOrder.Primary,
                    Self = 0,
                    Text = Constants.ADD_CASH_KEY_TIP,
                    Priority = 0,
                    Command = new Command(async () => {
                        // BindingContext is checked when the item is tapped, not at construction,
                        // so a tap while no context is set does nothing.
                        if (BindingContext != null)
                        {
                            // The popup gets two view models: the one held by the parent
                            // MasterPage and this page's own.
                            var popup = new CashKeyTipSettelmentTypePopup((Parent as MasterPage).BindingContext as MasterPageDetailViewModel, BindingContext as BatchSettlementViewModel, Constants.ADD_CASH_KEY_TIP);
                            // Refreshing on Disappearing means totals changed in the popup show up
                            // once it closes, whether the user saved or dismissed it.
                            popup.Disappearing += delegate
                            {
                                (BindingContext as BatchSettlementViewModel).RefreshDataCommand.Execute(null);
                            };
                            // PushAsync is not awaited, so the command returns as soon as the push
                            // starts.
                            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);
                        }
                    })
                });
                BatchSettelmentPage.ToolbarItems.Add(new ToolbarItem
                {
                    Icon = "ic_checkout.png",
                    Order = ToolbarItemOrder.Primary,
                    Self = 0,
                    Text = Constants.SUBTRACT_CASH_KEY_TIP,
                    Priority = 0,
                    Command = new Command(async () => {
                        if (BindingContext != null)
                        {
                            var popup = new CashKeyTipSettelmentTypePopup((Parent as MasterPage).BindingContext as MasterPageDetailViewModel, BindingContext as BatchSettlementViewModel, Constants.SUBTRACT_CASH_KEY_TIP);
                            popup.Disappearing += delegate
                            {
                                (BindingContext as BatchSettlementViewModel).RefreshDataCommand.Execute(null);
                            };
                            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);
                        }
                    })
                });
            } 
        }
        #endregion

        #region Methods
        public void ReleaseResources()
        {
        }

        /// <summary>
        /// Each button the template creates has the row item as its BindingContext. So the command
        /// binding sets BatchSettelmentPage as its source explicitly to reach the page's view model
        /// rather than the row.
        /// </summary>
        private DataTemplate CreateTotalTemplate()
        {
            return new DataTemplate(() =>
            {
                var totalText = new SfButton();
                totalText.SetBinding(SfButton.CommandProperty, new Binding("BindingContext.AddTipTotalCommand", source: BatchSettelmentPage));
                // Binding "." passes the whole row item as the command parameter.
                totalText.SetBinding(SfButton.CommandParameterProperty, new Binding("."));
                // The "{0:C}" format shows Total as currency in the current culture. For example,
                // 12.5 shows as "$12.50" under en-US.
                totalText.SetBinding(SfButton.TextProperty, new Binding("Total", stringFormat: "{0:C}"));
                // iOS gets a smaller font (16 against 18) and an even 0.5 margin. Other platforms
                // get only a 3-unit bottom margin.
                totalText.FontSize = Device.RuntimePlatform == Device.iOS ? 16 : 18;
                totalText.Margin = Device.RuntimePlatform == Device.iOS ? new Thickness(0.5) : new Thickness(0, 0, 0, 3);
                totalText.VerticalOptions = LayoutOptions.Center;
                totalText.HorizontalOptions = LayoutOptions.Fill;
                totalText.FontAttributes = FontAttributes.Bold;
                // Both colour bindings pass the whole row item to their converters, so colours can
                // depend on any of its fields, not just Total.
                totalText.SetBinding(SfButton.TextColorProperty, new Binding(".") { Converter = new CellStyle_FontColor_BatchSettelment_Converter() });
                totalText.SetBinding(SfButton.BackgroundColorProperty, new Binding(".") { Converter = new CellStyle_BackgroundColor_BatchSettelment_Converter() });
                return totalText;
            });
        }
        #endregion
    }
}
