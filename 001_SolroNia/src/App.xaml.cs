/*
 * Sets up the app at launch and handles its lifecycle: the constructor fixes an en-US culture,
 * loads styles and picks a first page per platform. OnStart subscribes to the menu broadcast and
 * then opens the hub connection, while OnSleep and OnResume stop and restart message transfer on
 * background tasks. When a menu broadcast arrives, stored version data decides whether the menu
 * must be fetched again, and the main page's notice is updated on the UI thread.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SolroNia.Model.Class.HubConnection;
using SolroNia.Model.RootObject;
using SolroNia.Services.Data;
using SolroNia.Utility;
using SolroNia.Utility.Common;
using SolroNia.Utility.Hub;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels;
using SolroNia.Views;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Syncfusion.Licensing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Application : Xamarin.Forms.Application
    {
        protected bool visibaleAnimatedLoading = false;
        protected INavigation Navigation;

        /// <summary>
        /// The alert popup a page shows over itself, if any; pages remove it when they close.
        /// </summary>
        public static Rg.Plugins.Popup.Pages.PopupPage AlertPage { get; set; }

        public Application()
        {
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
            var cultureInfo = new System.Globalization.CultureInfo("en-us");
            // With pattern 1, a negative amount shows a leading minus, as -$5.00 rather than
            // ($5.00).
            cultureInfo.NumberFormat.CurrencyNegativePattern = 1;
            // Both cultures are set on the current thread only, after the format change above, so
            // that thread reads the adjusted instance.
            Thread.CurrentThread.CurrentUICulture = cultureInfo;
            Thread.CurrentThread.CurrentCulture = cultureInfo;
            
            InitializeComponent();
            // Runs after InitializeComponent, since LoadStyles reads the resources that App.xaml
            // has just loaded.
            LoadStyles();
            // iOS starts on an empty page and calls AppSettings.InitApplication at once, while
            // other platforms start on the full-screen loading view.
            if(Device.RuntimePlatform == "iOS")
            {
                MainPage = new ContentPage();
                AppSettings.InitApplication();
            }
            else
            {
                MainPage = new ShowFullAnimatedLoadingView();
            }
            
        }

        protected override void OnStart()
        {
            try
            {
                // Handle when your app starts
                AppCenter.Start("ios=YOUR_IOS_APP_SECRET;" +
                                "android=YOUR_ANDROID_APP_SECRET;",
                    typeof(Analytics), typeof(Crashes));
                // The handler is subscribed before the connection task starts, so a broadcast that
                // comes in after connecting already finds it.
                MessagingCenter.Subscribe<ClsOnBroadCast>(this, "OnBroadCastMessageForGetMenu", OnBroadCastMessageForGetMenu);
                // The connection is opened on a thread-pool task so OnStart returns without
                // waiting for it.
                Task.Run(() => { HubClient.InitConnection(); });
            }
            catch (Exception e)
            {
                MireTraOderLogger.Error("Application", e);
            }
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
            try
            {
                Task.Run(() =>
                {
                    // The flag is set before the disconnect call in the same task, so it is
                    // already true when the disconnect runs.
                    Utils.OnSleep = true;
                    HubClient.DisConnectedTransferMessage();
                });
            }
            catch (Exception e)
            {
                MireTraOderLogger.Error("OnSleep On App", e);
            }
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
            try
            {
                Task.Run(() =>
                {
                    HubClient.ConnectedTransferMessage();
                });
            }
            catch (Exception e)
            {
                MireTraOderLogger.Error("OnResume On App", e);
            }
        }

        /// <summary>
        /// The server says the menu changed: when its table versions differ from the downloaded
        /// ones, the menu must be fetched again (the main menu's notice, the Send check).
        /// </summary>
        private void OnBroadCastMessageForGetMenu(ClsOnBroadCast broadCast)
        {
            Task.Run(() =>
            {
                try
                {
                    // A null or unparsable result, or one without AutoSendMesssage, ends the
                    // handler with both flags left unchanged.
                    var versions = JsonConvert.DeserializeObject<RootResultAutoSendMesssage>(new AutoSendMesssageService().findAutoSendMesssageAll());
                    if (versions?.AutoSendMesssage == null || !Utility_Common.CheckIsAutoGetMenu(versions.AutoSendMesssage))
                    {
                        return;
                    }
                    AppSettings.IsAutoGetMenu = true;
                    AppSettings.IsNotifyGetMenu = true;
                    // The view model's property is set on the main thread, and only when the page
                    // on top of the navigation stack is bound to a MainViewModel; other pages get
                    // only the two flags.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (MainPage?.Navigation.NavigationStack.LastOrDefault()?.BindingContext is MainViewModel model)
                        {
                            model.VisibleNotify = AppSettings.IsNotifyGetMenu;
                        }
                    });
                }
                catch (Exception ex)
                {
                    MireTraOderLogger.Error("OnBroadCastMessageForGetMenu On App", ex);
                }
            });
        }

        private void LoadStyles()
        {
            // The shared style dictionary is added before the loop, so platform fonts in it are
            // converted too.
            Current.Resources.Add(Styles.GeneralDevicesStyle.SharedInstance);
            // The font names in App.xaml are per platform; the pages read them as plain strings.
            foreach (string key in Current.Resources.Keys.ToList())
            {
                if (Current.Resources[key] is OnPlatform<string> font)
                {
                    // The cast uses OnPlatform's conversion to the value for the running platform,
                    // so the entry becomes a plain string.
                    Current.Resources[key] = (string)font;
                }
            }
        }
    }
}
