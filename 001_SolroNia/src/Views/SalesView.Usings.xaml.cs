using System.Runtime.CompilerServices;
using FormsControls.Base;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    public partial class SalesView : ContentPage, IAnimationPage
    {
    }
}
