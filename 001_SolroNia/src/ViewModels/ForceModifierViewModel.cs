/*
 * Drives the screen where the forced modifiers of one order item are picked, level by level.
 * InitializeAsync accepts either an ItemViewModel or an EditForceMoidifierModel (edit mode). It
 * parses the item's ForcedModifierTypeJson into modifier rows and merges them into the item's
 * SubItemForcedModifierViewModels. It then builds ListLevelForceModifier, with one entry per
 * level, each holding that level's rows in ListItemModifier. Taps on a row either toggle it or
 * open a quantity popup, whose keypad edits QuantitySubItemModifier until OKQuantity checks it
 * against the row, item and level limits and applies it. Done checks every level minimum before
 * sending "OpenForceModifier" with false; Cancel restores the edit snapshot and sends true; both
 * then call OnDispose and navigate back.
 */
using SolroNia.Contracts.General;
using SolroNia.Model;
using SolroNia.Model.CustomObject;
using SolroNia.ObjectStatic;
using SolroNia.Utility;
using SolroNia.Utility.Enum;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels.Base;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SolroNia.ViewModels
{
    /// <summary>
    /// Holds the state of one visit to the screen; after OnDispose the commands, lists and current
    /// item are all null.
    /// </summary>
    class ForceModifierViewModel : ViewModelBase
    {
        /// <summary>
        /// Set to true only when InitializeAsync receives an EditForceMoidifierModel, and only then
        /// are the item's quantity and modifier list saved for Cancel.
        /// </summary>
        bool _IsEditForceModifier;
        /// <summary>
        /// The level currently shown: one entry of ListLevelForceModifier. Its ListItemModifier,
        /// LevelMaxQty and JumpWhenMax drive the click, popup and limit checks, which read it
        /// directly.
        /// </summary>
        SubItemViewModel _ItemSelectedItem;
        public SubItemViewModel ItemSelectedItem
        {
            get { return _ItemSelectedItem; }
            set
            {
                _ItemSelectedItem = value;
                OnPropertyChanged("ItemSelectedItem");
            }
        }

        /// <summary>
        /// Holds one entry per distinct non-empty LevelID, each made by ShallowCopy of the first
        /// modifier of that level. Entries are sorted by the LevelID string, so "10" sorts before
        /// "2".
        /// </summary>
        ObservableCollection<SubItemViewModel> _ListLevelForceModifier;
        public ObservableCollection<SubItemViewModel> ListLevelForceModifier
        {
            get { return _ListLevelForceModifier; }
            set
            {
                _ListLevelForceModifier = value;
                OnPropertyChanged(nameof(ListLevelForceModifier));
            }
        }
        /// <summary>
        /// The order line being edited. Its SubItemForcedModifierViewModels is the master modifier
        /// list, and each level's ListItemModifier is filtered from it without copying, so a change
        /// made on a row also shows on this item.
        /// </summary>
        ItemViewModel _ItemViewModelCurrent;
        public ItemViewModel ItemViewModelCurrent {
            get { return _ItemViewModelCurrent; }
            set {
                _ItemViewModelCurrent = value;
                OnPropertyChanged(nameof(ItemViewModelCurrent));
            }
        }

        /// <summary>
        /// Shown when a modifier with MaxQty of 2 or more is tapped. It is hidden by
        /// CancelQuantity, or by OKQuantity once the value passes every limit.
        /// </summary>
        bool _PopupQuantityVisible;
        public bool PopupQuantityVisible
        {
            get { return _PopupQuantityVisible; }
            set
            {
                _PopupQuantityVisible = value;
                OnPropertyChanged(nameof(PopupQuantityVisible));
            }
        }
        /// <summary>
        /// Raw keypad text of the popup. OKQuantity parses it with decimal.TryParse, and it is
        /// reset to the previous quantity text whenever a limit rejects the value.
        /// </summary>
        string _QuantitySubItemModifier;
        public string QuantitySubItemModifier
        {
            get { return _QuantitySubItemModifier; }
            set
            {
                _QuantitySubItemModifier = value;
                OnPropertyChanged(nameof(QuantitySubItemModifier));
            }
        }
        /// <summary>
        /// When true, the next keypad press starts from an empty string instead of appending. For
        /// example, with "2" shown, pressing 5 gives "5", not "25". It is set when the popup opens
        /// and in OKQuantity, and cleared after any key.
        /// </summary>
        public bool ClearQuantityOld { get; set; }

        
        /// <summary>
        /// luu so quantity cu khi Cancel Edit ForceModifier
        /// </summary>
        decimal QuantityCurrentForCancel { get; set; }
        /// <summary>
        /// danh sach cac subitem cu' khi cancel edit forcemodifier
        /// </summary>
        List<SubItemViewModel> listSubItemCurrentForCancel = new List<SubItemViewModel>();
        /// <summary>
        /// The modifier row the popup is editing. It is stored when the popup opens, and OKQuantity
        /// looks it up again in the master list by LevelID and SubItemID.
        /// </summary>
        SubItemViewModel SubItemModifierForQuantity { get; set; }

        /// <summary>
        /// All six commands are created once by InitCommand and set to null by OnDispose.
        /// </summary>
        public ICommand DoneCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand OnClickItemModifierCommand { get; set; }
        public ICommand InputQuantityCommand { get; set; }
        public ICommand CancelQuantityCommand { get; set; }
        public ICommand OKQuantityCommand { get; set; }

        // Colours of a level (default / chosen) and of a modifier (default / chosen), set in the ctor.
        public Color BackgroundColorDefault { get; set; }
        public Color BackgroundColorSelected { get; set; }
        public Color TextColorDefault { get; set; }
        public Color TextColorSelected { get; set; }
        public Color BackgroundColorModifierDefault { get; set; }
        public Color BackgroundColorModifierSelected { get; set; }
        public Color TextColorModifierDefault { get; set; }
        public Color TextColorModifierSelected { get; set; }

        /// <summary>
        /// Fixes the level and modifier colours before the commands are built. InitializeAsync, the
        /// click handlers and the selection handler compare and assign these values.
        /// </summary>
        public ForceModifierViewModel(INavigationService navigationService, IDialogService dialogService)
               : base(navigationService, dialogService)
        {
            BackgroundColorDefault = Color.White;
            BackgroundColorSelected = Color.RoyalBlue;
            TextColorDefault = Color.Blue;
            TextColorSelected = Color.White;

            BackgroundColorModifierDefault = Color.White;
            BackgroundColorModifierSelected = Color.Blue;
            TextColorModifierDefault = Color.Black;
            TextColorModifierSelected = Color.White;
            InitCommand();
        }
        /// <summary>
        /// Each command is created only while it is still null, so calling this again keeps the
        /// existing instances.
        /// </summary>
        private void InitCommand()
        {
            if (DoneCommand == null)
            {
                DoneCommand = new Command(DoneAsync);
            }
            if (CancelCommand == null)
            {
                CancelCommand = new Command(CancelAsync);
            }
            if (OnClickItemModifierCommand == null)
            {
                OnClickItemModifierCommand = new Command(OnClickItemModifierAsync);
            }
            if (InputQuantityCommand == null)
            {
                InputQuantityCommand = new Command(InputQuantity);
            }
            if (CancelQuantityCommand == null)
            {
                CancelQuantityCommand = new Command(CancelQuantity);
            }
            if (OKQuantityCommand == null)
            {
                OKQuantityCommand = new Command(OKQuantity);
            }
        }
        #region ==========Click Done, Cancell============
        /// <summary>
        /// Order of steps matters here. The guards run first. CheckAllLevelMinQty shows its own
        /// warning and blocks leaving while any level is short. The message must go out before
        /// OnDispose, because OnDispose sets ItemViewModelCurrent to null.
        /// </summary>
        private async void DoneAsync()
        {
            try
            {
                if (ItemViewModelCurrent == null)
                {
                    return;
                }
                // Returns as soon as AppSettings.CheckIsOpened_DoubleClick reports true, so the
                // rest of the handler does not run on that tap.
                if (AppSettings.CheckIsOpened_DoubleClick())
                {
                    return;
                }
                if (!CheckAllLevelMinQty())
                {
                    return;
                }
                // Sends the item with false, while Cancel sends the same message name with true; a
                // subscriber can tell the two outcomes apart by that flag.
                MessagingCenter.Send(this.ItemViewModelCurrent, "OpenForceModifier", false);
                
                OnDispose();
                await _navigationService.NavigateBackAsync();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DoneAsync() on ForceModifierViewModel", ex);
            }
        }

        private async void CancelAsync()
        {
            try
            {
                if (AppSettings.CheckIsOpened_DoubleClick())
                {
                    return;
                }
                if (ItemViewModelCurrent == null)
                {
                    return;
                }
                // Restores the snapshot taken in InitializeAsync. Outside edit mode that snapshot
                // is still the default: quantity 0 and an empty list. So cancelling a new item
                // leaves it with quantity 0 and no forced modifiers.
                ItemViewModelCurrent.Quantity = QuantityCurrentForCancel;
                ItemViewModelCurrent.SubItemForcedModifierViewModels = new ObservableCollection<SubItemViewModel>(listSubItemCurrentForCancel);
                MessagingCenter.Send(this.ItemViewModelCurrent, "OpenForceModifier", true);
                
                OnDispose();
                await _navigationService.NavigateBackAsync();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("CancelAsync() on ForceModifierViewModel", ex);
            }
        }
        #endregion

        #region --Initialize--
        /// <summary>
        /// data is tried first as EditForceMoidifierModel, whose SalesReceiptDetail is the item,
        /// and otherwise as a plain ItemViewModel. Any exception is logged, and the base
        /// initialisation still runs.
        /// </summary>
        public override Task InitializeAsync(object data)
        {
            try
            {
                EditForceMoidifierModel editForceMoidifier = data as EditForceMoidifierModel;
                ItemViewModel itemViewModel;
                if (editForceMoidifier == null)
                {
                    itemViewModel = data as ItemViewModel;
                }
                else
                {
                    itemViewModel = editForceMoidifier.SalesReceiptDetail;
                    _IsEditForceModifier = true;
                }
                // When neither cast yields an item, the navigation back stack is cleared before
                // the steps below run.
                if (itemViewModel == null)
                {
                    _navigationService.ClearBackStack();
                }
                #region == If Edit FM==
                if (_IsEditForceModifier)
                {
                    // This is the snapshot Cancel restores. The list is built from ShallowCopy of
                    // the item and of each of its modifiers before the JSON merge below adds new
                    // rows.
                    QuantityCurrentForCancel = itemViewModel.Quantity;
                    listSubItemCurrentForCancel = itemViewModel.ShallowCopy().SubItemForcedModifierViewModels.Select(o => o.ShallowCopy()).ToList();
                }
                #endregion=====================
                // Builds fresh modifier rows from the item's JSON definition. Rows that are not in
                // the item yet are appended with Quantity 0, and rows the item already has keep
                // their quantity and only take the new Order. For example, if the item holds A and
                // the JSON lists A and B, A is renumbered and B is added.
                List<SubItemViewModel> subItems = ConvertForcedModifierToListSubItem(itemViewModel.ForcedModifierTypeJson, itemViewModel);
                if (subItems != null && subItems.Count > 0)
                {
                    SubItemViewModel temp = null;
                    foreach (SubItemViewModel ob in subItems)
                    {
                        temp = itemViewModel.SubItemForcedModifierViewModels.Where(o => o.LevelID == ob.LevelID && o.SubItemID == ob.SubItemID).FirstOrDefault();
                        if (temp == null)
                        {
                            itemViewModel.SubItemForcedModifierViewModels.Add(ob);
                        }
                        else
                        {
                            temp.Order = ob.Order;
                        }
                    }
                }

                ItemViewModelCurrent = itemViewModel;
                // Groups the master list by LevelID, skipping rows with an empty LevelID, and
                // takes one copy per level as the level entry.
                ListLevelForceModifier = new ObservableCollection<SubItemViewModel>(itemViewModel.SubItemForcedModifierViewModels.Where(o => !string.IsNullOrEmpty(o.LevelID)).GroupBy(x => new { x.LevelID }).Select(g => g.First().ShallowCopy()).OrderBy(o => o.LevelID));
                foreach (SubItemViewModel sub in ListLevelForceModifier)
                {
                    // Each level's rows are the item's own objects, filtered by LevelID and sorted
                    // by the Order given during parsing.
                    sub.ListItemModifier = new ObservableCollection<SubItemViewModel>(itemViewModel.SubItemForcedModifierViewModels.Where(o => o.LevelID == sub.LevelID).OrderBy(o => o.Order));
                    sub.ModifierString = string.Empty;
                    foreach (SubItemViewModel item in sub.ListItemModifier)
                    {
                        // Rows that are still unselected but have a positive MinQty get selected
                        // automatically. For example, MinQty 2 gives Quantity 1,
                        // QuantityForceModifier 2, the selected colours, and "Name(2)" in the
                        // level summary.
                        if (item.Quantity <= 0 && item.MinQty > 0)
                        {
                            item.Quantity = 1;
                            item.QuantityForceModifier = item.MinQty;
                            item.BackGroundColor = BackgroundColorModifierSelected;
                            item.TextColor = TextColorModifierSelected;
                        }
                        else if (item.Quantity <= 0)
                        {
                            item.BackGroundColor = BackgroundColorModifierDefault;
                            item.TextColor = TextColorModifierDefault;
                            continue;
                        }
                        string modify = item.ItemNameModify;
                        // Only quantities above 0.001 are appended in brackets, and entries are
                        // joined with "; ". For example, "Rice(2); Egg" results.
                        if (item.QuantityForceModifier > 0.001M)
                        {
                            modify += "(" + item.QuantityForceModifier.ToString() + ")";
                        }
                        sub.ModifierString += string.IsNullOrEmpty(sub.ModifierString) ? modify : "; " + modify;
                    }
                    sub.BackGroundColor = BackgroundColorDefault;
                    sub.TextColor = TextColorDefault;
                }
                // Picks the level to highlight first. In edit mode this is the level of the
                // modifier being edited, when it is found; otherwise it is the first level. The
                // check on ItemSelectedItem being null keeps an existing selection.
                if (ItemSelectedItem == null && ListLevelForceModifier.Count > 0)
                {
                    #region == Neu dang edit force modifier (xu ly de hien thi chinh xac level forcemodifier tu so forcemodifier)==
                    if (editForceMoidifier != null && editForceMoidifier.SubForceModifier != null)
                    {
                        var itemFocus = ListLevelForceModifier.Where(o => o.LevelID == editForceMoidifier.SubForceModifier.LevelID).FirstOrDefault();
                        var index = ListLevelForceModifier.IndexOf(itemFocus);
                        if (index == -1)
                        {
                            ItemSelectedItem = ListLevelForceModifier[0];
                        }
                        else
                        {
                            ItemSelectedItem = ListLevelForceModifier[index];
                        }
                    }
                    else
                    {
                        ItemSelectedItem = ListLevelForceModifier[0];
                    }
                    #endregion===============================================
                    ItemSelectedItem.BackGroundColor = BackgroundColorSelected;
                    ItemSelectedItem.TextColor = TextColorSelected;
                }

            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InitializeAsync on SalesViewModel", ex);
            }

            return base.InitializeAsync(data);
        }
        #endregion

        /// <summary>
        /// Adds nothing beyond the base behaviour when the view is returned to.
        /// </summary>
        public override Task OnViewIsBacked()
        {

            return base.OnViewIsBacked();
        }



        #region ============Event Select Item ForceMofifier==========
        /// <summary>
        /// obj is the tapped modifier row. The level limit rules are checked before the level
        /// summary and jump logic run. The popup branch returns early, and OKQuantity finishes that
        /// path.
        /// </summary>
        private void OnClickItemModifierAsync(object obj)
        {
            try
            {
                SubItemViewModel subItem = obj as SubItemViewModel;
                if (subItem == null)
                {
                    return;
                }
                // The item quantity is raised to at least 1, so a row turned on below never
                // receives 0 from it.
                ItemViewModelCurrent.Quantity = ItemViewModelCurrent.Quantity <= 0 ? 1 : ItemViewModelCurrent.Quantity;
                // Looks the row up in the master list by LevelID and SubItemID. Because level
                // lists share objects with that list, this is normally the tapped object itself.
                SubItemViewModel modifier = ItemViewModelCurrent.SubItemForcedModifierViewModels.Where(o => o.LevelID == subItem.LevelID && o.SubItemID == subItem.SubItemID).FirstOrDefault();
                if (modifier != null)
                {
                    // A modifier whose MinQty and MaxQty are both 1 is selected by InitializeAsync
                    // and can't be toggled; every tap on it shows this warning.
                    if (modifier.MaxQty == 1 && modifier.MinQty == 1)
                    {
                        string mess = $"Unable to remove \"{modifier.ItemName}\"." + $"\nMinimum quantity of modifiers allows: 1" + $"\nSelected modifier(s): 1";
                        _dialogService.ShowDialog(mess, "LIMIT EXCEEDED", "OK", eMessage.Warning);
                        return;
                    }

                    //them force modifier cho item
                    //Uu tien kiem tra gioi han modifier trong level
                    if (ItemSelectedItem.LevelMaxQty == 1)
                    {
                        // When the level allows only one modifier, it behaves like a single
                        // choice. A locked Min=Max=1 modifier in the level blocks the tap.
                        // Otherwise every other selected row of the level is cleared before the
                        // tapped one toggles.
                        var ItemLevels = ItemViewModelCurrent.SubItemForcedModifierViewModels.Where(o => o.LevelID == subItem.LevelID && o.MaxQty == 1 && o.MinQty == 1 && o.IsForceModifier);
                        if (ItemLevels != null && ItemLevels.Count() > 0)
                        {
                            string mess = $"Adding \"{modifier.ItemName}\" into this level exceeds limit."
                                        + $"\nMaximum quantity of modifiers allows in this level: 1"
                                        + $"\nSelected modifier(s): 1";
                            _dialogService.ShowDialog(mess, "LIMIT EXCEEDED", "OK", eMessage.Warning);
                            return;
                        }
                        var Subs = ItemViewModelCurrent.SubItemForcedModifierViewModels.Where(o => o.LevelID == subItem.LevelID && o.SubItemID != subItem.SubItemID && o.Quantity > 0 && o.IsForceModifier);
                        if (Subs != null && Subs.Count() > 0)
                        {
                            foreach (SubItemViewModel sub in Subs)
                            {
                                sub.Quantity = 0;
                                sub.BackGroundColor = BackgroundColorModifierDefault;
                                sub.TextColor = TextColorModifierDefault;
                                // Assigning the row back at its own index raises a replace
                                // notification, so the list redraws the new colours.
                                var index = ItemSelectedItem.ListItemModifier.IndexOf(sub);
                                if (index != -1)
                                {
                                    ItemSelectedItem.ListItemModifier[index] = sub;
                                }
                            }
                        }
                        // subItem.Quantity is read before modifier.Quantity is written. A row
                        // already selected goes to 0, and an unselected one takes the item
                        // quantity. For example, with item quantity 3, the first tap gives 3 and
                        // the second gives 0.
                        modifier.Quantity = subItem.Quantity > 0 ? 0 : ItemViewModelCurrent.Quantity;
                        modifier.BackGroundColor = modifier.Quantity == 0 ? BackgroundColorModifierDefault : BackgroundColorModifierSelected;
                        modifier.TextColor = modifier.Quantity == 0 ? TextColorModifierDefault : TextColorModifierSelected;
                    }
                    else if (subItem.MaxQty < 2) //chi co 1 item duoc chon
                    {
                        // For MaxQty 0 or 1, turning a row on is refused when the level is already
                        // full. Turning a row off is always allowed.
                        if (!CheckItemLevelMaxQty(subItem))
                        {
                            return;
                        }
                        modifier.Quantity = subItem.Quantity > 0 ? 0 : ItemViewModelCurrent.Quantity;
                        modifier.BackGroundColor = modifier.Quantity == 0 ? BackgroundColorModifierDefault : BackgroundColorModifierSelected;
                        modifier.TextColor = modifier.Quantity == 0 ? TextColorModifierDefault : TextColorModifierSelected;
                    }
                    else //hien popup cho nhap number
                    {
                        // Opens the popup with the row's current QuantityForceModifier, or "1"
                        // when it is 0. Setting ClearQuantityOld makes the first key replace that
                        // text.
                        ClearQuantityOld = true;
                        PopupQuantityVisible = true;
                        QuantitySubItemModifier = modifier.QuantityForceModifier == 0 ? "1" : modifier.QuantityForceModifier.ToString("#,##0.###");
                        SubItemModifierForQuantity = modifier;
                        return;
                    }
                }
                if (ItemSelectedItem != null)
                {
                    // The tapped row is put back at its index to refresh it. When it is not found,
                    // the whole collection is replaced so the view rebinds.
                    var indexModify = ItemSelectedItem.ListItemModifier.IndexOf(subItem);
                    if (indexModify != -1 && modifier != null)
                    {
                        ItemSelectedItem.ListItemModifier[indexModify] = modifier;
                    }
                    else
                    {
                        ItemSelectedItem.ListItemModifier = new ObservableCollection<SubItemViewModel>(ItemSelectedItem.ListItemModifier);
                    }
                    ItemSelectedItem.ModifierString = string.Empty;
                    foreach (var item in ItemSelectedItem.ListItemModifier)
                    {
                        // Unselected rows get their display name reset to ItemName. The summary is
                        // rebuilt from the selected rows only, using the same format as
                        // InitializeAsync.
                        if (item.Quantity <= 0)
                        {
                            item.ItemNameModify = item.ItemName;
                        }
                        else
                        {
                            string modify = item.ItemNameModify;
                            if (item.QuantityForceModifier > 0.001M)
                            {
                                modify += $"({item.QuantityForceModifier.ToString()})";
                            }
                            ItemSelectedItem.ModifierString += string.IsNullOrEmpty(ItemSelectedItem.ModifierString) ? modify : "; " + modify;
                        }
                    }
                    // Runs after the summary is updated, so a level that has just become full can
                    // move the focus to the next level.
                    CheckItemJumpWhenMax();
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("SetForceModifierForItem on SalesViewModel", ex);
            }
        }
        #endregion================================================

        /// <summary>
        /// Converts the JSON array of ForcedModifier into new, unselected rows for ItemParent. An
        /// empty string or an empty array gives an empty list.
        /// </summary>
        List<SubItemViewModel> ConvertForcedModifierToListSubItem(string strforcedModifier, ItemViewModel ItemParent)
        {
            if (string.IsNullOrEmpty(strforcedModifier))
            {
                return new List<SubItemViewModel>();
            }
            List<SubItemViewModel> listResult = new List<SubItemViewModel>();
            try
            {
                // A parse failure, or a limit value that Convert can't turn into a number, lands
                // in the catch, and the rows built so far are returned.
                var forcedModifiers = JsonConvert.DeserializeObject<List<ForcedModifier>>(strforcedModifier);
                if (forcedModifiers == null || forcedModifiers.Count == 0)
                {
                    return new List<SubItemViewModel>();
                }
                Item other;
                SubItemViewModel subitem;
                int order = 1;
                foreach (ForcedModifier modifier in forcedModifiers)
                {
                    // Entries without a SubItemID, or whose item is not in
                    // QOrderDBStatic.ListAllItem, are skipped, and Order counts only the kept
                    // ones. For example, [no id, Y, Z] gives Y order 1 and Z order 2.
                    if (string.IsNullOrEmpty(modifier.SubItemID))
                    {
                        continue;
                    }
                    other = QOrderDBStatic.ListAllItem.FirstOrDefault(o => o.ItemID == modifier.SubItemID);
                    if (other == null)
                    {
                        continue;
                    }
                    // QuantityForceModifier starts at MinQty and Quantity at 0. AllowSkip is false
                    // when its text is empty.
                    subitem = new SubItemViewModel()
                    {
                        GroupItemID = ItemParent.GroupItemID,
                        ItemID = ItemParent.ItemID,
                        SubItemID = other.ItemID,
                        ItemName = other.ItemName,
                        LevelID = modifier.LevelID,
                        MaxQty = Convert.ToInt32(modifier.MaxQty),
                        MinQty = Convert.ToInt32(modifier.MinQty),
                        LevelMaxQty = Convert.ToInt32(modifier.LevelMaxQty),
                        LevelMinQty = Convert.ToInt32(modifier.LevelMinQty),
                        JumpWhenMax = Convert.ToBoolean(modifier.JumpWhenMax),
                        QuantityForceModifier = Convert.ToInt32(modifier.MinQty),
                        LevelDescription = modifier.LevelDescription,
                        AllowSkip = !string.IsNullOrEmpty(modifier.AllowSkip) && Convert.ToBoolean(modifier.AllowSkip),
                        Quantity = 0,
                        RegularPrice = other.RegularPrice,
                        ChangePrice = other.ChangePrice,
                        VisibleImageMinus = false,
                        VisibleQuantity = false,
                        PriceInitial = "p",
                        Attribute = "F",
                        Order = order++,
                        ItemNameModify = other.ItemName,
                        IsModifierCombine = other.IsModifierCombine.GetValueOrDefault()
                    };
                    listResult.Add(subitem);
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("ConvertForcedModifierToListSubItem on SalesViewModel", ex);
            }
            return listResult;
        }

        /// <summary>
        /// Handles the level list's selection change. The previous level gets the default colours
        /// and the new one the selected colours. Each is assigned back at its index so the view
        /// redraws, and only the first added and first removed items are used.
        /// </summary>
        public void ListViewForceModifier_SelectionChanged(object sender, Syncfusion.ListView.XForms.ItemSelectionChangedEventArgs e)
        {
            try
            {
                if (e.AddedItems != null && e.AddedItems.Count > 0)
                {
                    var newItem = e.AddedItems[0] as SubItemViewModel;
                    var newIndex = ListLevelForceModifier.IndexOf(newItem);
                    var oldItem = e.RemovedItems[0] as SubItemViewModel;
                    var oldIndex = ListLevelForceModifier.IndexOf(oldItem);
                    if (oldIndex != -1)
                    {
                        oldItem.BackGroundColor = BackgroundColorDefault;
                        oldItem.TextColor = TextColorDefault;
                        ListLevelForceModifier[oldIndex] = oldItem;
                    }
                    if (newIndex != -1)
                    {
                        newItem.BackGroundColor = BackgroundColorSelected;
                        newItem.TextColor = TextColorSelected;
                        ListLevelForceModifier[newIndex] = newItem;
                    }
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("ListViewForceModifier_SelectionChanged on ForceModifierViewModel", ex);
            }

        }

        #region==========Popup Quantity & Keyboard for it=========
        /// <summary>
        /// Handles the keypad. obj is the key text: "." adds a decimal point once, "clear" removes
        /// the last character, and any other key is appended.
        /// </summary>
        void InputQuantity(object obj)
        {
            string input = obj.ToString();
            string value = this.ClearQuantityOld ? string.Empty : QuantitySubItemModifier; ;
            switch (input)
            {

                case ".":
                    if (!value.Contains("."))
                    {
                        value += input;
                        QuantitySubItemModifier = value;
                    }
                    break;
                case "clear":
                    if (value.Length > 0)
                    {
                        value = value.Remove(value.Length - 1, 1);
                        QuantitySubItemModifier = value;
                    }
                    break;
                default:
                    //Kiem tra do dai truoc khi them vao chuoi
                    if (value.Length > 8)
                    {
                        // The limits allow at most four digits before the point and three after
                        // it. For example, "1.23" plus 4 gives "1.234", while "1.234" plus 5 and
                        // "1234" plus 5 are both refused.
                        return;
                    }
                    if (value.Contains("."))
                    {
                        var dex = value.Split('.')[1];
                        if (dex.Length > 2)
                        {
                            return;
                        }
                    }
                    else if (value.Length > 3)
                    {
                        return;
                    }
                    value += input;
                    QuantitySubItemModifier = value;
                    break;
            }
            // The flag is cleared even when nothing was appended. So "clear" pressed right after
            // the popup opens leaves the old text, and the next key appends to it.
            this.ClearQuantityOld = false;
        }

        /// <summary>
        /// Only hides the popup. The row, QuantitySubItemModifier and SubItemModifierForQuantity
        /// keep their values.
        /// </summary>
        void CancelQuantity(object obj)
        {
            PopupQuantityVisible = false;
        }

        void OKQuantity(object obj)
        {
            // Set first, so that after a rejected value the next key replaces the restored text
            // instead of appending to it.
            ClearQuantityOld = true;
            SubItemModifierForQuantity = ItemViewModelCurrent.SubItemForcedModifierViewModels.Where(o => o.LevelID == SubItemModifierForQuantity.LevelID && o.SubItemID == SubItemModifierForQuantity.SubItemID).FirstOrDefault();
            if (SubItemModifierForQuantity == null)
            {
                return;
            }
            // This is the text restored into the popup when a limit rejects the input.
            string strSubItemModifierForQuantityCurrent = SubItemModifierForQuantity.QuantityForceModifier == 0 ? "1" : SubItemModifierForQuantity.QuantityForceModifier.ToString();
            //chuyen doi tu chuoi thanh so
            string title = string.Empty;
            // Empty or unparsable text, such as ".", leaves inputQty at 0.
            decimal inputQty = 0;
            if (!string.IsNullOrEmpty(QuantitySubItemModifier))
            {
                decimal.TryParse(QuantitySubItemModifier, out inputQty);
            }

            //kiem tra so luong trong gioi han min.
            if (SubItemModifierForQuantity.MinQty > 0 && SubItemModifierForQuantity.MinQty > inputQty)
            {
                // A MinQty of 0 means no minimum. For example, with MinQty 2 an input of 1 is
                // refused.
                title = $"Minimum quantity of \"{SubItemModifierForQuantity.ItemName}\" allowed =  {SubItemModifierForQuantity.MinQty.ToString()}";
                _dialogService.ShowDialog(title, "LIMIT EXCEEDED", "OK", eMessage.Warning);
                QuantitySubItemModifier = strSubItemModifierForQuantityCurrent;
                return;
            }

            //Kiem tra so luong trong gioi han max
            if (SubItemModifierForQuantity.MaxQty > 0 && SubItemModifierForQuantity.MaxQty < inputQty)
            {
                // A MaxQty of 0 means no maximum; a positive MaxQty caps the single row.
                title = $"Unable to add {QuantitySubItemModifier} \"{SubItemModifierForQuantity.ItemName}\"";
                title += $"\nMaximum quantity of \"{SubItemModifierForQuantity.ItemName}\" allowed =  {SubItemModifierForQuantity.MaxQty.ToString()}";
                _dialogService.ShowDialog(title, "LIMIT EXCEEDED", "OK", eMessage.Warning);
                QuantitySubItemModifier = strSubItemModifierForQuantityCurrent;
                return;
            }

            //Kiem tra gioi han trong Level (sua lai han muc so luong cho phep them tren tung Item)
            decimal quantityCurrentItem = 0;
            // The other rows of the level count their QuantityForceModifier, plus 1 for each
            // selected row with QuantityForceModifier 0. For example, with LevelMaxQty 5, another
            // row at 2 and one selected at 0, the count is 3. An input of 3 is then refused, and
            // the message reports 2 more allowed.
            foreach (SubItemViewModel subIte in ItemSelectedItem.ListItemModifier.Where(o => o.LevelID == SubItemModifierForQuantity.LevelID && o.SubItemID != SubItemModifierForQuantity.SubItemID && o.QuantityForceModifier > 0))
            {
                quantityCurrentItem += subIte.QuantityForceModifier;
            }
            quantityCurrentItem += ItemSelectedItem.ListItemModifier.Where(o => o.LevelID == SubItemModifierForQuantity.LevelID && o.SubItemID != SubItemModifierForQuantity.SubItemID && o.Quantity > 0 && o.QuantityForceModifier == 0).Count();
            if (ItemSelectedItem.LevelMaxQty > 0 && ItemSelectedItem.LevelMaxQty < quantityCurrentItem + inputQty)
            {
                title = $"Add {QuantitySubItemModifier} \"{ItemSelectedItem.ItemName}\" into this level exceeds limit.";
                title += $"\nMaximum quantity of modifiers allowed in this level: {ItemSelectedItem.LevelMaxQty.ToString()}";
                title += $"\nSelected modifier(s): {quantityCurrentItem.ToString("#,##0.###")}";
                title += $"\nAdditional modifier(s) allowed to add: {ItemSelectedItem.LevelMaxQty - quantityCurrentItem}";
                _dialogService.ShowDialog(title, "LIMIT EXCEEDED", "OK", eMessage.Warning);
                QuantitySubItemModifier = strSubItemModifierForQuantityCurrent;
                return;
            }
            PopupQuantityVisible = false;
            // Accepted input is applied. A row quantity is the item quantity times the modifier
            // quantity; for example, item 2 and input 1.5 give 3. An input of 0, when allowed,
            // deselects the row.
            SubItemModifierForQuantity.QuantityForceModifier = inputQty;
            SubItemModifierForQuantity.Quantity = ItemViewModelCurrent.Quantity * SubItemModifierForQuantity.QuantityForceModifier;
            SubItemModifierForQuantity.BackGroundColor = SubItemModifierForQuantity.Quantity == 0 ? BackgroundColorModifierDefault : BackgroundColorModifierSelected;
            SubItemModifierForQuantity.TextColor = SubItemModifierForQuantity.Quantity == 0 ? TextColorModifierDefault : TextColorModifierSelected;
            if (ItemSelectedItem != null)
            {
                // Refreshes the row, rebuilds the level summary and checks the level jump, in the
                // same way as after a tap.
                var indexModify = ItemSelectedItem.ListItemModifier.IndexOf(SubItemModifierForQuantity);
                if (indexModify != -1 && SubItemModifierForQuantity != null)
                {
                    ItemSelectedItem.ListItemModifier[indexModify] = SubItemModifierForQuantity;
                }
                else
                {
                    ItemSelectedItem.ListItemModifier = new ObservableCollection<SubItemViewModel>(ItemSelectedItem.ListItemModifier);
                }
                ItemSelectedItem.ModifierString = string.Empty;
                foreach (var item in ItemSelectedItem.ListItemModifier)
                {
                    if (item.Quantity <= 0)
                    {
                        item.ItemNameModify = item.ItemName;
                    }
                    else
                    {
                        string modify = item.ItemNameModify;
                        if (item.QuantityForceModifier > 0.001M)
                        {
                            modify += "(" + item.QuantityForceModifier.ToString() + ")";
                        }
                        ItemSelectedItem.ModifierString += string.IsNullOrEmpty(ItemSelectedItem.ModifierString) ? modify : "; " + modify;
                    }
                }
                CheckItemJumpWhenMax();
            }
        }
        #endregion==============================Popup Quantity & Keyboard for it================================

        #region =======Check Modifers Gioi Han Trong Level=============
        /// <summary>
        /// Checks each level in turn. The first level whose selected count is below LevelMinQty
        /// shows a warning and returns false. For example, LevelMinQty 2 with a single row at 1
        /// blocks Done.
        /// </summary>
        public bool CheckAllLevelMinQty()
        {
            if (ListLevelForceModifier != null && ListLevelForceModifier.Count > 0)
            {
                decimal quantityInLevel = 0;
                foreach (SubItemViewModel model in ListLevelForceModifier)
                {
                    //So modifiers da dc chon hien tai
                    quantityInLevel = SumLevelQtyCurrent(model);
                    if (model.LevelMinQty > 0 && model.LevelMinQty > quantityInLevel)
                    {
                        // hien ra loi neu chua Select
                        string mess = $"Minimum modifiers for this level is {model.LevelMinQty.ToString()}";
                        mess += $"\nPlease select modifier of \"{model.LevelDescription}\"";
                        _dialogService.ShowDialog(mess, "Warning", "OK", eMessage.Warning);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Kiem tra xem chu sua ModifierLevel
        /// </summary>
        /// <returns></returns>
        public bool CheckItemLevelMinQty()
        {
            // Applies the same minimum check as CheckAllLevelMinQty, but to the current level
            // only.
            if (ItemSelectedItem != null)
            {
                decimal quantityInLevel = SumLevelQtyCurrent(ItemSelectedItem);
                if (ItemSelectedItem.LevelMinQty > 0 && ItemSelectedItem.LevelMinQty > quantityInLevel)
                {
                    // hien ra loi neu chua Select
                    string mess = $"Minimum modifiers for this level is {ItemSelectedItem.LevelMinQty.ToString()}";
                    mess += $"\nPlease select modifier of \"{ItemSelectedItem.LevelDescription}\"";
                    _dialogService.ShowDialog(mess, "Warning", "OK", eMessage.Warning);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Kiem tra gioi han modifier co trong level hay khong
        /// </summary>
        /// <returns>True: Selected mac than level, False: chua thi item</returns>
        private bool CheckItemLevelMaxQty(SubItemViewModel subItem)
        {
            // Checks only when the row is being turned on (Quantity 0). It refuses when the level
            // count already equals a positive LevelMaxQty.
            if (ItemSelectedItem != null && subItem.Quantity == 0)
            {
                decimal quantityCurrentInLevel = SumLevelQtyCurrent(ItemSelectedItem);
                if (ItemSelectedItem.LevelMaxQty > 0 && ItemSelectedItem.LevelMaxQty == quantityCurrentInLevel)
                {
                    string mess = $"Adding \"{subItem.ItemName}\" into this level exceeds limit.";
                    mess += $"\nMaximum quantity of modifiers allows in this level: {ItemSelectedItem.LevelMaxQty.ToString()}";
                    mess += $"\nSelected modifier(s): {ItemSelectedItem.LevelMaxQty.ToString()}";
                    _dialogService.ShowDialog(mess, "LIMIT EXCEEDED", "OK", eMessage.Warning);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// When the current level has JumpWhenMax set and its count equals LevelMaxQty, the focus
        /// and highlight move to the next level. The last level keeps the focus.
        /// </summary>
        private void CheckItemJumpWhenMax()
        {
            if (ItemSelectedItem.JumpWhenMax)
            {
                decimal quantityInLevel = SumLevelQtyCurrent(ItemSelectedItem);
                if (ItemSelectedItem.LevelMaxQty > 0 && ItemSelectedItem.LevelMaxQty == quantityInLevel)
                {
                    var index = ListLevelForceModifier.IndexOf(ItemSelectedItem);
                    if (index != -1 && index != ListLevelForceModifier.Count - 1)
                    {
                        ItemSelectedItem.BackGroundColor = BackgroundColorDefault;
                        ItemSelectedItem.TextColor = TextColorDefault;
                        ItemSelectedItem = ListLevelForceModifier[index + 1];
                        ItemSelectedItem.BackGroundColor = BackgroundColorSelected;
                        ItemSelectedItem.TextColor = TextColorSelected;
                    }
                }
            }
        }

        /// <summary>
        /// Xem cong so modifier trong level da chon hay chua
        /// </summary>
        /// <param name="subItem"></param>
        /// <returns></returns>
        private decimal SumLevelQtyCurrent(SubItemViewModel subItem)
        {
            // Adds the QuantityForceModifier of every row where it is positive, plus 1 for each
            // selected row where it is 0. For example, rows at 2 and at 0 with Quantity 1 give 3.
            // The first sum includes rows whose Quantity is 0.
            decimal quantityResult = subItem.ListItemModifier.Where(o => o.QuantityForceModifier > 0).Sum(o => o.QuantityForceModifier);
            quantityResult += subItem.ListItemModifier.Where(o => o.Quantity > 0 && o.QuantityForceModifier == 0).Count();
            return quantityResult;
        }
        #endregion=======================================

                
        /// <summary>
        /// Drops the lists, the current item, the Cancel snapshot and all commands, then forces a
        /// garbage collection. Done and Cancel call it only after their message is sent.
        /// </summary>
        protected void OnDispose()
        {
            ListLevelForceModifier = null;
            ItemSelectedItem = null;
            CancelCommand = null;
            CancelQuantityCommand = null;
            DoneCommand = null;
            InputQuantityCommand = null;
            OKQuantityCommand = null;
            OnClickItemModifierCommand = null;
            ItemViewModelCurrent = null;
            QuantitySubItemModifier = string.Empty;
            QuantityCurrentForCancel = decimal.Zero;
            listSubItemCurrentForCancel = null;
            GC.Collect();
        }
    }
}
