/*
 * Captures a customer signature on a payment page and passes it to the view model as a Base64 PNG,
 * either to print a receipt or to finish without one. The action buttons appear only after a
 * non-blank stroke, and the clear and back handlers hide them and empty the pad. Both action
 * buttons run through GetSignaturePad, which is guarded by the view model's busy flag and a
 * double-click check. The hardware back button is ignored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using SolroNia.Utility;
using SolroNia.ViewModels;
using Syncfusion.XForms.Buttons;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Linq;
using FormsControls.Base;
using FFImageLoading.Forms;
using SignaturePad.Forms;

namespace SolroNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Payment_SOrderView : ContentPage, IAnimationPage
    {
        /// <summary>
        /// Set from the BindingContext that the XAML assigns; if it is null, GetSignaturePad
        /// returns without doing anything.
        /// </summary>
        Payment_SOrderViewModel model;

        public IPageAnimation PageAnimation
        {
            get
            {
                // A zero duration makes the page appear without a visible slide.
                return new SlidePageAnimation
                {
                    Duration = AnimationDuration.Zero,
                    Subtype = AnimationSubtype.Default
                };
            }
        }

        public void OnAnimationFinished(bool isPopAnimation)
        {
        }
        public void OnAnimationStarted(bool isPopAnimation)
        {
        }

        public Payment_SOrderView()
        {
            InitializeComponent();
            // Must come after InitializeComponent, because the XAML is what sets the binding
            // context.
            model = this.BindingContext as Payment_SOrderViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
		}
		protected override bool OnBackButtonPressed()
		{
            // Returning true consumes the hardware back press, so it never leaves this page.
            return true;
		}

		async Task GetSignaturePad(bool printReceipt = true)
		{
            if (model == null || model.IsBusy)
            {
                return;
            }
            if (AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }
            try
			{
                // The busy flag is cleared here only when no printer is set or an exception
                // occurs; the print and no-receipt paths leave it set.
                model.IsBusy = true;
                // Get Signature Pad
                using (var streamSignaturePad = await signatureView.GetImageStreamAsync(SignatureImageFormat.Png))
                {
                    byte[] data;
                    // iOS copies the stream into a new MemoryStream, while other platforms cast it
                    // directly; a failed cast is caught below.
                    if (DeviceInfo.Platform == DevicePlatform.iOS)
                    {
                        MemoryStream memoryStream = new MemoryStream();
                        streamSignaturePad.CopyTo(memoryStream);
                        data = memoryStream.ToArray();
                    }
                    else
                    {
                        var androidStream = (MemoryStream)streamSignaturePad;
                        data = androidStream.ToArray();
                    }
                    // The factory wraps the same byte array in a new stream on every call, so the
                    // image can be reloaded.
                    ImageSignaturePad.Source = ImageSource.FromStream(() => new MemoryStream(data));

					streamSignaturePad.Dispose();

					if (printReceipt)
					{
						// Without a configured receipt printer, it warns the user and clears the
						// busy flag so another attempt can be made.
						if (string.IsNullOrEmpty(AppSettings.WorkStation?.Printer1Name))
						{
							model.IsBusy = false;
							model._dialogService.ShowDialog("No printers are assigned. \n Please setup Receipt Printer in Settings",
								"Printing Problem", "OK", Utility.Enum.eMessage.Warning);
							return;
						}
						model.PrintReceipt(Convert.ToBase64String(data));
						return;
					}
					model.NoReceipt(Convert.ToBase64String(data));
				}				
			} 
			catch (Exception ex)
			{
                model.IsBusy = false;
                Utility.Logs.MireTraOderLogger.Error($"GetSignaturePad on PaymentViewView", ex);
			}
		}

		async void NoReceipt_Clicked(object sender, EventArgs e)
		{
			await GetSignaturePad(false);
		}

		async void PrintReceipt_Clicked(object sender, EventArgs e)
		{
			await GetSignaturePad(true);
		}

		private void btnClearSignature_Clicked(object sender, EventArgs e)
		{
			btnClearSignature.IsVisible = false;
			gridPrintReceipt.IsVisible = false;
			gridDoneReCeipt.IsVisible = false;
			signatureView.Clear();
		}

		private void signatureView_StrokeCompleted(object sender, EventArgs e)
		{
			// A blank pad leaves the action buttons hidden.
			if (signatureView.IsBlank)
				return;

			btnClearSignature.IsVisible = true;

			// This setting chooses whether the print-receipt grid or the done grid is shown.
			if (AppSettings.ShowPrintReceiptAfterCC)
			{
				gridPrintReceipt.IsVisible = true;
			}
			else
			{
				gridDoneReCeipt.IsVisible = true;
			}
		}

		private void BackSignaturePad_Tapped(object sender, EventArgs e)
		{
			btnClearSignature.IsVisible = false;
			gridPrintReceipt.IsVisible = false;
			gridDoneReCeipt.IsVisible = false;
			signatureView.Clear();
		}
	}
}
