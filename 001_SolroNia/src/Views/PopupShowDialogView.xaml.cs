/*
 * Builds a popup dialog whose title bar colours and icon follow a message type, and whose text
 * comes from a PopupShowDialogViewModel set as the binding context. Each constructor hides either
 * the single OK button or the confirm grid, which gives a one-button or a confirm layout.
 * OnAppearing and OnDisappearing share one TaskCompletionSource that is exposed as
 * PopupClosedTask, so code that shows the popup can await its closing. The task is created only
 * when the page appears, so callers should read it after the popup is on screen.
 */
using FFImageLoading.Forms;
using System;
using System.Threading.Tasks;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolroNia.ViewModels;

namespace SolroNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupShowDialogView : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Created anew in OnAppearing and completed in OnDisappearing, so it is null until the
        /// page first appears.
        /// </summary>
        TaskCompletionSource<bool> taskCompletionSource;

        #region --- CONSTRUCTORS ---
        public PopupShowDialogView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// One-button layout: hiding gridConfirm leaves btnOK, and the view model gets an empty
        /// cancel name and false for its last flag.
        /// </summary>
        public PopupShowDialogView(string _Message, string _Title, string _OkName, Utility.Enum.eMessage type = Utility.Enum.eMessage.None)
        {
            this.InitializeComponent();

            this.gridConfirm.IsVisible = false;

            //Title
            SetBackgroundTitle(type);

            this.BindingContext = new PopupShowDialogViewModel(null, null,
                           _Message,
                           _Title,
                           _OkName,
                           string.Empty,
                           false);
        }

        /// <summary>
        /// Confirm layout: btnOK is hidden, and gridConfirm keeps whatever visibility the XAML
        /// gives it, so both _OkName and _CancelName go to the view model.
        /// </summary>
        public PopupShowDialogView(string _Message, string _Title, string _OkName, string _CancelName, Utility.Enum.eMessage type = Utility.Enum.eMessage.None)
        {
            this.InitializeComponent();

            this.btnOK.IsVisible = false;

            //Title
            SetBackgroundTitle(type);

            this.BindingContext = new PopupShowDialogViewModel(null, null,
                                                           _Message,
                                                           _Title,
                                                           _OkName,
                                                           _CancelName,
                                                           false);
        }

        /// <summary>
        /// Same layout as the one-button constructor, except that the caller's _BackServerAddress
        /// is passed as the view model's last argument instead of false.
        /// </summary>
        public PopupShowDialogView(string _Message, string _Title, string _OkName, bool _BackServerAddress, Utility.Enum.eMessage type = Utility.Enum.eMessage.None)
        {
            this.InitializeComponent();
            this.gridConfirm.IsVisible = false;
            //Title
            this.SetBackgroundTitle(type);

            //Data
            this.BindingContext = new PopupShowDialogViewModel(null, null,
                           _Message,
                           _Title,
                           _OkName,
                           string.Empty,
                           _BackServerAddress);
        }

        /// <summary>
        /// Sets btnOK visible explicitly rather than relying on the XAML default, then builds the
        /// same one-button view model as the constructor above.
        /// </summary>
        public PopupShowDialogView(string _Message, string _Title, string _OkName, Utility.Enum.eMessage type = Utility.Enum.eMessage.None, bool onlyOK = false)
        {
            this.InitializeComponent();

            this.btnOK.IsVisible = true;
            this.gridConfirm.IsVisible = false;

            //Title
            SetBackgroundTitle(type);

            this.BindingContext = new PopupShowDialogViewModel(null, null,
                                                           _Message,
                                                           _Title,
                                                           _OkName,
                                                           string.Empty,
                                                           false);
        }
        #endregion

        #region --- PROPERTIES ---
        /// <summary>
        /// Reading this before OnAppearing has run dereferences a null field and throws
        /// NullReferenceException.
        /// </summary>
        public Task PopupClosedTask => this.taskCompletionSource.Task;
        #endregion

        #region  --- METHODS ---
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A fresh source on each appearance means that showing the same page again gives
            // awaiters a new, uncompleted task rather than one that has already finished.
            this.taskCompletionSource = new TaskCompletionSource<bool>();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Completing the task here releases any code awaiting PopupClosedTask once the popup
            // leaves the screen.
            this.taskCompletionSource.SetResult(true);
        }

        private void SetBackgroundTitle(Utility.Enum.eMessage message)
        {
            // None, and any value without a case, falls to default, so the title grid, labels and
            // icon keep their XAML appearance.
            switch (message)
            {
                case Utility.Enum.eMessage.Success:
                    this.gridTittleName.BackgroundColor = Color.FromHex("21b99a");
                    this.lblTittleName.TextColor = Color.White;
                    this.lblMessage.TextColor = Color.White;
                    this.icon_message.Source = Xamarin.Forms.ImageSource.FromFile("ic_success.png");
                    break;
                case Utility.Enum.eMessage.Information:
                    this.gridTittleName.BackgroundColor = Color.FromHex("39a4dd");
                    this.lblTittleName.TextColor = Color.White;
                    this.lblMessage.TextColor = Color.White;
                    this.icon_message.Source = Xamarin.Forms.ImageSource.FromFile("ic_info.png");
                    break;
                case Utility.Enum.eMessage.Warning:
                    this.gridTittleName.BackgroundColor = Color.FromHex("f7b321");
                    this.lblTittleName.TextColor = Color.White;
                    this.lblMessage.TextColor = Color.White;
                    this.icon_message.Source = Xamarin.Forms.ImageSource.FromFile("ic_warning.png");
                    break;
                case Utility.Enum.eMessage.Error:
                    this.gridTittleName.BackgroundColor = Color.FromHex("ef4136");
                    this.lblTittleName.TextColor = Color.White;
                    this.lblMessage.TextColor = Color.White;
                    this.icon_message.Source = Xamarin.Forms.ImageSource.FromFile("ic_error.png");
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
