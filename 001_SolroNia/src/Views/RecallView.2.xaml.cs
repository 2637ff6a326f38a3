using SolroNia.ViewModels;
using FormsControls.Base;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RecallView : ContentPage, IAnimationPage
	{
		public RecallView()
		{
			// Builds the XAML, including the RecallPage name that row buttons use to reach
			// RecallCommand.
			InitializeComponent();
		}
	}
}
