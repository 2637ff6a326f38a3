using System.ComponentModel;

namespace SolroNia.Model.Class.Setting
{
    /// <summary>
    /// An option of a dropdown or popup setting: the text shown and its value ("true"/"false"
    /// marks the chosen printer). Value raises PropertyChanged because the printer popup shows it
    /// and SelectPrinter changes it in place.
    /// </summary>
    public class DropdownModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Label { get; set; }

        private string _Value;
        public string Value
        {
            get { return _Value; }
            set
            {
                _Value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
            }
        }

        public DropdownModel()
        {
        }

        public DropdownModel(string label, string value)
        {
            Label = label;
            Value = value;
        }
    }
}
