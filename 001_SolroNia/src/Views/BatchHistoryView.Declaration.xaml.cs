using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;

namespace SolroNia.Views
{
    public partial class BatchHistoryView : ContentPage, FormsControls.Base.IAnimationPage
    {
    }
}
