using SolroNia.ViewModels;
using FormsControls.Base;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
	public partial class RecallView : ContentPage, IAnimationPage
	{
	}
}
