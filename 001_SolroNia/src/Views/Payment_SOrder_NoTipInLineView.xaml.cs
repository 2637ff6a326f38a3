/*
 * Code-behind for the payment page where the customer signs. Finishing a stroke reveals the clear
 * button and one of two action grids, depending on AppSettings.ShowPrintReceiptAfterCC. Either
 * action captures the pad as PNG, previews it and hands it Base64-encoded to the view model, to
 * print a receipt or finish without one. Clearing hides the controls again and wipes the pad.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using FormsControls.Base;
using SignaturePad.Forms;
using SolroNia.Utility;
using SolroNia.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    /// <summary>
    /// The page of Payment_SOrder_NoTipInLineViewModel (the payment page when the tip is not
    /// taken in line): Payment_SOrderView's markup and signature handling for this view model.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Payment_SOrder_NoTipInLineView : ContentPage, IAnimationPage
    {
        Payment_SOrder_NoTipInLineViewModel model;

        /// <summary>
        /// A zero-duration slide, so the page appears without a visible animation.
        /// </summary>
        public IPageAnimation PageAnimation => new SlidePageAnimation
        {
            Duration = AnimationDuration.Zero,
            Subtype = AnimationSubtype.Default
        };

        public void OnAnimationFinished(bool isPopAnimation)
        {
        }

        public void OnAnimationStarted(bool isPopAnimation)
        {
        }

        public Payment_SOrder_NoTipInLineView()
        {
            InitializeComponent();
            // BindingContext comes from the XAML set up by InitializeComponent. If it is not this
            // view model, model is null and the signature handlers do nothing.
            model = BindingContext as Payment_SOrder_NoTipInLineViewModel;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back button, so the page cannot be left that
            // way.
            return true;
        }

        async Task GetSignaturePad(bool printReceipt = true)
        {
            // A tap while the view model is busy is dropped, so one signature is never submitted
            // twice.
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
                model.IsBusy = true;
                byte[] data;
                // The signature stream is copied into a byte array so it can be used three times:
                // the preview and either receipt call.
                using (var streamSignaturePad = await signatureView.GetImageStreamAsync(SignatureImageFormat.Png))
                {
                    var memoryStream = new MemoryStream();
                    streamSignaturePad.CopyTo(memoryStream);
                    data = memoryStream.ToArray();
                }
                // Each read of the image source opens a fresh MemoryStream over the same bytes.
                ImageSignaturePad.Source = ImageSource.FromStream(() => new MemoryStream(data));
                if (printReceipt)
                {
                    // With no receipt printer configured, IsBusy is released and a warning is
                    // shown; the view model is not called.
                    if (string.IsNullOrEmpty(AppSettings.WorkStation?.Printer1Name))
                    {
                        model.IsBusy = false;
                        await model._dialogService.ShowDialog("No printers are assigned. \n Please setup Receipt Printer in Settings",
                            "Printing Problem", "OK", Utility.Enum.eMessage.Warning);
                        return;
                    }
                    // On this path IsBusy is left set when the view model is called.
                    model.PrintReceipt(Convert.ToBase64String(data));
                    return;
                }
                model.NoReceipt(Convert.ToBase64String(data));
            }
            catch (Exception ex)
            {
                // A failure releases IsBusy and is only logged.
                model.IsBusy = false;
                Utility.Logs.MireTraOderLogger.Error("GetSignaturePad on Payment_SOrder_NoTipInLineView", ex);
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

        void btnClearSignature_Clicked(object sender, EventArgs e)
        {
            BackSignaturePad_Tapped(sender, e);
        }

        void signatureView_StrokeCompleted(object sender, EventArgs e)
        {
            // A completed stroke that leaves the pad blank shows nothing.
            if (signatureView.IsBlank)
            {
                return;
            }
            btnClearSignature.IsVisible = true;
            gridPrintReceipt.IsVisible = AppSettings.ShowPrintReceiptAfterCC;
            gridDoneReCeipt.IsVisible = !AppSettings.ShowPrintReceiptAfterCC;
        }

        /// <summary>
        /// Also runs for the clear button; it hides every action and resets the pad for a new
        /// signature.
        /// </summary>
        void BackSignaturePad_Tapped(object sender, EventArgs e)
        {
            btnClearSignature.IsVisible = false;
            gridPrintReceipt.IsVisible = false;
            gridDoneReCeipt.IsVisible = false;
            signatureView.Clear();
        }
    }
}
