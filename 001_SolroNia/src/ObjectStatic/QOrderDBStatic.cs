/*
 * Process-wide static cache of lists for the sales screens: areas, items, categories, taxes,
 * tables, modifiers, terminals, configuration, employees and security rights, plus category view
 * models split by sales channel. The lists are not filled here; each stays null until other code
 * assigns it. Every reader shares the same instances. The two Init methods reset the quantity and
 * receipt state on the cached item view models so a new order starts from zero. GetAgainStores
 * reloads the store list from ConfigurationService and replaces the current store in AppSettings.
 * TimeClockService later reads that store.
 */
using SolroNia.Models;
using SolroNia.Model;
using SolroNia.Model.RootObject;
using SolroNia.Services.Data;
using SolroNia.Utility;
using SolroNia.Utility.Logs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolroNia.ObjectStatic
{
    /// <summary>
    /// All members are static, so an assignment from any screen is seen by every other screen.
    /// </summary>
    public class QOrderDBStatic
    {
        public static List<Area> ListArea { get; set; }
        public static List<Item> ListAllItem { get; set; }
        public static List<Category> ListAllCategory { get; set; }

        public static List<TaxCode> ListAllTaxCode { get; set; }
        public static List<TaxCodeDetail> ListAllTaxCodeDetail { get; set; }

        public static List<TaxAuthority> ListAllTaxAuthority { get; set; }
        public static List<Table> ListAllTable { get; set; }
        public static List<ItemDepartmentModifiers> ListAllItemDepartmentModifiers { get; set; }
        public static List<ForceModifierTemplates> ListAllForceModifierTemplates { get; set; }
        public static List<TerminalInfo> ListTerminalInfo { get; set; }
        public static List<Configuration> ListConfiguration { get; set; }
        public static List<SaleTypesModel> ListSaleTypes { get; set; }
        public static List<AutoSendMesssage> ListAutoSendMesssage { get; set; }
        public static List<Employee> ListAllEmployee { get; set; }

        public static List<AreaModel> ListAreasForSales { get; set; }
        public static List<ItemViewModel> ListAllItemViewModelForSales { get; set; }
        public static List<Model.CustomObject.CategoryViewModel> ListAllCategoryViewModelForSales { get; set; }
        public static List<Model.CustomObject.CategoryViewModel> ListAllCategoryViewModelForSelfOrder { get; set; }

        public static List<EmployeeSecurityGroup> ListAllEmployeeSecurityGroups { get; set; }
        public static List<SecurityGroupRightDetails> ListAllSecurityGroupRightDetails { get; set; }
        public static List<TerminalDetails> ListTerminalDetails { get; set; }
        public static List<TimeCategoryAndDetail> ListTimeCategoryAndDetail { get; set; }

        public static List<Item> ListSpecialItems { get; set; }
        public static List<ItemViewModel> ListSpecialItemViewModel { get; set; }

        public static List<Model.CustomObject.CategoryViewModel> ListCategoryFullService { get; set; }
        public static List<Model.CustomObject.CategoryViewModel> ListCategoryQuickService { get; set; }
        public static List<Model.CustomObject.CategoryViewModel> ListCategoryDoorDash { get; set; }
        public static List<Model.CustomObject.CategoryViewModel> ListCategoryGubhub { get; set; }
        public static List<Model.CustomObject.CategoryViewModel> ListCategoryUberEats { get; set; }
        public static List<Model.CustomObject.CategoryViewModel> ListCategoryDelivery { get; set; }
        public static List<Model.CustomObject.CategoryViewModel> ListCategoryPostmates { get; set; }
        public static List<Model.CustomObject.CategoryViewModel> ListCategoryBento { get; set; }
        public static List<Model.CustomObject.CategoryViewModel> ListCategoryBentocart { get; set; }
        public static List<Model.CustomObject.CategoryViewModel> ListCategoryFuantuan { get; set; }
        public static List<Model.CustomObject.CategoryViewModel> ListCategoryTock { get; set; }
        public static List<Model.CustomObject.CategoryViewModel> ListCategoryTuango { get; set; }
        public static List<Model.CustomObject.CategoryViewModel> ListCategoryWalkin { get; set; }
        public static List<FeatureModel> ListFeatures { get; set; }

        /// <summary>
        /// Clears order state on visible items whose Quantity is above zero. Hidden items keep
        /// their values.
        /// </summary>
        public static void InitItemViewModelForSales()
        {
            try
            {
                // The list may not have been loaded yet. A null list is skipped rather than
                // treated as an error.
                if (ListAllItemViewModelForSales != null)
                {
                    // All is used only to walk the matches. The lambda always returns true because
                    // All stops at the first false, and returning true lets every match be reset.
                    ListAllItemViewModelForSales.Where(p => p.Quantity > 0 && p.IsVisible).All(o =>
                    {
                        o.Quantity = 0;
                        o.VisibleImageMinus = o.VisibleQuantity = false;
                        o.IsExistsReceipt = false;
                        // Restores the shown name to the base ItemName, dropping any text added
                        // while the item was in the order.
                        o.ItemNameModify = o.ItemName;
                        return true;
                    });
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed. Items reset before the failure stay
                // reset.
                MireTraOderLogger.Error("InitItemViewModelForSales on DatabaseHelper", ex);
            }
        }

        /// <summary>
        /// Same reset as InitItemViewModelForSales, but without the IsVisible filter. Every item
        /// with Quantity above zero is cleared, hidden ones included.
        /// </summary>
        public static void InitCategoryForSelfOrder()
        {
            try
            {
                if (ListAllItemViewModelForSales != null)
                {
                    ListAllItemViewModelForSales.Where(p => p.Quantity > 0).All(o =>
                    {
                        o.Quantity = 0;
                        o.VisibleImageMinus = o.VisibleQuantity = false;
                        o.IsExistsReceipt = false;
                        o.ItemNameModify = o.ItemName;
                        return true;
                    });
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InitItemViewModelForSales on DatabaseHelper", ex);
            }
        }

        /// <summary>
        /// Fetches the store list as JSON and keeps only the first store.
        /// </summary>
        public static void GetAgainStores() 
        {
            try
            {
                ConfigurationService configurationService = new ConfigurationService();
                RootModel rootModel = JsonConvert.DeserializeObject<RootModel>(configurationService.GetAllStores());
                // If the reply is null, has no Stores, or has an empty Stores list, both
                // AppSettings values keep their previous store.
                if (rootModel != null && rootModel.Stores != null && rootModel.Stores.Count > 0)
                {
                    // The same store is kept in two forms, as a JSON string in Store and as an
                    // object in StoreCurrent. Both are set together so they stay the same.
                    AppSettings.Store = JsonConvert.SerializeObject(rootModel.Stores[0]);
                    AppSettings.StoreCurrent = rootModel.Stores[0];
                }
            }
            catch (Exception ex)
            {
                // Bad JSON or a failed call ends here. The error is logged and the old store
                // values remain.
                MireTraOderLogger.Error("GetAgainStores On QOrderDBStatic", ex);
            }
        }
    }
}
