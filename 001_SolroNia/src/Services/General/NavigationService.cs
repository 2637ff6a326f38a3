/*
 * Opens pages from view model types and runs every navigation step on the UI thread. Each public
 * navigation method goes through OnMainThread, which queues the work on the main thread and
 * returns a task that ends when the work ends or carries its exception. Pushes build the page in
 * CreatePage, show it, and only then call the view model's InitializeAsync, so a view model starts
 * loading with its page already on screen. Stack queries and pops act on the navigation of
 * whatever page is Application.Current.MainPage at the time of the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SolroNia.Bootstrap;
using SolroNia.Contracts.General;
using SolroNia.Utility;
using SolroNia.ViewModels;
using SolroNia.ViewModels.Base;
using Xamarin.Forms;

namespace SolroNia.Services.General
{
    /// <summary>
    /// View-model-first navigation: SolroNia.ViewModels.XViewModel opens the page
    /// SolroNia.Views.XView, binds the view model (the one the page wired itself, or one from the
    /// container) and calls its InitializeAsync with the parameter.
    /// </summary>
    public class NavigationService : INavigationService
    {
        /// <summary>
        /// This is read on every use, so it follows MainPage after NavigateToAsync replaces it; it
        /// needs MainPage to be set, or reading it throws a NullReferenceException.
        /// </summary>
        private static INavigation Navigation => Application.Current.MainPage.Navigation;

        /// <summary>
        /// Before any page is set (MainPage null), this gives an empty list instead of throwing.
        /// </summary>
        public IReadOnlyList<Page> NavigationStack => Application.Current.MainPage?.Navigation.NavigationStack ?? new List<Page>();

        public Task InitializeAsync()
        {
            // With no order-service address saved, the app opens on the server-address page;
            // otherwise it opens on the main page.
            if (string.IsNullOrEmpty(AppSettings.QOrderServiceAddress))
            {
                return NavigateToAsync<ServerAddressViewModel>();
            }
            return NavigateToAsync<MainViewModel>();
        }

        public Task NavigateToAsync<TViewModel>() where TViewModel : ViewModelBase
        {
            return NavigateToAsync(typeof(TViewModel), null);
        }

        public Task NavigateToAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase
        {
            return NavigateToAsync(typeof(TViewModel), parameter);
        }

        public Task NavigateToAsync(Type viewModelType)
        {
            return NavigateToAsync(viewModelType, null);
        }

        public Task NavigateToAsync(Type viewModelType, object parameter)
        {
            return OnMainThread(async () =>
            {
                Page page = CreatePage(viewModelType);
                // The first navigation, or one made after MainPage was set to a page that is not a
                // NavigationPage, makes the new page the root of a fresh NavigationPage; later
                // ones push onto it.
                if (Application.Current.MainPage is NavigationPage navigationPage)
                {
                    await navigationPage.PushAsync(page);
                }
                else
                {
                    Application.Current.MainPage = new NavigationPage(page);
                }
                // Initialization runs after the page is shown, and the returned task waits for it,
                // so an exception in InitializeAsync faults the navigation task.
                await ((ViewModelBase)page.BindingContext).InitializeAsync(parameter);
            });
        }

        public Task PushAsync<TViewModel>() where TViewModel : ViewModelBase
        {
            return NavigateToAsync(typeof(TViewModel), null);
        }

        public Task PushAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase
        {
            return NavigateToAsync(typeof(TViewModel), parameter);
        }

        public Task PushModalAsync<TViewModel>() where TViewModel : ViewModelBase
        {
            return PushModalAsync<TViewModel>(null);
        }

        public Task PushModalAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase
        {
            return OnMainThread(async () =>
            {
                Page page = CreatePage(typeof(TViewModel));
                await Navigation.PushModalAsync(page);
                await ((ViewModelBase)page.BindingContext).InitializeAsync(parameter);
            });
        }

        public Task NavigateBackAsync()
        {
            return OnMainThread(async () =>
            {
                // An open modal is closed before anything on the normal stack. The root page is
                // never popped, so with one page and no modal this does nothing.
                if (Navigation.ModalStack.Count > 0)
                {
                    await Navigation.PopModalAsync();
                }
                else if (Navigation.NavigationStack.Count > 1)
                {
                    await Navigation.PopAsync();
                }
            });
        }

        public Task PopModalAsync()
        {
            return OnMainThread(() => Navigation.PopModalAsync());
        }

        public Task PopAsync()
        {
            return NavigateBackAsync();
        }

        public Task PopToRootAsync()
        {
            return OnMainThread(() => Navigation.PopToRootAsync());
        }

        public Task ClearBackStack()
        {
            return OnMainThread(() =>
            {
                // Every page below the top one is removed, so Back has nowhere to go. The ToList
                // snapshot is needed because RemovePage changes the stack being read. With one
                // page, Take(0) removes nothing.
                foreach (Page page in Navigation.NavigationStack.Take(Navigation.NavigationStack.Count - 1).ToList())
                {
                    Navigation.RemovePage(page);
                }
                return Task.CompletedTask;
            });
        }

        private static Page CreatePage(Type viewModelType)
        {
            // Example: SolroNia.ViewModels.MainViewModel becomes SolroNia.Views.MainViewModel;
            // dropping the trailing Model then gives SolroNia.Views.MainView, which is looked up
            // in the view model's own assembly.
            string viewName = viewModelType.FullName.Replace(".ViewModels.", ".Views.");
            viewName = viewName.Substring(0, viewName.Length - "Model".Length);
            Type pageType = viewModelType.Assembly.GetType(viewName)
                ?? throw new InvalidOperationException("No page for " + viewModelType.Name);
            Page page = (Page)Activator.CreateInstance(pageType);
            // A page that already bound an instance of this view model type keeps it. Any other
            // BindingContext, including null, is replaced by one resolved from AppContainer.
            if (!viewModelType.IsInstanceOfType(page.BindingContext))
            {
                page.BindingContext = AppContainer.Resolve(viewModelType);
            }
            return page;
        }

        private static Task OnMainThread(Func<Task> action)
        {
            var completion = new TaskCompletionSource<bool>();
            // BeginInvokeOnMainThread only queues the delegate, so the TaskCompletionSource is
            // what lets callers await the end of the work and see its exception.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await action();
                    completion.SetResult(true);
                }
                catch (Exception ex)
                {
                    completion.SetException(ex);
                }
            });
            return completion.Task;
        }
    }
}
