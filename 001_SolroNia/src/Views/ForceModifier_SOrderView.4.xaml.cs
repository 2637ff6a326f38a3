using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using FormsControls.Base;

namespace SolroNia.Views
{
	public partial class ForceModifier_SOrderView : ContentPage, IAnimationPage
	{
	}
}
