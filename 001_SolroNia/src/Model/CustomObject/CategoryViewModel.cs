/*
 * Holds one category for Xamarin.Forms views. Plain auto-properties carry stored values, while
 * IsChoose, ColorIsChoose, FontAttributes and SumQtyItem raise PropertyChanged so that bound views
 * refresh. ListItems and CountItem are worked out on every read by filtering the shared static
 * QOrderDBStatic.ListAllItemViewModelForSales by this object's id, so they depend on that list
 * being filled and on id being set first.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SolroNia.ObjectStatic;
using Xamarin.Forms;

namespace SolroNia.Model.CustomObject
{
    public class CategoryViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills propertyName with the caller's name when it is omitted, though
        /// the setters below pass their names explicitly.
        /// </summary>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Each item's DepartmentID is compared with id in ListItems, so changing id changes which
        /// items appear, but it raises no notification.
        /// </summary>
        public int id { get; set; }
        public string Code { get; set; }
        public string name { get; set; }
        public string TaxCode { get; set; }
        public double Margin { get; set; }
        public double Markup { get; set; }
        public string Description { get; set; }
        public int Level { get; set; }
        public string TaxCodeID { get; set; }
        public int ParentDeptID { get; set; }
        public int ChildDeptID { get; set; }
        public int range { get; set; }
        public int KitchenID { get; set; }
        public string BackgroundColor { get; set; }

        public string TextColor { get; set; }
        public string Font { get; set; }
        public int ButtonHeight { get; set; }
        public int ButtonWidth { get; set; }
        public int visible { get; set; }

        private bool _IsChoose;
        public bool IsChoose
        {
            get { return _IsChoose; }
            set
            {
                _IsChoose = value;
                OnPropertyChanged("IsChoose");
            }
        }
        private Color _ColorIsChoose;
        public Color ColorIsChoose
        {
            get { return _ColorIsChoose; }
            set
            {
                _ColorIsChoose = value;
                OnPropertyChanged("ColorIsChoose");
            }
        }
        private FontAttributes _FontAttributes;
        public FontAttributes FontAttributes
        {
            get { return _FontAttributes; }
            set
            {
                _FontAttributes = value;
                OnPropertyChanged("FontAttributes");
            }
        }
        private decimal _SumQtyItem;
        public decimal SumQtyItem
        {
            get { return _SumQtyItem; }
            set
            {
                _SumQtyItem = value;
                // Visible_SumQtyItem has no setter and is derived from _SumQtyItem, so it must be
                // announced here too, or bindings to it would keep showing the old value.
                OnPropertyChanged("SumQtyItem");
                OnPropertyChanged("Visible_SumQtyItem");
            }
        }
        public bool Visible_SumQtyItem
        {
            get
            {
                // Only a positive sum makes this true: 2.5 gives true, while 0 or any negative
                // value gives false.
                return _SumQtyItem > 0;
            }
        }

        public List<ItemViewModel> ListItems
        {
            get
            {
                // Builds a new list on each read, keeping only items whose DepartmentID equals id
                // and whose IsVisible is true. No change notification is raised for it, so views
                // see updates only when they read it again.
                return QOrderDBStatic.ListAllItemViewModelForSales.Where(o => o.DepartmentID == this.id && o.IsVisible).ToList();
            }
        }
        public int CountItem
        {
            // Runs the whole filter again, so reading both CountItem and ListItems scans the
            // shared list twice.
            get { return this.ListItems.Count; }
        }

        public bool IsShowOnPOS { get; set; }
        public bool IsShowOnSelfOrder { get; set; }
        public bool IsShowOnQuickService { get; set; }
        public bool IsShowOnFullService { get; set; }
        public bool IsShowOnDoorDash { get; set; }
        public bool IsShowOnGrubHub { get; set; }
        public bool IsShowOnUberEat { get; set; }
        public bool IsShowOnDelivery { get; set; }
        public bool IsShowOnPostmates { get; set; }
        public bool IsShowOnBento { get; set; }
        public bool IsShowOnBentocart { get; set; }
        public bool IsShowOnFuanTuan { get; set; }
        public bool IsShowOnTock { get; set; }
        public bool IsShowOnTuango { get; set; }
        public bool IsShowOnWalkin { get; set; }
        public CategoryViewModel()
        {
            // Sets the backing field directly, so no PropertyChanged fires during construction.
            _ColorIsChoose = Color.Transparent;
        }
    }
}
