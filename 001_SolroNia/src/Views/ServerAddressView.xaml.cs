/*
 * Code-behind for a Xamarin.Forms page that builds its compiled XAML layout and joins
 * FormsControls page animation, which reads PageAnimation for a slide transition and calls the
 * start and finish hooks, both empty here.
 */
using FormsControls.Base;
using System;
using System.Diagnostics;
using SolroNia.Utility.Logs;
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
                // Each read builds a new slide animation with default duration and subtype.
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
            catch (Exception ex)
            {
                // An exception from building the layout is logged and not rethrown, so
                // construction still completes.
                MireTraOderLogger.Error("Ctor on ServerAddressView", ex);
            }           
        }
    }
}
