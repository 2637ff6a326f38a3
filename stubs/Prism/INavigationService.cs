// Stand-in for Prism (package not served here): the app names Prism.Navigation.INavigationService
// only as the parameter type of an unused TimeClockView constructor, so an empty interface is
// enough. No other Prism type is defined on purpose: names such as IDialogService or
// DependencyService would clash with the app's own and Xamarin.Forms' types.
namespace Prism.Navigation
{
    public interface INavigationService
    {
    }
}
