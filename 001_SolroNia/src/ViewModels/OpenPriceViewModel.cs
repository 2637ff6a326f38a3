using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SolroNia.Contracts.General;
using SolroNia.Model;
using SolroNia.ObjectStatic;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels.Base;
using Xamarin.Forms;

namespace SolroNia.ViewModels
{
    /// <summary>
    /// The open-price page: tiles of the special items (department -2 open price, -3 negative
    /// price); a tile opens the edit panel on a copy of the item, Next goes from its description to
    /// its price (only when the price may be changed) and then sends it back under "OpenPrice":
    /// as an ItemViewModel for Sales and as an Item for SelfOrder.
    /// </summary>
    class OpenPriceViewModel : ViewModelBase
    {
        #region Properties

        public ICommand BackCommand => new AsyncCommand(BackAsync);
        public ICommand SelectItemCommand => new Command(SelectItem);
        public ICommand CancelCommand => new Command(Cancel);
        public ICommand NextCommand => new AsyncCommand(NextAsync);

        List<ItemViewModel> _OpenPriceItems;
        public List<ItemViewModel> OpenPriceItems { get { return _OpenPriceItems; } set { _OpenPriceItems = value; OnPropertyChanged("OpenPriceItems"); } }

        List<ItemViewModel> _NegativePriceItems;
        public List<ItemViewModel> NegativePriceItems { get { return _NegativePriceItems; } set { _NegativePriceItems = value; OnPropertyChanged("NegativePriceItems"); } }

        ItemViewModel _Item;
        public ItemViewModel Item { get { return _Item; } set { _Item = value; OnPropertyChanged("Item"); } }

        bool _EditOpenPriceVisible;
        public bool EditOpenPriceVisible { get { return _EditOpenPriceVisible; } set { _EditOpenPriceVisible = value; OnPropertyChanged("EditOpenPriceVisible"); } }

        string _PopupLabel;
        public string PopupLabel { get { return _PopupLabel; } set { _PopupLabel = value; OnPropertyChanged("PopupLabel"); } }

        #endregion

        #region Constructor

        public OpenPriceViewModel(INavigationService navigationService, IDialogService dialogService) : base(navigationService, dialogService)
        {
        }

        #endregion

        #region Method

        public override Task InitializeAsync(object data)
        {
            try
            {
                OpenPriceItems = QOrderDBStatic.ListSpecialItemViewModel?.Where(o => o.DepartmentID == -2).ToList() ?? new List<ItemViewModel>();
                NegativePriceItems = QOrderDBStatic.ListSpecialItemViewModel?.Where(o => o.DepartmentID == -3).ToList() ?? new List<ItemViewModel>();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InitializeAsync on OpenPriceViewModel", ex);
            }
            return base.InitializeAsync(data);
        }

        private void SelectItem(object itemID)
        {
            // A copy, so the typed name and price stay off the cached item.
            Item = QOrderDBStatic.ListSpecialItemViewModel?.FirstOrDefault(o => o.ItemID == itemID?.ToString())?.ShallowCopy();
            PopupLabel = "Item's description";
            EditOpenPriceVisible = Item != null;
        }

        private void Cancel(object obj)
        {
            EditOpenPriceVisible = false;
            Item = null;
        }

        private async Task NextAsync(object obj)
        {
            try
            {
                if (!(obj is ItemViewModel item))
                {
                    return;
                }
                if (PopupLabel != "Item's price" && item.ChangePrice)
                {
                    PopupLabel = "Item's price";
                    return;
                }
                EditOpenPriceVisible = false;
                // Sales listens for the ItemViewModel; SelfOrder for an Item, whose price it reads
                // from ItemCost (open price) or RegularPrice (negative price).
                MessagingCenter.Send(item, "OpenPrice");
                MessagingCenter.Send(new Model.Item { ItemID = item.ItemID, ItemName = item.ItemNameModify, DepartmentID = item.DepartmentID, RegularPrice = item.RegularPriceModify, ItemCost = item.RegularPriceModify, ChangePrice = item.ChangePrice, Taxable = item.Taxable, IsModifierCombine = item.IsModifierCombine }, "OpenPrice");
                await _navigationService.NavigateBackAsync();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("NextAsync on OpenPriceViewModel", ex);
            }
        }

        private async Task BackAsync()
        {
            await _navigationService.NavigateBackAsync();
        }

        #endregion
    }
}
