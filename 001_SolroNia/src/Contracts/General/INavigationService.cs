/*
 * Declares navigation keyed by view model type rather than by page. Callers name a ViewModelBase
 * subtype, either as a generic argument or as a Type, and may pass an optional parameter object.
 * Modal and plain push/pop pairs sit beside back, clear-back-stack and pop-to-root calls.
 * NavigationStack exposes the current Xamarin.Forms pages as a read-only list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SolroNia.ViewModels.Base;
using Xamarin.Forms;

namespace SolroNia.Contracts.General
{
    /// <summary>
    /// Provides abstraction for the navigation API.
    /// </summary>
    public interface INavigationService
    {
        Task InitializeAsync();
        Task NavigateToAsync<TViewModel>() where TViewModel : ViewModelBase;

        Task NavigateToAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase;

        Task NavigateToAsync(Type viewModelType);
        Task ClearBackStack();

        Task NavigateToAsync(Type viewModelType, object parameter);

        Task NavigateBackAsync();

        Task PushModalAsync<TViewModel>() where TViewModel : ViewModelBase;

        Task PushModalAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase;

        Task PushAsync<TViewModel>() where TViewModel : ViewModelBase;

        Task PushAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase;

        Task PopModalAsync();

        Task PopAsync();

        IReadOnlyList<Page> NavigationStack { get; }

        Task PopToRootAsync();
    }
}
