/*
 * Captures a signature from the pad on the page and passes it, as a Base64-encoded PNG, to the
 * view model's receipt or no-receipt action. Both buttons go through one private method. That
 * method returns early if the view model is missing, already busy, or a double tap is detected,
 * and only then reads the pad. The view model is taken from the XAML binding context once, in the
 * constructor.
 */
using FormsControls.Base;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolroNia.Utility.Logs;
using SolroNia.Utility;
using SolroNia.ViewModels;
using SignaturePad.Forms;

namespace SolroNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentView : ContentPage, IAnimationPage
    {
        /// <summary>
        /// Stays null if the binding context is not a PaymentViewModel, and then both buttons do
        /// nothing.
        /// </summary>
        PaymentViewModel model;
        public IPageAnimation PageAnimation
        {
            get
            {
                // A new slide animation with no duration is built on each read, so the page
                // appears without a visible transition.
                var animation = new SlidePageAnimation();
                animation.Duration = AnimationDuration.NoTime;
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


        public PaymentView()
        {
            InitializeComponent();
            model = BindingContext as PaymentViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the hardware back press as handled, so it does not navigate
            // back.
            return true;
        }

        private async Task GetSignaturePad(bool printReceipt=true)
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
                // IsBusy is set before the await, so a second tap during capture returns early. It
                // is cleared here only in the catch.
                model.IsBusy = true;
                byte[] FileByteImage;
                var image = await signatureView.GetImageStreamAsync(SignatureImageFormat.Png);
                // On iOS the stream is copied into a new MemoryStream. Elsewhere it is cast
                // directly, and a cast failure lands in the catch below.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    MemoryStream memStream = new MemoryStream();
                    image.CopyTo(memStream);
                    FileByteImage = memStream.ToArray();
                }
                else
                {
                    FileByteImage = ((MemoryStream)image).ToArray();
                }
                if (printReceipt)
                {
                    model.PrintReceipt(Convert.ToBase64String(FileByteImage));
                }
                else
                {
                    model.NoReceipt(Convert.ToBase64String(FileByteImage));
                }
                                
            }
            catch (Exception ex)
            {
                // Clearing the flag lets the user try again after an error.
                model.IsBusy = false;
                MireTraOderLogger.Error("GetSignaturePad on PaymentViewView", ex);
            }
        }

        /// <summary>
        /// Exceptions from the capture step are caught inside GetSignaturePad, so none escape this
        /// async void handler from there.
        /// </summary>
        private async void NoReceipt_Clicked(object sender, EventArgs e)
        {
            await GetSignaturePad(false);
        }
        
        private async void PrintReceipt_Clicked(object sender, EventArgs e)
        {
            await GetSignaturePad(true);
        }
    }
}
