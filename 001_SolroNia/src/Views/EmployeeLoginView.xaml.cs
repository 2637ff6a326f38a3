/*
 * Employee login popup that shows either the login panel or the time clock login panel on its view
 * model, chosen by the constructor, which also decides whether the keep-me-signed-in checkbox is
 * visible. Each time the popup appears, a new TaskCompletionSource is created, and it is completed
 * when the popup disappears, after the keyboard is hidden. Callers can await PopupClosedTask to
 * learn when it has gone. Background taps close the popup through the view model, and the hardware
 * back button is swallowed.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolroNia.Contracts.Data;
using SolroNia.Utility;
using SolroNia.Services;
using SolroNia.ViewModels;
using Rg.Plugins.Popup.Pages;

namespace SolroNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeLoginView : PopupPage
    {
        /// <summary>
        /// The source behind this task is created in OnAppearing, so the property should only be
        /// read once the popup has appeared.
        /// </summary>
        public Task PopupClosedTask { get { return taskCompletionSource.Task; } }

        EmployeeLoginViewModel model;
        TaskCompletionSource<bool> taskCompletionSource;

        public EmployeeLoginView()
        {
            InitializeComponent();
            BindingContext = new EmployeeLoginViewModel();
            model = BindingContext as EmployeeLoginViewModel;

            if (model != null)
            {
                model.VisibleTimeClock_LoginView = false;
                model.VisibleLoginView = true;
                // The checkbox shows only when the stored setting is exactly true.
                if (AppSettings.CheckKeepMeSignIn == true)
                {
                    checkboxKeepMe.IsVisible = true;
                }
                else
                {
                    checkboxKeepMe.IsVisible = false;
                }
            }
        }

        public EmployeeLoginView(bool IsCallFromSelfOrder)
        {
            InitializeComponent();
            BindingContext = new EmployeeLoginViewModel();
            model = BindingContext as EmployeeLoginViewModel;
            model.VisibleTimeClock_LoginView = false;
            model.VisibleLoginView = true;

            // When false, the checkbox keeps the visibility set in the XAML.
            if (IsCallFromSelfOrder == true)
            {
                checkboxKeepMe.IsVisible = false;
            }
        }

        /// <summary>
        /// When eOverride is not PermissionLogin, model stays null and no panel flags are set.
        /// </summary>
        public EmployeeLoginView(Utility.Enum.eOverridePermission eOverride, Utility.Enum.ePermission permission)
        {
            InitializeComponent();
            BindingContext = new EmployeeLoginViewModel();

            if (eOverride == Utility.Enum.eOverridePermission.PermissionLogin)
            {
                model = BindingContext as EmployeeLoginViewModel;
                if (model != null)
                {
                    model.VisibleTimeClock_LoginView = false;
                    model.VisibleLoginView = true;
                    model.IsOverridePermission = true;
                    // Stored so the view model knows which permission the login must grant.
                    model.ePermission = permission;
                    checkboxKeepMe.IsVisible = false;
                }
            }
        }

        public EmployeeLoginView(string employeeID = null, string timeClock = null, bool IsSetTimeClock = false)
        {
            InitializeComponent();
            BindingContext = new EmployeeLoginViewModel();
            model = BindingContext as EmployeeLoginViewModel;
            model.VisibleLoginView = false;
            // Shows the time clock panel in place of the normal login panel.
            model.VisibleTimeClock_LoginView = true;
            checkboxKeepMe.IsVisible = false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A fresh source for each appearance, because a completed TaskCompletionSource cannot
            // be completed again.
            taskCompletionSource = new TaskCompletionSource<bool>();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            DependencyService.Get<IKeyboardHelper>().HideKeyboard();
            // Paired with OnAppearing: a second SetResult on the same source would throw.
            taskCompletionSource.SetResult(true);
        }

        protected override bool OnBackgroundClicked()
        {
            // CloseAsync closes the popup itself; letting the base close it as well would remove
            // it a second time.
            (BindingContext as EmployeeLoginViewModel).CloseAsync(false);
            // False tells the popup base class not to close the page itself.
            return false;
        }
        protected override bool OnBackButtonPressed()
        {
            // True marks the back press as handled, so the popup stays open.
            return true;
        }

        private void ButtonClear_Clicked(object sender, EventArgs e)
        {
            if (model != null)
            {
                // When model is null, as after the override constructor with another permission,
                // the clear does nothing.
                model.EmployeeID = string.Empty;
            }
        }

        private void inputPassword_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Masking is set again on every text change.
            inputPassword.IsPassword = true;
        }
    }
}
