using SolroNia.ViewModels;
using FormsControls.Base;
using Xamarin.Forms;

namespace SolroNia.Views
{
    public partial class SettingView : ContentPage, IAnimationPage
    {
    }
}
