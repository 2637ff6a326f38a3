using System.Collections.ObjectModel;
using System.ComponentModel;
using SolroNia.Utility.Enum;
using Xamarin.Forms;

namespace SolroNia.Model.CustomObject
{
    /// <summary>
    /// A modifier of a sale line: the modifier item, its level and quantity limits, quantities,
    /// price and display state. As a level header it also holds the level's modifiers
    /// (ListItemModifier). Displayed values raise PropertyChanged because lists show them and
    /// they change in place.
    /// </summary>
    public class SubItemViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void SetProperty<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            field = value;
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// GroupItemID and ItemID are those of the parent line; SubItemID is the modifier item.
        /// </summary>
        public string GroupItemID { get; set; }
        public string ItemID { get; set; }
        public string SubItemID { get; set; }

        private string _ItemName;
        public string ItemName
        {
            get { return _ItemName; }
            set { SetProperty(ref _ItemName, value); }
        }

        private string _ItemNameModify;
        public string ItemNameModify
        {
            get { return _ItemNameModify; }
            set { SetProperty(ref _ItemNameModify, value); }
        }

        public string LevelID { get; set; }
        public string LevelDescription { get; set; }
        public int LevelMinQty { get; set; }
        /// <summary>
        /// On a level header: the level needs a choice.
        /// </summary>
        public bool VisibleLevelMinQty
        {
            get { return LevelMinQty > 0; }
        }
        public int LevelMaxQty { get; set; }
        public int MinQty { get; set; }
        public int MaxQty { get; set; }
        public bool AllowSkip { get; set; }
        public bool JumpWhenMax { get; set; }
        /// <summary>
        /// Position of the modifier within its level.
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// "p" for a modifier line.
        /// </summary>
        public string PriceInitial { get; set; }

        private string _Attribute;
        /// <summary>
        /// "F" for a forced modifier, empty for an ordinary modifier.
        /// </summary>
        public string Attribute
        {
            get { return _Attribute; }
            set
            {
                SetProperty(ref _Attribute, value);
                OnPropertyChanged("IsForceModifier");
            }
        }

        /// <summary>
        /// True for a forced modifier (Attribute "F"), false for an ordinary modifier.
        /// </summary>
        public bool IsForceModifier
        {
            get { return _Attribute == "F"; }
        }

        public TypeItemNormal TypeItemNormal { get; set; }

        private decimal _Quantity;
        public decimal Quantity
        {
            get { return _Quantity; }
            set
            {
                SetProperty(ref _Quantity, value);
                OnPropertyChanged("TotalQuantityForceModifier");
                OnPropertyChanged("VisibleQuantityForceModifier");
            }
        }

        /// <summary>
        /// The badge of a chosen modifier: how many go with one item (1 when it is only chosen).
        /// </summary>
        public decimal TotalQuantityForceModifier
        {
            get { return _QuantityForceModifier > 0 ? _QuantityForceModifier : 1; }
        }

        public bool VisibleQuantityForceModifier
        {
            get { return _Quantity > 0; }
        }

        private decimal _QuantityForceModifier;
        /// <summary>
        /// How many of this modifier go with one of the parent item.
        /// </summary>
        public decimal QuantityForceModifier
        {
            get { return _QuantityForceModifier; }
            set { SetProperty(ref _QuantityForceModifier, value); }
        }

        private decimal _RegularPrice;
        public decimal RegularPrice
        {
            get { return _RegularPrice; }
            set { SetProperty(ref _RegularPrice, value); }
        }

        private bool _ChangePrice;
        public bool ChangePrice
        {
            get { return _ChangePrice; }
            set { SetProperty(ref _ChangePrice, value); }
        }

        public bool IsExistsReceipt { get; set; }
        public bool IsModifierCombine { get; set; }
        public bool IsOverwritePrintModifier { get; set; }

        private bool _VisibleImageMinus;
        public bool VisibleImageMinus
        {
            get { return _VisibleImageMinus; }
            set { SetProperty(ref _VisibleImageMinus, value); }
        }

        private bool _VisibleQuantity;
        public bool VisibleQuantity
        {
            get { return _VisibleQuantity; }
            set { SetProperty(ref _VisibleQuantity, value); }
        }

        private Color _BackGroundColor;
        public Color BackGroundColor
        {
            get { return _BackGroundColor; }
            set { SetProperty(ref _BackGroundColor, value); }
        }

        private Color _TextColor;
        public Color TextColor
        {
            get { return _TextColor; }
            set { SetProperty(ref _TextColor, value); }
        }

        private string _ModifierString;
        /// <summary>
        /// On a level header: the chosen modifiers of the level as one text.
        /// </summary>
        public string ModifierString
        {
            get { return _ModifierString; }
            set { SetProperty(ref _ModifierString, value); }
        }

        private ObservableCollection<SubItemViewModel> _ListItemModifier;
        /// <summary>
        /// On a level header: the modifiers of the level.
        /// </summary>
        public ObservableCollection<SubItemViewModel> ListItemModifier
        {
            get { return _ListItemModifier; }
            set { SetProperty(ref _ListItemModifier, value); }
        }

        /// <summary>
        /// A copy of the field values; the copy shares ListItemModifier and has no PropertyChanged
        /// subscribers.
        /// </summary>
        public SubItemViewModel ShallowCopy()
        {
            var copy = (SubItemViewModel)this.MemberwiseClone();
            copy.PropertyChanged = null;
            return copy;
        }
    }
}
