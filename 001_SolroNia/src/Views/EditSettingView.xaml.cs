/*
 * Shows a popup for editing one labelled setting, bound to an EditSettingViewModel created with
 * two null leading arguments. When it appears, it focuses the single-line entry or the multi-line
 * editor depending on the input type, and it swallows the hardware back button.
 */
using SolroNia.Models;
using SolroNia.ViewModels;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EditSettingView : PopupPage
	{
        private string InputType;

		public EditSettingView (string label, string value, string inputType)
		{
			InitializeComponent ();
            this.BindingContext = new EditSettingViewModel(null, null, label, value, inputType);
            this.InputType = inputType;
        }
        protected override void OnAppearing()
        {
            // Only an exact match with INPUT's name picks the entry; any other string focuses the
            // editor.
            if (InputType.Equals(ElementType.INPUT.ToString()))
            {
                entry.Focus();
            }
            else
            {
                editor.Focus();
            }
            base.OnAppearing();
        }

        protected override bool OnBackButtonPressed()
        {
            //Prevent Hardware Back Button
            return true;
        }
	}
}
