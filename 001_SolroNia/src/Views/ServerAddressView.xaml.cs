using FormsControls.Base;
using System;
using System.Diagnostics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServerAddressView : ContentPage, IAnimationPage
    {
        public IPageAnimation PageAnimation
        {
            get
            {
                // A new animation object is built on every read; the duration is the enum's
                // default value.
                return new SlidePageAnimation() { Duration = default(AnimationDuration), Subtype = AnimationSubtype.Default };
            }
        }

        public void OnAnimationFinished(bool isPopAnimation)
        {
        }

        public void OnAnimationStarted(bool isPopAnimation)
        {
        }

        public ServerAddressView()
        {
            try
            {
                InitializeComponent();               
            }
            catch (Exception)
            {
                // A failed XAML load only pauses an attached debugger; without one, the exception
                // is swallowed and the page opens with no content.
                Debugger.Break();
            }           
        }

        /// <summary>
        /// Returning true marks the back press as handled, so the hardware back button never leaves
        /// this page; the user can only move on through the page's own controls.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
