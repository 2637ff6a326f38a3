using System;
using SolroNia.Models;
using SolroNia.Utility;
using FormsControls.Base;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels;
using Syncfusion.ListView.XForms;
using Syncfusion.ListView.XForms.Control.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingView : ContentPage, IAnimationPage
    {
        /// <summary>
        /// Set from BindingContext in the constructor and cleared in OnDisappearing; once cleared,
        /// Entry_Clicked no longer changes focus.
        /// </summary>
        SettingViewModel settingViewModel;
        /// <summary>
        /// The search bar that last raised OnFilterTextChanged; FilterContacts reads its current
        /// text for every row.
        /// </summary>
        SearchBar searchBar;
        /// <summary>
        /// Each read builds a new slide animation with default duration and subtype.
        /// </summary>
        public IPageAnimation PageAnimation =>

            new SlidePageAnimation
            {
                Duration = default(AnimationDuration),
                Subtype = default(AnimationSubtype)
            };

        public void OnAnimationFinished(bool isPopAnimation)
        {

        }

        public void OnAnimationStarted(bool isPopAnimation)
        {

        }
        /// <summary>
        /// Any exception thrown while building the page is logged rather than rethrown, so a
        /// failing step skips every step after it but the page is still created.
        /// </summary>
        public SettingView()
        {
            try
            {
                InitializeComponent();
                // When the XAML sets no view model (no AutoWire on its root), it is resolved from
                // the container here.
                if (BindingContext == null)
                {
                    ViewModelLocator.SetAutoWireViewModel(this, true);
                }
                SettingPage = this;
                // The lists of the panels take the templates written in code.
                listViewDropdown.ItemTemplate = new DataTemplate(() => new SettingLabelItemTemplate { root = this, parentValues = new object[] { this } }.LoadDataTemplate());
                listViewPrinters.ItemTemplate = new DataTemplate(() => new PrinterItemTemplate { parentValues = new object[] { listViewPrinters, this } }.LoadDataTemplate());
                listViewTables.ItemTemplate = CreateTableTemplate();
                listViewTerminals.HeaderTemplate = new DataTemplate(LoadDataTemplate);
                listViewTerminals.ItemTemplate = CreateTerminalItemTemplate();
                listViewDetailTerminal.ItemTemplate = new DataTemplate(() => new SettingItemTemplate { root = this, parentValues = new object[] { this } }.LoadDataTemplate());
                // Read after the auto-wire step so it sees a view model that step assigned; it
                // stays null if the context is not a SettingViewModel.
                settingViewModel = BindingContext as SettingViewModel;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("SettingView on SettingView", ex);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (settingViewModel != null)
            {
                settingViewModel = null;
            }
        }
        /// <summary>
        /// Returning true consumes the hardware back button, so this page is never left that way.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        private void OnFilterTextChanged(object sender, TextChangedEventArgs e)
        {
            searchBar = sender as SearchBar;
            // Before the table list has a data source, typing changes nothing; the filter is
            // attached on the first change after one exists.
            if (listViewTables.DataSource != null)
            {
                listViewTables.DataSource.Filter = FilterContacts;
                // RefreshFilter runs FilterContacts again over every item, so the list follows
                // each keystroke.
                listViewTables.DataSource.RefreshFilter();
            }
        }


        /// <summary>
        /// Case-insensitive substring match on TableName: with text "tab", a table named "Table 5"
        /// stays and "Bar 2" is hidden. Null text keeps all rows, as does any item that is not a
        /// TableModel.
        /// </summary>
        private bool FilterContacts(object obj)
        {
            if (searchBar == null || searchBar.Text == null)
                return true;

            var contacts = obj as TableModel;
            if (contacts == null)
                return true;

            if (contacts.TableName.ToLower().Contains(searchBar.Text.ToLower()) ||
                contacts.TableName.ToLower().Contains(searchBar.Text.ToLower()))
                return true;
            else
                return false;
        }


        private void Entry_Clicked(object sender, EventArgs e)
        {
            if (settingViewModel != null)
            {
                // Focus follows the edit flag: when IP editing is visible the terminal IP entry
                // takes focus, otherwise it loses it; the null checks skip an absent entry.
                if (settingViewModel.Modify_IPAddress_Terminal_Visible == true)
                {
                    text_IPAddress_Terminal?.Focus();
                }
                else
                {
                    text_IPAddress_Terminal?.Unfocus();
                }
            }
        }
    }
}
