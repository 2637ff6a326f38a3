using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FormsControls.Base;
using SolroNia.ControlUI;
using SolroNia.ViewModels;
using Xamarin.Essentials;
using Acr.UserDialogs;
using System.Diagnostics;
using SolroNia.Helpers;
using SolroNia.YappaCayee;
using SolroNia.Controls;
using Syncfusion.ListView.XForms;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace SolroNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FullServiceView : ContentPage, IAnimationPage
    {
        public FullServiceView()
        {
            // A XAML load failure is logged and swallowed, so the page can still be constructed
            // with missing named elements.
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    Crashes.TrackError(ex);
                }
                else if (Device.RuntimePlatform == Device.iOS)
                {
                    Crashes.TrackError(ex);
                }
                Debug.WriteLine("Oops! Something went wrong!" + ex);
            }
        }
        protected override void OnAppearing()
        {
            try
            {
                Analytics.TrackEvent(GetType().ToString());
                // Analytics runs before the base call, so a tracking failure also skips
                // base.OnAppearing.
                base.OnAppearing();
            }
            catch (Exception ex)
            {
                Analytics.TrackEvent("Error OnAppearing " + GetType().ToString());
                Crashes.TrackError(ex);
            }
        }
        protected override void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();
            }
            catch (Exception ex)
            {
                Analytics.TrackEvent("Error OnDisappearing " + GetType().ToString());
                Crashes.TrackError(ex);
            }
        }
        private void Image_MemoryImage_Tapped(object sender, EventArgs e)
        {
            try
            {
                var item = (DataTemplateContext)(sender as Image).BindingContext;
                var obj = (TransactionsModel)item.DataItem;
                // Clearing the image before hiding the popup leaves nothing shown if it is
                // reopened; the tapped item is cast but not otherwise used, so a wrong binding
                // context throws and lands in the catch.
                popBrokenImageImage = null;
                popBrokenImage.IsVisible = false;
            }
            catch (Exception ex)
            {
                Analytics.TrackEvent("Error Image_MemoryImage_Tapped " + GetType().ToString());
                Crashes.TrackError(ex);
            }
        }
        protected override bool OnBackButtonPressed()
        {
            try
            {
                // A visible image popup swallows the back press (returning true), so back closes
                // nothing and the page stays; only a hidden or absent popup lets normal navigation
                // run.
                if (popBrokenImage != null)
                {
                    if (popBrokenImage.IsVisible)
                    {
                        return true;
                    }
                    else
                    {
                        return base.OnBackButtonPressed();
                    }
                }
                else
                {
                    return base.OnBackButtonPressed();
                }
            }
            catch (Exception e)
            {
                // Any failure while checking the popup falls back to default back navigation
                // rather than trapping the user on the page.
                return base.OnBackButtonPressed();
            }
        }
    }
}
