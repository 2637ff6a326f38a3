/*
 * Opens the app's local SQLite database, makes sure its tables exist, and loads their rows into
 * the static lists on QOrderDBStatic that the rest of the app reads. The connection lives in one
 * static field shared by every instance, so it is opened once and then reused. Callers must get a
 * connection first, either by constructing a DatabaseHelper or by calling OpenSQLiteConnection,
 * and then call InitAllDataFromDatabase. That method reads each table, rescales table positions,
 * and builds item and category view models, including one category list per sales channel.
 */
using SolroNia.Model.CustomObject;
using SolroNia.ObjectStatic;
using SolroNia.Utility;
using SolroNia.Utility.Logs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SolroNia.Database.Helpers
{
    /// <summary>
    /// Holds the shared connection and fills the in-memory lists; it keeps no per-instance state,
    /// so any number of instances share the same connection.
    /// </summary>
    public class DatabaseHelper
    {
        /// <summary>
        /// Static and public, so every DatabaseHelper instance and any other code reading
        /// DatabaseHelper.sqliteconnection sees the same connection; it stays null until
        /// OpenSQLiteConnection runs.
        /// </summary>
        public static SQLite.SQLiteConnection sqliteconnection;

        /// <summary>
        /// Opens the connection only when none exists yet, so creating more helpers later reuses
        /// the first connection and does not run table creation again.
        /// </summary>
        public DatabaseHelper()
        {
            if (sqliteconnection == null)
            {
                sqliteconnection = OpenSQLiteConnection();
            }
        }

        #region Common Functions

        /// <summary>
        /// Gets the platform-specific connection through Xamarin.Forms DependencyService, stores it
        /// in the static field, and creates the tables on it; table creation reads the static
        /// field, so the assignment must come first. Unlike the constructor, calling this directly
        /// always replaces the current connection.
        /// </summary>
        public static SQLite.SQLiteConnection OpenSQLiteConnection()
        {

            //Using Dependency Injection to inoke Platform SpecificCode - Interface refers to respective Platform Connection
            sqliteconnection = DependencyService.Get<ISqlConnection>().GetConnection();

            //Now create Tables By passing Object tpye As per Requirements
            CreateLocaldbTables();
            // The returned connection is the same object now held in the static field, so the
            // constructor's assignment of this result sets the field to the value it already
            // holds.
            return sqliteconnection;
        }

        /// <summary>
        /// Uses sqlite-net CreateTable, which creates a table for each model type only if it does
        /// not already exist, so running this on every open does not drop stored rows. A model type
        /// added to InitAllDataFromDatabase also needs a line here, or reading its table can fail.
        /// </summary>
        private static void CreateLocaldbTables()
        {
            //Database and Table initialization
            sqliteconnection.CreateTable<Model.Category>();
            sqliteconnection.CreateTable<Model.Area>();
            sqliteconnection.CreateTable<Model.Item>();
            sqliteconnection.CreateTable<Model.Table>();
            sqliteconnection.CreateTable<Model.Employee>();
            sqliteconnection.CreateTable<Model.TaxCode>();
            sqliteconnection.CreateTable<Model.TaxCodeDetail>();
            sqliteconnection.CreateTable<Model.TaxAuthority>();
            sqliteconnection.CreateTable<Model.ItemDepartmentModifiers>();
            sqliteconnection.CreateTable<Model.ForceModifierTemplates>();
            sqliteconnection.CreateTable<Model.TerminalInfo>();
            sqliteconnection.CreateTable<Model.Configuration>();
            sqliteconnection.CreateTable<Model.AutoSendMesssage>();
            sqliteconnection.CreateTable<Model.EmployeeSecurityGroup>();
            sqliteconnection.CreateTable<Model.SecurityGroupRightDetails>();
            sqliteconnection.CreateTable<Model.TerminalDetails>();
            sqliteconnection.CreateTable<Model.TimeCategoryAndDetail>();
        }

        #endregion

        /// <summary>
        /// Fills QOrderDBStatic in three stages: raw table lists, then derived view models, then
        /// the channel category lists built from those view models. Later stages read the lists set
        /// by earlier ones, so the order of the statements matters.
        /// </summary>
        public async Task InitAllDataFromDatabase()
        {
            // Any exception stops the load at the failing statement. Lists assigned before that
            // point hold fresh data, and the later ones keep whatever values they had before. The
            // error is logged and not rethrown, so callers cannot tell that the load failed.
            try
            {
                #region table to Lists

                // Each list is a full copy of its table taken at this moment. If sqliteconnection
                // is still null, this first line throws, the catch logs the error, and no list is
                // assigned.
                ObjectStatic.QOrderDBStatic.ListArea = DatabaseHelper.sqliteconnection.Table<Model.Area>().Select(data => data).ToList();
                // Categories are ordered by range, so the category view models built from this
                // list further down keep the same order.
                ObjectStatic.QOrderDBStatic.ListAllCategory = DatabaseHelper.sqliteconnection.Table<Model.Category>().OrderBy(data => data.range).ToList();
                // Items are sorted first by their category's range and then by ItemOrder. For
                // example, items with (CategoryRange, ItemOrder) of (2,1), (1,5) and (1,2) come
                // out as (1,2), (1,5), (2,1).
                ObjectStatic.QOrderDBStatic.ListAllItem = DatabaseHelper.sqliteconnection.Table<Model.Item>().OrderBy(data => data.CategoryRange).ThenBy(data => data.ItemOrder).ToList();
                ObjectStatic.QOrderDBStatic.ListAllTaxCode = DatabaseHelper.sqliteconnection.Table<Model.TaxCode>().Select(data => data).ToList();
                ObjectStatic.QOrderDBStatic.ListAllTaxCodeDetail = DatabaseHelper.sqliteconnection.Table<Model.TaxCodeDetail>().Select(data => data).ToList();
                ObjectStatic.QOrderDBStatic.ListAllTaxAuthority = DatabaseHelper.sqliteconnection.Table<Model.TaxAuthority>().Select(data => data).ToList();
                ObjectStatic.QOrderDBStatic.ListAllTable = DatabaseHelper.sqliteconnection.Table<Model.Table>().Select(data => data).ToList();
                ObjectStatic.QOrderDBStatic.ListAllItemDepartmentModifiers = DatabaseHelper.sqliteconnection.Table<Model.ItemDepartmentModifiers>().Select(data => data).ToList();
                ObjectStatic.QOrderDBStatic.ListAllForceModifierTemplates = DatabaseHelper.sqliteconnection.Table<Model.ForceModifierTemplates>().Select(data => data).ToList();
                ObjectStatic.QOrderDBStatic.ListTerminalInfo = DatabaseHelper.sqliteconnection.Table<Model.TerminalInfo>().Select(data => data).ToList();
                ObjectStatic.QOrderDBStatic.ListAllEmployee = DatabaseHelper.sqliteconnection.Table<Model.Employee>().Select(data => data).ToList();
                ObjectStatic.QOrderDBStatic.ListAutoSendMesssage = DatabaseHelper.sqliteconnection.Table<Model.AutoSendMesssage>().Select(data => data).ToList();
                ObjectStatic.QOrderDBStatic.ListAllEmployeeSecurityGroups = DatabaseHelper.sqliteconnection.Table<Model.EmployeeSecurityGroup>().Select(data => data).ToList();
                ObjectStatic.QOrderDBStatic.ListAllSecurityGroupRightDetails = DatabaseHelper.sqliteconnection.Table<Model.SecurityGroupRightDetails>().Select(data => data).ToList();
                ObjectStatic.QOrderDBStatic.ListTerminalDetails = DatabaseHelper.sqliteconnection.Table<Model.TerminalDetails>().Select(data => data).ToList();
                ObjectStatic.QOrderDBStatic.ListTimeCategoryAndDetail = DatabaseHelper.sqliteconnection.Table<Model.TimeCategoryAndDetail>().Select(data => data).ToList();
                // Reads the Item table a second time and keeps only rows whose DepartmentID is -2
                // or -3, with the oldest DateCreated first. These rows also appear in ListAllItem,
                // because that list has no filter.
                ObjectStatic.QOrderDBStatic.ListSpecialItems = DatabaseHelper.sqliteconnection.Table<Model.Item>().Where(data => data.DepartmentID == -2 || data.DepartmentID == -3).OrderBy(data => data.DateCreated).ToList();

                #endregion

                #region modify Item And Table

                // Divides each table's stored coordinates by 68. For example, a PositionX of 136
                // becomes 2. The list was just reloaded from the database, so the division runs
                // once per load and is not repeated on values that were already scaled.
                ObjectStatic.QOrderDBStatic.ListAllTable.ForEach(table =>
                {
                    table.PositionX = table.PositionX / 68;
                    table.PositionY = table.PositionY / 68;
                });

                // Builds one sales view model per item, in ListAllItem's order. ItemNameModify and
                // RegularPriceModify start as copies of the stored name and price, and Quantity
                // starts at 0. An empty colour becomes transparent. Image names get the
                // item-images folder prepended, or become empty when missing. Nullable fields fall
                // back to false or 0. A non-empty VisibleImgButton or VisibleImgDetail that
                // bool.Parse cannot read throws, which ends the load in the catch.
                ObjectStatic.QOrderDBStatic.ListAllItemViewModelForSales = QOrderDBStatic.ListAllItem?.Select(item => new Model.ItemViewModel()
                {
                    DepartmentID = item.DepartmentID,
                    DeptDeptID = item.DeptDeptID,
                    ItemID = item.ItemID,
                    ItemName = item.ItemName,
                    ItemNameModify = item.ItemName,
                    RegularPrice = item.RegularPrice,
                    RegularPriceModify = item.RegularPrice,
                    ForceModifierTemplateID = item.ForceModifierTemplateID,
                    Quantity = 0,
                    ChangePrice = item.ChangePrice,
                    Taxable = item.Taxable,
                    BackgroundColor = string.IsNullOrEmpty(item.BackgroundColor) ? Utility.Const.constColor.ColorTransparent : item.BackgroundColor,
                    UrlImage = string.IsNullOrEmpty(item.Image) ? string.Empty : AppSettings.Path_Folder_ItemImages + item.Image,
                    ItemTypeCode = item.ItemTypeCode,
                    UrlDetailImage = string.IsNullOrEmpty(item.DetailImage) ? string.Empty : AppSettings.Path_Folder_ItemImages + item.DetailImage,
                    DetailDescription = item.DetailDescription,
                    IsVisible = item.IsVisible,
                    ShortDescription = item.ShortDescription,
                    ServiceChargeTemplateID = item.ServiceChargeTemplateID.GetValueOrDefault(),
                    ServiceChargeTypeForItems = item.ServiceChargeTypeForItems.GetValueOrDefault(),
                    ServiceChargeValueForItems = item.ServiceChargeValueForItems.GetValueOrDefault(),
                    UseImageByType = string.IsNullOrEmpty(item.UseImageByType) ? string.Empty : item.UseImageByType,
                    VisibleItemImage = !string.IsNullOrEmpty(item.VisibleImgButton) && bool.Parse(item.VisibleImgButton),
                    VisibleImageItem = !string.IsNullOrEmpty(item.VisibleImgDetail) && bool.Parse(item.VisibleImgDetail),
                    IsModifierCombine = item.IsModifierCombine.GetValueOrDefault(),
                    IsOverwritePrintModifier = item.IsOverwritePrintModifier.GetValueOrDefault(),
                }).ToList();

                #endregion

                #region categoryViewModels

                // Keeps only categories with visible equal to 1, a range other than 0, and an id
                // of 0 or more. For example, a category with visible 1, range 0 and id 5 is
                // dropped. Each per-channel flag that is null in the database becomes false here,
                // so that category shows in no channel list.
                ObjectStatic.QOrderDBStatic.ListAllCategoryViewModelForSales = QOrderDBStatic.ListAllCategory
                    .Where(o => o.visible == 1 && o.range != 0 && o.id > -1)?
                    .Select(category => new CategoryViewModel()
                    {
                        ButtonHeight = category.ButtonHeight,
                        ButtonWidth = category.ButtonWidth,
                        ChildDeptID = category.ChildDeptID,
                        Code = category.Code,
                        Description = category.Description,
                        Font = category.Font,
                        id = category.id,
                        KitchenID = category.KitchenID,
                        Level = category.Level,
                        Margin = category.Margin,
                        BackgroundColor = category.BackgroundColor,
                        Markup = category.Markup,
                        name = category.name,
                        ParentDeptID = category.ParentDeptID,
                        range = category.range,
                        TaxCode = category.TaxCode,
                        TaxCodeID = category.TaxCodeID,
                        TextColor = category.TextColor,
                        visible = category.visible,
                        IsShowOnPOS = category.IsShowOnPOS.GetValueOrDefault(),
                        IsShowOnFullService = category.IsShowOnFullService.GetValueOrDefault(),
                        IsShowOnQuickService = category.IsShowOnQuickService.GetValueOrDefault(),
                        IsShowOnDoorDash = category.IsShowOnDoorDash.GetValueOrDefault(),
                        IsShowOnPostmates = category.IsShowOnPostmates.GetValueOrDefault(),
                        IsShowOnGrubHub = category.IsShowOnGrubHub.GetValueOrDefault(),
                        IsShowOnUberEat = category.IsShowOnUberEat.GetValueOrDefault(),
                        IsShowOnDelivery = category.IsShowOnDelivery.GetValueOrDefault(),
                        IsShowOnBento = category.IsShowOnBento.GetValueOrDefault(),
                        IsShowOnBentocart = category.IsShowOnBentocart.GetValueOrDefault(),
                        IsShowOnFuanTuan = category.IsShowOnFuanTuan.GetValueOrDefault(),
                        IsShowOnTock = category.IsShowOnTock.GetValueOrDefault(),
                        IsShowOnTuango = category.IsShowOnTuango.GetValueOrDefault(),
                        IsShowOnWalkin = category.IsShowOnWalkin.GetValueOrDefault(),
                        IsShowOnSelfOrder = category.IsShowOnSelfOrder.GetValueOrDefault()
                    }).ToList();

                #endregion

                #region SpecialItems

                // Uses the same mapping as the sales items, applied to the special items in their
                // DateCreated order, so changes to one mapping usually need the same change in the
                // other.
                ObjectStatic.QOrderDBStatic.ListSpecialItemViewModel = QOrderDBStatic.ListSpecialItems?.Select(item => new Model.ItemViewModel()
                {
                    DepartmentID = item.DepartmentID,
                    DeptDeptID = item.DeptDeptID,
                    ItemID = item.ItemID,
                    ItemName = item.ItemName,
                    ItemNameModify = item.ItemName,
                    RegularPrice = item.RegularPrice,
                    RegularPriceModify = item.RegularPrice,
                    ForceModifierTemplateID = item.ForceModifierTemplateID,
                    Quantity = 0,
                    ChangePrice = item.ChangePrice,
                    Taxable = item.Taxable,
                    BackgroundColor = string.IsNullOrEmpty(item.BackgroundColor) ? Utility.Const.constColor.ColorTransparent : item.BackgroundColor,
                    UrlImage = string.IsNullOrEmpty(item.Image) ? string.Empty : AppSettings.Path_Folder_ItemImages + item.Image,
                    ItemTypeCode = item.ItemTypeCode,
                    UrlDetailImage = string.IsNullOrEmpty(item.DetailImage) ? string.Empty : AppSettings.Path_Folder_ItemImages + item.DetailImage,
                    DetailDescription = item.DetailDescription,
                    IsVisible = item.IsVisible,
                    ShortDescription = item.ShortDescription,
                    ServiceChargeTemplateID = item.ServiceChargeTemplateID.GetValueOrDefault(),
                    ServiceChargeTypeForItems = item.ServiceChargeTypeForItems.GetValueOrDefault(),
                    ServiceChargeValueForItems = item.ServiceChargeValueForItems.GetValueOrDefault(),
                    UseImageByType = string.IsNullOrEmpty(item.UseImageByType) ? string.Empty : item.UseImageByType,
                    VisibleItemImage = !string.IsNullOrEmpty(item.VisibleImgButton) && bool.Parse(item.VisibleImgButton),
                    VisibleImageItem = !string.IsNullOrEmpty(item.VisibleImgDetail) && bool.Parse(item.VisibleImgDetail),
                    IsModifierCombine = item.IsModifierCombine.GetValueOrDefault(),
                    IsOverwritePrintModifier = item.IsOverwritePrintModifier.GetValueOrDefault(),
                }).ToList();

                // Each channel list below is a subset of ListAllCategoryViewModelForSales, so it
                // keeps the range order. A category is included only when its flag for that
                // channel is true and its CountItem is above zero, so a category with no counted
                // items is left out of every channel list.
                ObjectStatic.QOrderDBStatic.ListAllCategoryViewModelForSelfOrder = QOrderDBStatic.ListAllCategoryViewModelForSales?.Where(o => o.IsShowOnSelfOrder && o.CountItem > 0).ToList();

                // Uses the IsShowOnFullService flag. Like the lists below, it is rebuilt from
                // scratch on each load, so changing a flag in the database takes effect only after
                // InitAllDataFromDatabase runs again.
                ObjectStatic.QOrderDBStatic.ListCategoryFullService =
                QOrderDBStatic.ListAllCategoryViewModelForSales?
                    .Where(o => o.IsShowOnFullService && o.CountItem > 0)
                    .ToList();

                ObjectStatic.QOrderDBStatic.ListCategoryQuickService =
                QOrderDBStatic.ListAllCategoryViewModelForSales?
                    .Where(o => o.IsShowOnQuickService && o.CountItem > 0)
                    .ToList();

                ObjectStatic.QOrderDBStatic.ListCategoryDoorDash =
                QOrderDBStatic.ListAllCategoryViewModelForSales?
                    .Where(o => o.IsShowOnDoorDash && o.CountItem > 0)
                    .ToList();

                // The target list is named ListCategoryGubhub and is filtered by IsShowOnGrubHub;
                // code reading it must use the name as written.
                ObjectStatic.QOrderDBStatic.ListCategoryGubhub =
                QOrderDBStatic.ListAllCategoryViewModelForSales?
                    .Where(o => o.IsShowOnGrubHub && o.CountItem > 0)
                    .ToList();

                ObjectStatic.QOrderDBStatic.ListCategoryUberEats =
                QOrderDBStatic.ListAllCategoryViewModelForSales?
                    .Where(o => o.IsShowOnUberEat && o.CountItem > 0)
                    .ToList();

                ObjectStatic.QOrderDBStatic.ListCategoryDelivery =
                QOrderDBStatic.ListAllCategoryViewModelForSales?
                    .Where(o => o.IsShowOnDelivery && o.CountItem > 0)
                    .ToList();

                ObjectStatic.QOrderDBStatic.ListCategoryPostmates =
                QOrderDBStatic.ListAllCategoryViewModelForSales?
                    .Where(o => o.IsShowOnPostmates && o.CountItem > 0)
                    .ToList();

                ObjectStatic.QOrderDBStatic.ListCategoryBento =
                QOrderDBStatic.ListAllCategoryViewModelForSales?
                    .Where(o => o.IsShowOnBento && o.CountItem > 0)
                    .ToList();

                ObjectStatic.QOrderDBStatic.ListCategoryBentocart =
                QOrderDBStatic.ListAllCategoryViewModelForSales?
                    .Where(o => o.IsShowOnBentocart && o.CountItem > 0)
                    .ToList();

                ObjectStatic.QOrderDBStatic.ListCategoryFuantuan =
                QOrderDBStatic.ListAllCategoryViewModelForSales?
                    .Where(o => o.IsShowOnFuanTuan && o.CountItem > 0)
                    .ToList();

                ObjectStatic.QOrderDBStatic.ListCategoryTock =
                QOrderDBStatic.ListAllCategoryViewModelForSales?
                    .Where(o => o.IsShowOnTock && o.CountItem > 0)
                    .ToList();

                ObjectStatic.QOrderDBStatic.ListCategoryTuango =
                QOrderDBStatic.ListAllCategoryViewModelForSales?
                    .Where(o => o.IsShowOnTuango && o.CountItem > 0)
                    .ToList();

                // The last channel list. ListAllCategoryViewModelForSelfOrder above follows the
                // same pattern using IsShowOnSelfOrder.
                ObjectStatic.QOrderDBStatic.ListCategoryWalkin =
                QOrderDBStatic.ListAllCategoryViewModelForSales?
                    .Where(o => o.IsShowOnWalkin && o.CountItem > 0)
                    .ToList();
                #endregion
            }
            catch (Exception ex)
            {
                // Logs the exception with a fixed message naming this method and then returns
                // normally. Because of this, a partial load looks the same to the caller as a full
                // one.
                MireTraOderLogger.Error("InitAllDataFromDatabase on DatabaseHelper", ex);
            }
        }
    }

}
