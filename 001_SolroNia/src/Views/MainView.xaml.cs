/*
 * Runs the main menu page: construction builds the XAML, sets the dark icon images and the tile
 * template. Each appearance reads AppSettings to settle login and menu-refresh flags, then has the
 * bound MainViewModel reload workstation, shift, sale types and license. The model field is cached
 * in OnAppearing and reused by LoadSaleTyes.
 */
using System;
using FormsControls.Base;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolroNia.Utility;
using SolroNia.Utility.Logs;
using SolroNia.ObjectStatic;
using SolroNia.ViewModels;


namespace SolroNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainView : ContentPage, IAnimationPage
    {
        /// <summary>
        /// Set only in OnAppearing; stays null when BindingContext is not a MainViewModel.
        /// </summary>
        private MainViewModel model;

        /// <summary>
        /// Builds a new slide animation on every read, with the enum default duration and subtype.
        /// </summary>
        public IPageAnimation PageAnimation
        {
            get
            {
                var animation = new SlidePageAnimation();
                animation.Duration = default(AnimationDuration);
                animation.Subtype = default(AnimationSubtype);
                return animation;
            }
        }
        public void OnAnimationFinished(bool isPopAnimation)
        {
        }

        public void OnAnimationStarted(bool isPopAnimation)
        {
          
        }

        public MainView()
        {
            // A failure building the XAML or images is logged and swallowed, so the page is still
            // created.
            try
            {

                InitializeComponent();
                Init_Image();
                // The feature tiles are built by the template in MainView.FeatureTiles.
                BindableLayout.SetItemTemplate(FeatureTiles, CreateMenuItemTemplate());
            }
            catch(Exception ex)
            {
                MireTraOderLogger.Error("MainView on FullServiceView", ex);
            }
            
        }
        
        private void Init_Image()
        {
            Sales.Source = ImageSource.FromFile("Dark_Sales.png");
            FullService.Source = ImageSource.FromFile("Dark_DineIn.png");
            Recall.Source = ImageSource.FromFile("Dark_Recall.png");
            BatchHistory.Source = ImageSource.FromFile("Dark_BatchHistory.png");
            BatchSettelment.Source = ImageSource.FromFile("Dark_BatchSettlement.png");
            Settings.Source = ImageSource.FromFile("Dark_Settings.png");
            GetMenu.Source = ImageSource.FromFile("Dark_GetMenu.png");
            TimeClock.Source = ImageSource.FromFile("dark_timeclock.png");
        }
        protected override void OnAppearing()
        {
            try
            {               
                base.OnAppearing();
                model = BindingContext as MainViewModel;
                if (model != null)
                {
                    // Logs out when no employee is stored or RememberMe is off; otherwise the
                    // session is kept and the logout control shown.
                    if(AppSettings.Employee == null || !AppSettings.RememberMe)
                    {
                        model.Logout(null);
                    }
                    else
                    {
                        model.VisibleLogout = true;
                    }                  
                    model.SetAgainWorkStation();                                      
                    model.SetOpenShift(false);
                    // With auto-get-menu off and the transfer connection up, the next auto refresh
                    // is marked as excepted; otherwise the flag is cleared, so a true
                    // IsAutoGetMenu lasts for one appearance only.
                    if (!AppSettings.IsAutoGetMenu && AppSettings.IsConnectedTransferMessage)
                    {
                        AppSettings.IsExceptRefresh_AutoGetMenu = true;
                    }
                    else
                    {
                        AppSettings.IsAutoGetMenu = false;
                    }
                    model.VisibleNotify = AppSettings.IsNotifyGetMenu;

                    model.LoadSaleTyes();

                    model.CheckLicenseAgain();
                }

                // Runs on a thread-pool thread so appearing does not wait; exceptions inside it
                // fall outside the surrounding try.
                Task.Run(() =>
                {
                    QOrderDBStatic.InitItemViewModelForSales();
                 

                });
            }
            catch(Exception ex)
            {
                MireTraOderLogger.Error("OnAppearing On MainView", ex);
            }
        }

        /// <summary>
        /// Needs model set by OnAppearing first. Returns the view model to the main page and shows
        /// the pager only if a feature is visible, e.g. two visible of five gives count 2 and
        /// IsShowPager true.
        /// </summary>
        public void LoadSaleTyes()
        {
            model.listFeatures = QOrderDBStatic.ListFeatures.Where(f => f.Visible).ToList();
            int count = model.listFeatures.Count;

            model.IsShowMainPage = true;
            model.IsShowCurrentSaleTypesPage = false;
            model.IsShowNewSaleTypesPage = false;
            model.SetPageButton();

            if (count > 0)
            {
                model.IsShowPager = true;
            }
            else
            {
                model.IsShowPager = false;
            }
        }       

        protected override void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();
            }
            catch(Exception ex)
            {
                MireTraOderLogger.Error("OnDisappearing On MainView", ex);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press handled, so the back button cannot leave this page.
            return true;
        }
    }
}
