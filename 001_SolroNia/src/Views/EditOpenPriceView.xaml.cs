/*
 * Shows a popup for editing an item's open price, bound to a view model built from the given item
 * with two null arguments. When it appears, focus goes to the name entry, and the next button
 * moves focus to the cost entry. The border is resized on each size change, and the back button is
 * swallowed.
 */
using Rg.Plugins.Popup.Pages;
using SolroNia.Model;
using SolroNia.ViewModels;
using System;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditOpenPriceView : PopupPage
    {
        public EditOpenPriceView(Item item)
        {
            InitializeComponent();
            this.BindingContext = new EditOpenPriceViewModel(null, null, item);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            entryItemName.Focus();
        }
        private void SfBorder_SizeChanged(object sender, EventArgs e)
        {
            border.WidthRequest = Application.Current.MainPage.Width * 0.6; //Max size is 60% of all device width
        }

        private void btnNext_Clicked(object sender, EventArgs e)
        {
            entryItemName.Unfocus();
            // Blocks the calling thread for 100 ms between unfocusing the name entry and focusing
            // the cost entry.
            Thread.Sleep(100);
            entryItemCost.Focus();

        }
        protected override bool OnBackButtonPressed()
        {
            return true;    //Prevent the back button
        }
    }
}
