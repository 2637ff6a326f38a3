using System.ComponentModel;
using Xamarin.Forms;

namespace SolroNia.Models
{
    /// <summary>
    /// A role an employee can clock in under, and whether it is picked in the role list.
    /// </summary>
    public class EmployeeRoleModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Role ID and name as the server sends them (names guessed from
        /// EmployeeModel.CurrentRolesID and the view's RolesName binding).
        /// </summary>
        public int RolesID { get; set; }
        public string RolesName { get; set; }

        private bool _Selected;
        public bool Selected
        {
            get { return _Selected; }
            set
            {
                _Selected = value;
                OnPropertyChanged("Selected");
                // BackgroundColor follows Selected, so its binding is told too.
                OnPropertyChanged("BackgroundColor");
            }
        }

        /// <summary>
        /// Fill of the role button: the Selected_EmployeeRoleColor and UnSelect_EmployeeRoleColor
        /// values of App.xaml.
        /// </summary>
        public Color BackgroundColor
        {
            get { return _Selected ? Color.FromHex("#1E90FF") : Color.White; }
        }
    }
}
