using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    public partial class ForceModifier_SOrderView : ContentPage, FormsControls.Base.IAnimationPage
    {
    }


}
