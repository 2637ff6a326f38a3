using System;
using SolroNia.ViewModels;
using SolroNia.Utility.Logs;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TicketNoteView : PopupPage
    {
        public TicketNoteView()
        {
            try
            {
                InitializeComponent();
                this.BindingContext = new TicketNoteViewModel(null, null);
            }
            catch (Exception ex)
            {
                // Exceptions from XAML loading or view model setup are logged and swallowed, so
                // the popup can still open without a working binding context.
                MireTraOderLogger.Error("TicketNoteView on TicketNoteView", ex);
            }
           
        }

        public TicketNoteView(string TicketNote)
        {
            try
            {
                InitializeComponent();
                // The note is assigned after the view model becomes the binding context, replacing
                // whatever note it started with.
                this.BindingContext = new TicketNoteViewModel(null, null);
                (BindingContext as TicketNoteViewModel).TiketNote = TicketNote;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("TicketNoteView on TicketNoteView", ex);
            }
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Focus comes first so the entry is active when the selection below is applied.
            entryTicketNote.Focus();
            // Selecting the whole existing note lets typing replace it; the guard skips a null or
            // empty note.
            if (!String.IsNullOrEmpty(entryTicketNote.Text))
            {
                entryTicketNote.SelectionLength = entryTicketNote.Text.Length;
            }
        }
        /// <summary>
        /// Returning true marks the hardware back press as handled, so back does not close this
        /// popup.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return  true;
        }
    }
}
