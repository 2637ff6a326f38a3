using SolroNia.ViewModels;
using Xamarin.Forms;
namespace SolroNia.Views {
	public partial class SalesView : ContentPage, FormsControls.Base.IAnimationPage {
	}
}
