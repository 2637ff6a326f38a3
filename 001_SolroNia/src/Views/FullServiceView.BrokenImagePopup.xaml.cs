/*
 * Handles a tap on an image in a list row by clearing the popup's image reference and hiding the
 * popup, reporting any failure to App Center.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FormsControls.Base;
using SolroNia.ViewModels;
using Xamarin.Essentials;
using System.Diagnostics;
using Syncfusion.ListView.XForms;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace SolroNia.Views
{
    public partial class FullServiceView : ContentPage, IAnimationPage
    {
        private void Image_MemoryImage_Tapped(object sender, EventArgs e)
        {
            try
            {
                // A non-Image sender or a row item of another type throws here and goes to the
                // catch block.
                var item = (DataTemplateContext)(sender as Image).BindingContext;
                var obj = (TransactionsModel)item.DataItem;
                popBrokenImageImage = null;
                popBrokenImage.IsVisible = false;
            }
            catch (Exception ex)
            {
                // The event name carries the runtime page type.
                Analytics.TrackEvent("Error Image_MemoryImage_Tapped " + GetType().ToString());
                Crashes.TrackError(ex);
            }
        }
    }
}
