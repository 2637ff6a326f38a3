using SolroNia.ControlUI;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForceModifier_SOrderView : ContentPage, FormsControls.Base.IAnimationPage
    {
        #region Constructors
        public ForceModifier_SOrderView()
        {
            // Builds the XAML-defined controls; named elements stay null until this runs.
            InitializeComponent();
        }
        #endregion
    }


}
