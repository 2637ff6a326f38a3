/*
 * Code-behind for a page that edits modifier quantities. The constructor builds the page, sets the
 * level list's cell template and keeps the view model taken from the binding context. It watches
 * that model's PropertyChanged so the quantity box gets focus when the quantity popup opens. Text
 * and value events from the controls update the clear button or are passed to the model.
 */
using System;
using System.ComponentModel;
using SolroNia.Models;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels;
using Syncfusion.SfNumericTextBox.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;

namespace SolroNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForceModifier_SOrderView : ContentPage, FormsControls.Base.IAnimationPage
    {
		/// <summary>
		/// Set once in the constructor; stays null when the binding context is not this view model
		/// type.
		/// </summary>
		ViewModels.ForceModifier_SOrderViewModel model;
		public FormsControls.Base.IPageAnimation PageAnimation
		{
			get
			{
				// Each read of the property builds a new slide animation.
				return new FormsControls.Base.SlidePageAnimation()
				{
					Duration = FormsControls.Base.AnimationDuration.Default,
					Subtype = FormsControls.Base.AnimationSubtype.Default,
				};
			}
		}
		public void OnAnimationFinished(bool isPopAnimation)
		{

		}
		public void OnAnimationStarted(bool isPopAnimation)
		{

		}
		public ForceModifier_SOrderView()
		{
			try
			{
				InitializeComponent();
				listViewLevel.ItemTemplate = new DataTemplate(CreateModifierLevelCell);
				// Read after InitializeComponent, so a context assigned in the XAML is found;
				// later changes to BindingContext are not tracked.
				this.model = this.BindingContext as ViewModels.ForceModifier_SOrderViewModel;
				if (model != null)
				{
					model.PropertyChanged += Model_PropertyChanged;
				}
			}
			catch (Exception ex)
			{
				// Errors are logged and not rethrown, so the page still gets built, possibly with
				// a null model.
				MireTraOderLogger.Error("Ctor on ForceModifier_SOrderView", ex);
			}
		}
		protected override void OnAppearing()
		{
			base.OnAppearing();
		}
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
		}

		// 进行与物理后退键相一致的操作
		protected override bool OnBackButtonPressed()
		{
			// Returning true marks the press as handled, so the page stays open.
			return true;// 无效
		}
		private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
            if (e.PropertyName == nameof(ViewModels.ForceModifier_SOrderViewModel.PopupQuantityVisible))
            {
                // Focus is set only when the popup turns visible and only on platforms other than
                // Android; hiding the popup does nothing here.
                if (model.PopupQuantityVisible && Xamarin.Forms.Device.RuntimePlatform != Xamarin.Forms.Device.Android)
                {
                    this.txtQuantity.Focus();
                }
            }
		}

        private void ButtonClear_Clicked(object sender, EventArgs e)
        {
            this.model.QuantitySubItemModifier = string.Empty;
        }

        private void TxtQuantity_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.ButtonClear.IsEnabled = string.IsNullOrEmpty(this.txtQuantity.Text) == false;
            // With empty text the button is disabled and blank; otherwise it shows "X".
            this.ButtonClear.Text = this.ButtonClear.IsEnabled == true ? "X" : string.Empty;
        }

        private void TextBox_Quantity_Item_ValueChanged(object sender, ValueEventArgs e)
        {
            if (this.model != null)
            {
                // Each value change calls the model with a null argument; nothing happens while
                // the model is null.
                this.model.ItemQuantityChange(null);
            }
        }
    }
}
