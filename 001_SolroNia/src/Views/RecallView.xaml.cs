/*
 * Each time the page appears it fills its RecallViewModel binding context with the current
 * employee from AppSettings and has it load open receipts. Navigation to it uses an instant slide,
 * and the hardware back button is ignored. Errors are logged, not rethrown.
 */
using SolroNia.Utility;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels;
using FormsControls.Base;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecallView : ContentPage, IAnimationPage
    {
       
        public IPageAnimation PageAnimation
        {
            get
            {
                return new SlidePageAnimation()
                {
                    Duration = AnimationDuration.Zero,
                    Subtype = AnimationSubtype.Default,
                };

            }
        }

        public void OnAnimationFinished(bool isPopAnimation)
        {
            
        }

        public void OnAnimationStarted(bool isPopAnimation)
        {
            
        }
        
        public RecallView()
        {
            try
            {
                // If this throws, the page still exists but may lack its XAML controls.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Ctor on RecallView", ex);
            }
        }

       

        protected override void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                // With a null or other binding context nothing is loaded.
                if (BindingContext is RecallViewModel recallViewModel)
                {
                    recallViewModel.Employee = AppSettings.Employee;
                    // With no employee set, LoginName becomes null instead of throwing.
                    recallViewModel.LoginName = AppSettings.Employee?.EmployeeFirstName;
                    // The open tickets are read again on every appearance, also back from the sale page.
                    recallViewModel.LoadOpenReceipts();
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("OnAppearing on RecallView", ex);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press handled, so the page is not popped.
            return true;
        }
    }
}
