using System.Linq;
using System.Windows.Input;
using SolroNia.Contracts.General;
using SolroNia.Model.CustomObject;
using SolroNia.Utility.Logs;
using Xamarin.Forms;

namespace SolroNia.ViewModels
{
    /// <summary>
    /// The self-order modifier page: the forced-modifier picker of the staff sale
    /// (ForceModifierViewModel: levels, min/max checks, quantity keypad, Done / Cancel sending
    /// "OpenForceModifier"), with every level shown at once and the item's quantity set on the
    /// page.
    /// </summary>
    class ForceModifier_SOrderViewModel : ForceModifierViewModel
    {
        public ForceModifier_SOrderViewModel(INavigationService navigationService, IDialogService dialogService)
            : base(navigationService, dialogService)
        {
            // A tapped modifier belongs to the level it is shown in, so that level is the one
            // checked and summed.
            ICommand selectModifier = OnClickItemModifierCommand;
            OnClickItemModifierCommand = new Command((obj) =>
            {
                var modifier = obj as SubItemViewModel;
                var level = ListLevelForceModifier?.FirstOrDefault(o => o.LevelID == modifier?.LevelID);
                if (level != null)
                {
                    ItemSelectedItem = level;
                }
                selectModifier.Execute(obj);
            });
        }

        /// <summary>
        /// The item's quantity changed on the page: each chosen modifier follows it (a counted one
        /// is its count per item times the items).
        /// </summary>
        public void ItemQuantityChange(object obj)
        {
            try
            {
                if (ItemViewModelCurrent == null || ItemViewModelCurrent.SubItemForcedModifierViewModels == null)
                {
                    return;
                }
                foreach (SubItemViewModel modifier in ItemViewModelCurrent.SubItemForcedModifierViewModels.Where(o => o.Quantity > 0))
                {
                    modifier.Quantity = modifier.QuantityForceModifier > 0 ? modifier.QuantityForceModifier * ItemViewModelCurrent.Quantity : ItemViewModelCurrent.Quantity;
                }
            }
            catch (System.Exception ex)
            {
                MireTraOderLogger.Error("ItemQuantityChange on ForceModifier_SOrderViewModel", ex);
            }
        }
    }
}
