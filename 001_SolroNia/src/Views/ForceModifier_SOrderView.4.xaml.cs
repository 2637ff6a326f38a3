using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using FormsControls.Base;

namespace SolroNia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ForceModifier_SOrderView : ContentPage, IAnimationPage
	{
		public ForceModifier_SOrderView ()
		{
			// Builds the layout from markup; named elements stay null until this runs.
			InitializeComponent ();
		}
	}
}
