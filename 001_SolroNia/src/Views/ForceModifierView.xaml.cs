using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;

using SolroNia.Utility.Logs;
using SolroNia.ViewModels;
using FormsControls.Base;

namespace SolroNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForceModifierView : ContentPage, IAnimationPage
    {
        /// <summary>
        /// Taken from the page's binding context in the constructor, so it stays null if that
        /// context is not a ForceModifierViewModel or if loading the XAML throws.
        /// </summary>
        ForceModifierViewModel model;

        public IPageAnimation PageAnimation
        {
            get
            {
                // A new animation object is built on each read, and its zero duration means the
                // slide shows no visible motion.
                return new SlidePageAnimation() { Duration = AnimationDuration.Zero, Subtype = AnimationSubtype.Default };
            }
        }

        public void OnAnimationFinished(bool isPopAnimation)
        {
        }

        public void OnAnimationStarted(bool isPopAnimation)
        {
        }

        public ForceModifierView()
        {
            try
            {
                InitializeComponent();
                // This has to run after InitializeComponent so that a binding context set in the
                // XAML is already in place.
                model = BindingContext as ForceModifierViewModel;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Ctor on ForceModifierView", ex);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (model != null)
            {
                // The handler is attached only while the page is visible and removed in
                // OnDisappearing, so it is never added twice when the page appears again.
                model.PropertyChanged += Model_PropertyChanged;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (model != null)
            {
                model.PropertyChanged -= Model_PropertyChanged;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back button, so it cannot pop this page.
            return true;
        }

        void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // When the quantity popup becomes visible, the entry gets focus on every platform
            // except Android.
            if (e.PropertyName == "PopupQuantityVisible" && model.PopupQuantityVisible && Device.RuntimePlatform != Device.Android)
            {
                txtQuantity.Focus();
            }
        }

        void ListViewForceModifier_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            try
            {
                // Selection changes also fire when items are deselected, so the view model is
                // called only when something was added.
                if (e.AddedItems != null && e.AddedItems.Count > 0)
                {
                    model.ListViewForceModifier_SelectionChanged(sender, e);
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("ListViewForceModifier_SelectionChanged() on ForceModifierView", ex);
            }
        }

        void ListViewForceModifier_SelectionChanging(object sender, ItemSelectionChangingEventArgs e)
        {
            if (model != null && !model.CheckItemLevelMinQty())
            {
                // Cancelling keeps the current selection whenever the view model's item-level
                // minimum-quantity check fails.
                e.Cancel = true;
            }
        }

        void ButtonClear_Clicked(object sender, EventArgs e)
        {
            if (model != null)
            {
                model.QuantitySubItemModifier = string.Empty;
            }
        }

        void TxtQuantity_TextChanged(object sender, TextChangedEventArgs e)
        {
            ButtonClear.IsEnabled = !string.IsNullOrEmpty(txtQuantity.Text);
            // For example, typing "2" enables the button and labels it "X", while an empty box
            // disables it and blanks its label.
            ButtonClear.Text = ButtonClear.IsEnabled ? "X" : string.Empty;
        }
    }
}
