/*
 * Shows a page that switches between two view-model flags, IsGetPOSServer and IsEnterPOSServer,
 * which the two click handlers always set to opposite values, and it moves input focus to match.
 * It also gives a short slide animation for navigation and swallows the back button.
 */
using SolroNia.ViewModels;
using FormsControls.Base;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnterIpAddressView : ContentPage, IAnimationPage
    {
        EnterIpAddressViewModel model;

        public EnterIpAddressView()
        {
            InitializeComponent();
            // Read after InitializeComponent so a binding context set in the XAML is already in
            // place; the as-cast leaves model null for any other type.
            model = this.BindingContext as EnterIpAddressViewModel;                        
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        public IPageAnimation PageAnimation
        {
            get
            {
                // Builds a new animation object on each read.
                return new SlidePageAnimation()
                {
                    Duration = AnimationDuration.Short,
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

        public void BackInstruction_Clicked(object sender, EventArgs e)
        {
            model.IsEnterPOSServer = false;
            model.IsGetPOSServer = true;

            // Drops focus from the address field when leaving entry.
            AddressInput.Unfocus();
        }

        public void SkipInstruction_Clicked(object sender, EventArgs e)
        {
            model.IsGetPOSServer = false;
            model.IsEnterPOSServer = true;

            // Focuses the field once entry mode is on.
            AddressInput.Focus();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the page is not popped.
            return true;
        }
    }
}
