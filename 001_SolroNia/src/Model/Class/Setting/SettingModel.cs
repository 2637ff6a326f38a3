using System.Collections.Generic;
using System.ComponentModel;
using SolroNia.Models;

namespace SolroNia.Model.Class.Setting
{
    /// <summary>
    /// A row of the settings list: ID, name, value, the kind of control, its group and, for
    /// dropdown and popup rows, the options. Value and IsToggled raise PropertyChanged because
    /// the list shows them and they change in place.
    /// </summary>
    public class SettingModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public int ID { get; set; }
        public string Name { get; set; }
        public ElementType Type { get; set; }
        public string Group { get; set; }

        /// <summary>
        /// Text for label and input rows, a bool for switch rows (the code stores IsToggled in
        /// it), so it is typed object.
        /// </summary>
        private object _Value;
        public object Value
        {
            get { return _Value; }
            set
            {
                _Value = value;
                OnPropertyChanged("Value");
            }
        }

        private bool _IsToggled;
        public bool IsToggled
        {
            get { return _IsToggled; }
            set
            {
                _IsToggled = value;
                OnPropertyChanged("IsToggled");
            }
        }

        /// <summary>
        /// The options (a List&lt;DropdownModel&gt;). Typed object because after a JSON round trip
        /// it holds a JSON token, which the settings code parses back into the list.
        /// </summary>
        public object TypeValue { get; set; }

        public SettingModel()
        {
        }

        public SettingModel(int id, string name, object value, ElementType type, string group)
        {
            ID = id;
            Name = name;
            Value = value;
            Type = type;
            Group = group;
        }

        public SettingModel(int id, string name, object value, ElementType type, string group, List<DropdownModel> typeValue)
            : this(id, name, value, type, group)
        {
            TypeValue = typeValue;
        }
    }
}
