using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolroNia.Styles;
using SolroNia.Resx;
using FFImageLoading.Forms;

namespace SolroNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BatchHistoryView : ContentPage, FormsControls.Base.IAnimationPage
    {
    }
}
