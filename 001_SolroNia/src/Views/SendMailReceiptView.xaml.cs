/*
 * Code-behind for a page with email and phone entries that blocks the hardware back button and
 * clears the view model's email or phone error flag once the matching field gets non-empty text,
 * logging any exception from those handlers instead of throwing.
 */
using SolroNia.Utility;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FormsControls.Base;

namespace SolroNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SendMailReceiptView : ContentPage, IAnimationPage
    {
        SendMailReceiptViewModel model;

        public SendMailReceiptView()
        {
            InitializeComponent();
            // Read after InitializeComponent so a binding context set in XAML is already present;
            // if it is not a SendMailReceiptViewModel, model stays null and both text handlers do
            // nothing.
            model = BindingContext as SendMailReceiptViewModel;
        }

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

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press, so the hardware back button never leaves
            // this page.
            return true;
        }

        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // This only clears the flag; emptying the field again does not set it back.
                if(model!=null&&model.HasErrorEmail&&!string.IsNullOrEmpty(e.NewTextValue))
                {
                    model.HasErrorEmail = false;
                }
            }
            catch(Exception ex)
            {
                MireTraOderLogger.Error("Entry_TextChanged On SendMailReceiptView", ex);
            }
        }

        private void entryPhone_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (model != null && model.HasErrorPhone && !string.IsNullOrEmpty(e.NewTextValue))
                {
                    model.HasErrorPhone = false;
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("entryPhone_TextChanged On SendMailReceiptView", ex);
            }
        }
    }
}
