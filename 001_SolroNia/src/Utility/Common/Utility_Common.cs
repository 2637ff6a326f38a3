/*
 * Static helpers for the ordering screens. They format dates and elapsed time, decide from a
 * shared menu schedule whether a category is currently shown, and check an order or category
 * against that schedule. They also build the hold list and hold durations, sort tables, and map
 * sale-type configuration into the shared sale-type list and the app's current order type.
 * Schedule checks read the shared DateTimeServer, and most callers refresh it through
 * InitDateTimeFromServer before filtering. SetSaleTypeFromConfigData fills SaleReceiptType and
 * Visible on each entry of QOrderDBStatic.ListSaleTypes, and GetSaleTypeBySaleReceiptType later
 * looks entries up by that same SaleReceiptType, so the first must run before the second can find
 * anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using System.Data;
using System.Collections.ObjectModel;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using SolroNia.Models;
using SolroNia.Model;
using SolroNia.ViewModels;
using Xamarin.Essentials;
using SolroNia.Utility.Logs;
using SolroNia.Model.Class;
using SolroNia.Model.CustomObject;
using SolroNia.Model.RootObject;
using SolroNia.ObjectStatic;
using SolroNia.Utility.Const;
using SolroNia.Utility.Enum;

namespace SolroNia.Utility.Common
{
    /// <summary>
    /// Every member is static, so the fields below hold one shared state for the whole process
    /// rather than per instance.
    /// </summary>
    class Utility_Common
    {
        /// <summary>
        /// Only this class can write the flag, and the only write here sets it to false in the
        /// catch of SetSaleTypeFromConfigData.
        /// </summary>
        public static bool IsBusy { get; private set; }
        /// <summary>
        /// Reference instant for every schedule comparison. DateTime.MinValue means it was never
        /// set, in which case CheckCategoryVisibleWithDayHour fills in the local clock itself.
        /// </summary>
        public static DateTime DateTimeServer;
        /// <summary>
        /// Scratch values overwritten on each CheckHour_Minutes_CategoryVisible call, so they hold
        /// only the last window that was compared.
        /// </summary>
        private static DateTime timeItemFrom;
        private static DateTime timeItemTo;
        private static DateTime timeCur;
        /// <summary>
        /// Snapshot of DateTimeServer taken once per CheckCategoryVisibleWithDayHour call, so every
        /// schedule row for a category is tested against the same day, hour and minute.
        /// </summary>
        private static DayOfWeek dayOfWeek;
        private static int hour;
        private static int minute;

        #region Sync from server
        /// <summary>
        /// Sets the shared reference time to the device's local clock. The order and category
        /// checks call this first, so each check compares the schedule against the moment it runs.
        /// </summary>
        public static void InitDateTimeFromServer()
        {
            try
            {
                DateTimeServer = DateTime.Now;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InitDateTimeFromServer On Utility_Common", ex);
            }
        }
        #endregion

        #region StringFormatDate
        /// <summary>
        /// Parses the text with DateTime.Parse under the current culture and re-renders it with the
        /// given format string. A parse failure or an invalid format is logged, and an empty string
        /// comes back instead of an exception.
        /// </summary>
        public static string StringFormatDate(string strDate, string strFormat)
        {
            try
            {
                DateTime inDate = DateTime.Parse(strDate);
                string incomingDateStr = inDate.ToString(strFormat);

                return incomingDateStr;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("StringFormatDate On Utility_Common", ex);
                return string.Empty;
            }
        }
        #endregion

        #region StringFormatDate
        /// <summary>
        /// Same as StringFormatDate but starts from a DateTime, so only an invalid format string
        /// can fail. That failure is logged and yields an empty string.
        /// </summary>
        public static string DateFormatString(DateTime date, string strFormat)
        {
            try
            {
                string incomingDateStr = date.ToString(strFormat);
                return incomingDateStr;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DateFormatString On Utility_Common", ex);
                return string.Empty;
            }
        }
        #endregion

        /// <summary>
        /// Tinh tong thoi gian cho cham cong của nhân viên
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="isTimeElapsed"> = true thi tra về định dạng hh:mm:ss ,ngược lại trả về string</param>
        /// <returns></returns>
        public static string TotalTimeClockForEmployee(string startDate, string endDate, bool isTimeElapsed = false)
        {
            // Both strings go through DateTime.Parse, and the result is end minus start. A start
            // later than the end gives a negative span and negative numbers in the text.
            try
            {
                string intav = string.Empty;

                TimeSpan span = DateTime.Parse(endDate) - DateTime.Parse(startDate);

                // Elapsed mode prints span.Hours and span.Minutes with seconds fixed at 00. Hours
                // excludes whole days, so a 26-hour span prints as 2:00:00, while 9 hours 30
                // minutes prints 9:30:00.
                if (isTimeElapsed)
                {
                    intav = string.Format("{0:0}:{1:00}:00", span.Hours, span.Minutes);
                }
                else
                {
                    // Text mode adds whole days back into the hour count (Days*24+Hours) and
                    // right-aligns hours and minutes to width 3. Example: a span of 1 day 2 hours
                    // 5 minutes gives " 26 hours   5 minutes ", and 1 hour 1 minute gives "  1
                    // hour   1 minute ". The singular/plural choice uses span.Hours, not the
                    // day-inclusive total.
                    intav = string.Format("{0,3}", (span.Days * 24 + span.Hours)) +
                        (span.Hours > 1 ? " hours " : " hour ") + string.Format("{0,3}", span.Minutes) + (
                        span.Minutes > 1 ? " minutes " : " minute "
                        );
                }

                return intav;
            }
            catch (Exception ex)
            {
                // Any parse failure ends here and returns an empty string without logging.
                return string.Empty;
            }
        }

        #region CheckCategoryVisibleWithDayHour
        /// <summary>
        /// Returns true when the category should be shown. A category with no schedule rows at all
        /// is shown at all times. Otherwise the category is hidden (false) as soon as one of its
        /// rows is enabled for today and covers the current minute. Example: a row enabled for
        /// Monday from 11:00 to 14:00 hides the category on Monday at 12:30, and leaves it shown at
        /// 14:01 or on Tuesday.
        /// </summary>
        public static bool CheckCategoryVisibleWithDayHour(CategoryViewModel item)
        {
            try
            {
                #region Check Neu trong danh sách scheduler ko có scheduler nào của category den tra ve tuc la dùng mãi mãi
                // Rows are matched on DepartmentID against the category id.
                if (!QOrderDBStatic.ListTimeCategoryAndDetail.Any(p => p.DepartmentID == item.id))
                {
                    return true;
                }
                #endregion
                // Fallback for a reference time that was never set, so the day and minute snapshot
                // below is never taken from DateTime.MinValue.
                if (DateTimeServer == DateTime.MinValue)
                {
                    DateTimeServer = DateTime.Now;
                }
                dayOfWeek = DateTimeServer.DayOfWeek;
                hour = DateTimeServer.Hour;
                minute = DateTimeServer.Minute;
                // The negation turns "some row matches now" into "hidden". Rows of other
                // categories, disabled rows and rows for other days never match.
                return !QOrderDBStatic.ListTimeCategoryAndDetail.Any(p => p.DepartmentID == item.id && CheckDayOfWeek_CategoryVisible(p, dayOfWeek) && CheckHour_Minutes_CategoryVisible(p, hour, minute));
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("CheckCategoryVisibleWithDayHour On Utility_Common", ex);
                // An exception makes the category count as hidden. Callers such as
                // CheckSendOrderWithMenuScheduler then treat its items as unavailable.
                return false;
            }
        }
        #endregion

        #region CheckDayOfWeek_CategoryVisible
        /// <summary>
        /// Maps the weekday to the row's per-day nullable flag, Monday through Sunday in that
        /// order. A null flag counts as false. A row also needs Enable == 1, so a disabled row
        /// never matches on any day.
        /// </summary>
        private static bool CheckDayOfWeek_CategoryVisible(TimeCategoryAndDetail timeItem, DayOfWeek dayOfWeek)
        {
            try
            {
                bool isValid = false;
                switch (dayOfWeek)
                {
                    case DayOfWeek.Monday:
                        isValid = timeItem.M2.GetValueOrDefault();
                        break;
                    case DayOfWeek.Tuesday:
                        isValid = timeItem.T3.GetValueOrDefault();
                        break;
                    case DayOfWeek.Wednesday:
                        isValid = timeItem.W4.GetValueOrDefault();
                        break;
                    case DayOfWeek.Thursday:
                        isValid = timeItem.T5.GetValueOrDefault();
                        break;
                    case DayOfWeek.Friday:
                        isValid = timeItem.F6.GetValueOrDefault();
                        break;
                    case DayOfWeek.Saturday:
                        isValid = timeItem.S7.GetValueOrDefault();
                        break;
                    case DayOfWeek.Sunday:
                        isValid = timeItem.S8.GetValueOrDefault();
                        break;
                }

                // Both conditions must hold. An enabled row with today's flag unset returns false,
                // and so does a flagged row whose Enable is any value other than 1.
                return isValid && timeItem.Enable == 1;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("CheckDayOfWeek_CategoryVisible On Utility_Common", ex);
                return false;
            }
        }
        #endregion

        #region CheckHour_Minutes_CategoryVisible
        /// <summary>
        /// Builds today's from/to window on the date of DateTimeServer and tests the current minute
        /// against it, inclusive at both ends. From 11:00 to 14:00 matches 11:00 and 14:00 but not
        /// 14:01. Null hour or minute parts count as 0. A window whose end is earlier than its
        /// start matches no minute of the day, because both comparisons cannot hold at once.
        /// Seconds are dropped, because only the hour and minute are passed in.
        /// </summary>
        private static bool CheckHour_Minutes_CategoryVisible(TimeCategoryAndDetail timeItem, int Hour, int Minute)
        {
            try
            {
                // thời gian bắt đầu
                timeItemFrom = DateTimeServer.Date.AddHours(timeItem.FromHour.GetValueOrDefault()).AddMinutes(timeItem.FromMinute.GetValueOrDefault());
                //thời gian kết thúc
                timeItemTo = DateTimeServer.Date.AddHours(timeItem.ToHour.GetValueOrDefault()).AddMinutes(timeItem.ToMinute.GetValueOrDefault());
                //Lấy giờ hiện hành
                timeCur = DateTimeServer.Date.AddHours(Hour).AddMinutes(Minute);

                // Inclusive comparison on both sides: a row with equal from and to matches exactly
                // that one minute.
                return timeItemFrom <= timeCur && timeItemTo >= timeCur;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("CheckHour_Minutes_CategoryVisible On Utility_Common", ex);
                return false;
            }
        }
        #endregion

        /// <summary>
        ///this function check ListOrderDetail having any item which category is invisible  in Scheduler
        /// </summary>
        public static string CheckSendOrderWithMenuScheduler(List<ItemViewModel> ListOrderDetail, bool SelfOrder = true, bool ToGo = false, List<CategoryViewModel> categories = null)
        {
            try
            {
                // Refreshes the reference time before any category is tested, so every item in
                // this order is judged at the same moment.
                InitDateTimeFromServer();
                // Self-order uses the shared category list, otherwise the list the caller passes
                // in. Only categories that CheckCategoryVisibleWithDayHour reports as shown right
                // now are kept.
                var allCategory = SelfOrder ? QOrderDBStatic.ListAllCategoryViewModelForSelfOrder?.Where(o => CheckCategoryVisibleWithDayHour(o)).ToList() : categories?.Where(p => CheckCategoryVisibleWithDayHour(p)).ToList();
                string strMessage = string.Empty;
                foreach (var ob in ListOrderDetail)
                {
                    // An item is reported only when it is a group header that is not yet on a
                    // receipt and is not a voucher, note or take-out line, and no shown category
                    // with CountItem > 0 lists its ItemID. Example: an item whose only category is
                    // hidden by the scheduler produces "<name> is not available at this time."
                    // followed by a newline.
                    if (ob.DepartmentID != (int)eDepartment.Voucher && ob.DepartmentID != (int)eDepartment.Note &&
                        ob.DepartmentID != (int)eDepartment.TakeOut && !ob.IsExistsReceipt && ob.IsItemGroup &&
                        !allCategory.Any(o => o.CountItem > 0 && (o.ListItems.Any(p => p.ItemID == ob.ItemID))))
                        strMessage += ob.ItemName + " is not available at this time. \n";
                }
                // The closing instruction is added only when at least one item was reported, so an
                // all-available order returns an empty string.
                if (!string.IsNullOrEmpty(strMessage)) strMessage += "Please remove unavailable items from the order.";
                return strMessage;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("CheckSendOrderWithMenuScheduler On Utility_Common", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// this function return a message when the category by category id is not available now
        /// </summary>
        public static string CheckCategory(int categoryId, bool SelfOrder = true, bool ToGo = false, List<CategoryViewModel> categories = null)
        {
            try
            {
                // Refreshes the reference time first, for the same reason as
                // CheckSendOrderWithMenuScheduler.
                InitDateTimeFromServer();
                string msgCategory = string.Empty;
                CategoryViewModel item = null;
                // Looks the category up by id in the shared self-order list or in the caller's
                // list. A null list or an unknown id leaves item null.
                item = SelfOrder ? QOrderDBStatic.ListAllCategoryViewModelForSelfOrder?.Where(c => c.id == categoryId).ToList().FirstOrDefault() : categories?.Where(c => c.id == categoryId).ToList().FirstOrDefault();
                if (item == null)
                {
                    // A category missing from the chosen list gets a message naming the mode:
                    // "Self Order" when SelfOrder is set, else "To Go" when ToGo is set, else
                    // "Dine In". Both messages begin with a space and have no subject.
                    return msgCategory = string.Format(" is not allowed to change quantity now (set invisible items by category for {0})", SelfOrder ? "Self Order" : ToGo ? "To Go" : "Dine In");
                }
                //check null & category is not visible in scheduler
                if (!CheckCategoryVisibleWithDayHour(item))
                {
                    // The category exists but a schedule row hides it at this minute.
                    return msgCategory = " is not allowed to change quantity now (set invisible items by category on menu scheduler)";
                }
                // An empty string means the category is available now.
                return msgCategory;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("CheckCategory On Utility_Common", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// this function return list ListAutoSendMesssage & QOrderDBStatic.ListAutoSendMesssage is equal or not
        /// </summary>
        public static bool CheckIsAutoGetMenu(List<AutoSendMesssage> autoSends)
        {
            // Returns true (fetch the menu again) when the cached list is null or empty, when the
            // counts differ, or when any incoming entry shares a TableName with a cached entry but
            // has a different Version. Only matching names are compared. With equal counts, a name
            // that appears in just one list does not by itself return true.
            if (QOrderDBStatic.ListAutoSendMesssage == null || QOrderDBStatic.ListAutoSendMesssage.Count == 0 || QOrderDBStatic.ListAutoSendMesssage.Count != autoSends.Count
                || autoSends.Any(o => QOrderDBStatic.ListAutoSendMesssage.Any(p => p.TableName == o.TableName && p.Version != o.Version)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the hold list from group headers only. Each copy's TemplateNameForHold is the
        /// header name followed by the other members of its group in brackets. Example: header
        /// "Burger" in group 7 with members "Fries" and "Coke" becomes "Burger (Fries, Coke)".
        /// Non-header items are never added. On failure the result is null, not an empty list.
        /// </summary>
        public static List<ItemViewModel> GetListItemPreHold(List<ItemViewModel> ListItemOrder, List<SaleReceiptDetails> CurrentSaleReceiptDetails)
        {
            try
            {
                var ListItemOrderTemp = new List<ItemViewModel>();
                //load ra các sản phẩm dạng group
                if (ListItemOrder != null && ListItemOrder.Count > 0)
                {
                    foreach (var ob in ListItemOrder)
                    {
                        var itemTemp = new ItemViewModel();
                        itemTemp = ob.ShallowCopy();
                        string totalresult = string.Empty;

                        if (itemTemp.IsItemGroup)
                        {
                            // A header is included when it is not yet on a receipt, or its Status
                            // is not 0, or the current receipt has no status-0 line with the same
                            // ItemID and group. A header already saved on the receipt with status
                            // 0 is therefore skipped.
                            if (!itemTemp.IsExistsReceipt || itemTemp.Status != 0 || CurrentSaleReceiptDetails.Where(o => itemTemp.ItemID == o.ItemID && itemTemp.GroupItemID == o.GroupID && o.Status == 0).ToList().Count <= 0)
                            {
                                // Group members are the other order items with the same
                                // GroupItemID, found by a different ItemID. A header with no
                                // members gets empty brackets, as in "Burger ()".
                                var list = ListItemOrder.Where(o => itemTemp.ItemID != o.ItemID && itemTemp.GroupItemID == o.GroupItemID).ToList();

                                foreach (var TemplateForHold in list)
                                {
                                    // The last member gets no trailing comma, so members are
                                    // joined by ", ".
                                    if (TemplateForHold == list.Last())
                                    {
                                        totalresult += TemplateForHold.ItemNameModify;
                                    }
                                    else
                                    {
                                        totalresult += TemplateForHold.ItemNameModify + ", ";
                                    }
                                }

                                itemTemp.TemplateNameForHold = itemTemp.ItemNameModify + " (" + totalresult + ")";
                                itemTemp.SetBackgroundColorForHoldItem();
                                ListItemOrderTemp.Add(itemTemp);
                            }
                        }
                    }
                }
                return ListItemOrderTemp;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetListItemPreHold On Utility_Common", ex);
                return null;
            }
        }

        public static List<HoldMinuteModel> GetListHoldMinutes()
        {
            try
            {
                // Fixed choices: every 5 minutes from 5 to 60, then every hour from 2 to 7 hours.
                // Minutes holds the value and NameMinutes the label shown for it.
                var listHold = new List<HoldMinuteModel>()
                {
                     new HoldMinuteModel(){ Minutes = 5, NameMinutes = "5 minutes"},
                     new HoldMinuteModel(){ Minutes = 10, NameMinutes = "10 minutes"},
                     new HoldMinuteModel(){ Minutes = 15, NameMinutes = "15 minutes"},
                     new HoldMinuteModel(){ Minutes = 20, NameMinutes = "20 minutes"},
                     new HoldMinuteModel(){ Minutes = 25, NameMinutes = "25 minutes"},
                     new HoldMinuteModel(){ Minutes = 30, NameMinutes = "30 minutes"},
                     new HoldMinuteModel(){ Minutes = 35, NameMinutes = "35 minutes"},
                     new HoldMinuteModel(){ Minutes = 40, NameMinutes = "40 minutes"},
                     new HoldMinuteModel(){ Minutes = 45, NameMinutes = "45 minutes"},
                     new HoldMinuteModel(){ Minutes = 50, NameMinutes = "50 minutes"},
                    new HoldMinuteModel(){ Minutes = 55, NameMinutes = "55 minutes"},
                     new HoldMinuteModel(){ Minutes = 60, NameMinutes = "60 minutes"},
                     new HoldMinuteModel(){ Minutes = 120, NameMinutes = "2 hrs"},
                     new HoldMinuteModel(){ Minutes = 180, NameMinutes = "3 hrs"},
                     new HoldMinuteModel(){ Minutes = 240, NameMinutes = "4 hrs"},
                     new HoldMinuteModel(){ Minutes = 300, NameMinutes = "5 hrs"},
                     new HoldMinuteModel(){ Minutes = 360, NameMinutes = "6 hrs"},
                     new HoldMinuteModel(){ Minutes = 420, NameMinutes = "7 hrs"}
               };

                return listHold;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetListHoldMinutes On Utility_Common", ex);
                return null;
            }
        }

        /// <summary>
        /// Puts tables whose TableNameNoPrefix parses as a number first and the rest after, each
        /// group sorted by the alphanumeric comparer. Example: "12", "A1", "3" and "0" give "0",
        /// "3", "12", then "A1". If anything throws, the input list comes back unsorted.
        /// </summary>
        public static List<TableModel> SortTableViewModel(List<TableModel> tableModels)
        {
            try
            {
                var tempTable = new List<TableModel>();
                var tempTakeOutTable = new List<TableModel>();
                int Value = -1;
                foreach (var item in tableModels)
                {
                    // TryParse writes 0 whenever the text is not a whole number, which is why a
                    // result of 0 alone cannot tell a failed parse from the name "0".
                    int.TryParse(item.TableNameNoPrefix, out Value);
                    // A result of 0 from any text other than exactly "0" counts as non-numeric.
                    // This includes "00", which parses to 0 but is not equal to "0".
                    if (Value == 0 && !item.TableNameNoPrefix.Equals("0")) //Value = 0 khi chuối là ký tự alphabet hoac khoang trang
                        tempTakeOutTable.Add(item);
                    else
                        tempTable.Add(item);
                }
                // Each group is sorted on its own before the two are joined, so numeric names
                // never mix with the rest.
                tempTable = SortTableModelList_High(tempTable);
                tempTakeOutTable = SortTableModelList_High(tempTakeOutTable);
                List<TableModel> listAll = new List<TableModel>();
                listAll.AddRange(tempTable);
                listAll.AddRange(tempTakeOutTable);

                return listAll;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("SortTableViewModel On Utility_Common", ex);
                return tableModels;
            }
        }

        /// <summary>
        /// List.Sort reorders the given list in place, and the same instance is returned. Callers
        /// holding that list see the new order. The comparer is set to compare table models before
        /// sorting.
        /// </summary>
        public static List<TableModel> SortTableModelList_High(List<TableModel> locationList)
        {
            try
            {
                var comparer = new AlphanumComparatorFast();
                comparer.compareByFields = AlphanumComparatorFast.sortBy.TableModel;
                locationList.Sort(comparer);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("SortTableModelList_High On Utility_Common", ex);
                return locationList;
            }
            return locationList;
        }

        #region CheckItemByType
        /// <summary>
        /// Returns true only for a regular pending line. Comp, split, held, note, take-out, voucher
        /// and already-receipted items all give false, and so does any exception.
        /// </summary>
        public static bool CheckItemByType(ItemViewModel itemViewModel)
        {
            try
            {
                if (itemViewModel.IsCompItem)
                {
                    return false;
                }

                if (itemViewModel.IsSplitItems)
                {
                    return false;
                }


                if (itemViewModel.Status == (int)eStatus.Hold)
                {
                    return false;
                }

                if (itemViewModel.DepartmentID == (int)eDepartment.Note || itemViewModel.DepartmentID == (int)eDepartment.TakeOut || itemViewModel.DepartmentID == (int)eDepartment.Voucher)
                {
                    return false;
                }

                if (itemViewModel.IsExistsReceipt)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("CheckItemByType() On Utility_Common", ex);
                return false;
            }
        }
        #endregion

        #region CheckSaleDetailByType
        /// <summary>
        /// Decides whether a saved receipt line still matches the given order item and can be
        /// treated like a regular line. Each rule below returns false on the first mismatch, and
        /// true is returned only when every rule passes.
        /// </summary>
        public static bool CheckSaleDetailByType(List<SaleReceiptDetails> receiptDetails, SaleReceiptDetails saleDetail, ObservableCollection<ItemViewModel> itemDetails, ItemViewModel itemViewModel)
        {
            try
            {
                // If any line in the same receipt group has Attribute "F" or PriceInitial "p", the
                // whole group is excluded, whatever this line looks like.
                if (receiptDetails.Where(o => o.GroupID == saleDetail.GroupID && (o.Attribute == "F" || o.PriceInitial == "p")).Count() != 0)
                {
                    return false;
                }

                // Only the item side is trimmed, so a receipt description with extra spaces does
                // not match.
                if (saleDetail.Description != itemViewModel.ItemNameModify.Trim())
                {
                    return false;
                }

                // The saved price must equal the item's modified regular price exactly.
                if (saleDetail.Price != itemViewModel.RegularPriceModify)
                {
                    return false;
                }

                if (saleDetail.IsCompItem)
                {
                    return false;
                }

                if (saleDetail.IsSplitItems)
                {
                    return false;
                }

                if (saleDetail.Status == (int)eStatus.Hold)
                {
                    return false;
                }

                // Excluded when the order already holds a group-header item for this ItemID and
                // group that is marked as on a receipt.
                if (itemDetails.Where(o => o.ItemID == saleDetail.ItemID && o.GroupItemID == saleDetail.GroupID && o.IsItemGroup && o.IsExistsReceipt).FirstOrDefault() != null)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("CheckItemByType() On Utility_Common", ex);
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Two special employee ids map to fixed labels. Any other id is looked up in the shared
        /// employee list, and an unknown id returns null through the null-conditional, not an empty
        /// string.
        /// </summary>
        public static string GetServerNamePrintReceipt(int EmployeeID)
        {
            try
            {
                var RestaurantName = string.Empty;
                if (EmployeeID == (int)eEmployee.QOrder)
                {
                    RestaurantName = "BraroLio";
                }
                else if (EmployeeID == (int)eEmployee.PhoneApp)
                {
                    RestaurantName = "Phone App";
                }
                else
                {
                    RestaurantName = QOrderDBStatic.ListAllEmployee.Find(o => o.EmployeeID == EmployeeID)?.EmployeeFirstName;
                }
                return RestaurantName;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetServerNamePrintReceipt() On Utility_Common", ex);
                return string.Empty;
            }
        }
        /// <summary>
        /// Moves an element by inserting it at the destination first and then removing the
        /// original. Each index is shifted by one to allow for the extra element. Example: for
        /// [A,B,C,D] with src 0 and dest 2, A is inserted at 3, giving [A,B,C,A,D]; removing index
        /// 0 then gives [B,C,A,D]. For src 3 and dest 1, D is inserted at 1 and the old D, now at
        /// 4, is removed, giving [A,D,B,C]. Out-of-range indexes throw, because nothing here
        /// catches them.
        /// </summary>
        public static void MoveIndex<T>(ObservableCollection<T> list, int srcIdx, int destIdx)
        {
            if (srcIdx != destIdx)
            {
                list.Insert(destIdx > srcIdx ? destIdx + 1 : destIdx, list[srcIdx]);
                list.RemoveAt(destIdx < srcIdx ? srcIdx + 1 : srcIdx);
            }
        }
        /// <summary>
        /// Updates each entry of the shared sale-type list in place, keyed by its SaleTypeID string
        /// "0" through "12". It sets TicketNote, Visible, the two icon sources and SaleReceiptType.
        /// Entries with any other id are left unchanged. Configuration names are matched
        /// case-insensitively by upper-casing both sides.
        /// </summary>
        public static void SetSaleTypeFromConfigData(RootResultConfiguration resultConfiguration)
        {
            try
            {
                Model.Configuration config;
                foreach (var item in QOrderDBStatic.ListSaleTypes)
                {
                    switch (item.SaleTypeID)
                    {
                        case "0":
                            config = resultConfiguration.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == eConfiguration.InsertNoteForQuickService.ToUpper());
                            // A missing entry or an empty value leaves the ticket note empty.
                            // Otherwise the configured text is used as it stands.
                            item.TicketNote = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? string.Empty : config.ConfigurationValue;
                            config = resultConfiguration.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == eConfiguration.HideFeatureValue_QuickService.ToUpper());
                            // Visible is true only when the configured value is exactly "1". A
                            // missing or empty value, "0", or any other text hides the sale type.
                            item.Visible = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? false : config.ConfigurationValue == "1" ? true : false;
                            item.ImageIcon = ImageSource.FromFile(constMain.QuickServiceIcon.ToString());
                            item.ErrorImageIcon = ImageSource.FromFile(constMain.QuickServiceIcon.ToString());
                            item.SaleReceiptType = constMain.QuickSaleValue;

                            break;
                        case "1":
                            config = resultConfiguration.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == eConfiguration.InsertNoteForFullService.ToUpper());
                            item.TicketNote = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? string.Empty : config.ConfigurationValue;
                            config = resultConfiguration.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == eConfiguration.HideFeatureValue_FullService.ToUpper());
                            // This id is always visible. The lookup on the line above does not
                            // feed into Visible.
                            item.Visible = true;
                            item.ImageIcon = ImageSource.FromFile(constMain.FullServiceIcon.ToString());
                            item.ErrorImageIcon = ImageSource.FromFile(constMain.FullServiceIcon.ToString());
                            item.SaleReceiptType = constMain.DINein;

                            break;
                        case "2":
                            config = resultConfiguration.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == eConfiguration.InsertNoteForDoorDash.ToUpper());
                            item.TicketNote = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? string.Empty : config.ConfigurationValue;
                            config = resultConfiguration.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == eConfiguration.HideFeatureValue_DoorDash.ToUpper());
                            item.Visible = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? false : config.ConfigurationValue == "1" ? true : false;
                            item.ImageIcon = ImageSource.FromFile(constMain.DoorDashIcon.ToString());
                            item.ErrorImageIcon = ImageSource.FromFile(constMain.DoorDashIcon.ToString());
                            item.SaleReceiptType = constMain.DoorDashValue;

                            break;
                        case "3":
                            config = resultConfiguration.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == eConfiguration.InsertNoteForGrubHub.ToUpper());
                            item.TicketNote = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? string.Empty : config.ConfigurationValue;
                            config = resultConfiguration.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == eConfiguration.HideFeatureValue_GrubHub.ToUpper());
                            item.Visible = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? false : config.ConfigurationValue == "1" ? true : false;
                            item.ImageIcon = ImageSource.FromFile(constMain.GrubHubIcon.ToString());
                            item.ErrorImageIcon = ImageSource.FromFile(constMain.GrubHubIcon.ToString());
                            item.SaleReceiptType = constMain.GrubHubValue;

                            break;
                        case "4":
                            config = resultConfiguration.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == eConfiguration.InsertNoteForUberEat.ToUpper());
                            item.TicketNote = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? string.Empty : config.ConfigurationValue;
                            config = resultConfiguration.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == eConfiguration.HideFeatureValue_UberEat.ToUpper());
                            item.Visible = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? false : config.ConfigurationValue == "1" ? true : false;
                            item.ImageIcon = ImageSource.FromFile(constMain.UberEatIcon.ToString());
                            item.ErrorImageIcon = ImageSource.FromFile(constMain.UberEatIcon.ToString());
                            item.SaleReceiptType = constMain.UberEatValue;

                            break;
                        case "5":
                            config = resultConfiguration.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == eConfiguration.InsertNoteForDelivery.ToUpper());
                            item.TicketNote = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? string.Empty : config.ConfigurationValue;
                            config = resultConfiguration.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == eConfiguration.HideFeatureValue_Delivery.ToUpper());
                            item.Visible = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? false : config.ConfigurationValue == "1" ? true : false;
                            item.ImageIcon = ImageSource.FromFile(constMain.DeliveryIcon.ToString());
                            item.ErrorImageIcon = ImageSource.FromFile(constMain.DeliveryIcon.ToString());
                            item.SaleReceiptType = constMain.DeliveryValue;

                            break;
                        case "6":
                            config = resultConfiguration.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == eConfiguration.InsertNoteForPostmates.ToUpper());
                            item.TicketNote = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? string.Empty : config.ConfigurationValue;
                            config = resultConfiguration.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == eConfiguration.HideFeatureValue_Postmates.ToUpper());
                            item.Visible = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? false : config.ConfigurationValue == "1" ? true : false;
                            item.ImageIcon = ImageSource.FromFile(constMain.PostmatesIcon.ToString());
                            item.ErrorImageIcon = ImageSource.FromFile(constMain.PostmatesIcon.ToString());
                            item.SaleReceiptType = constMain.PostmatesValue;

                            break;
                        case "7":
                            config = resultConfiguration.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == eConfiguration.InsertNoteForBento.ToUpper());
                            item.TicketNote = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? string.Empty : config.ConfigurationValue;
                            config = resultConfiguration.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == eConfiguration.HideFeatureValue_Bento.ToUpper());
                            item.Visible = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? false : config.ConfigurationValue == "1" ? true : false;
                            // For ids "7" to "12", the main icon is loaded from a URI built by
                            // concatenating the configured folder path and the icon name, and the
                            // fallback icon comes from a local file. Ids "0" to "6" use local
                            // files for both.
                            item.ImageIcon = ImageSource.FromUri(new Uri(AppSettings.Path_Folder_SaleTypeIcon + constMain.BentoBoxIcon.ToString()));
                            item.ErrorImageIcon = ImageSource.FromFile(constMain.BentoBoxIcon.ToString());
                            item.SaleReceiptType = constMain.BentoBoxValue;

                            break;
                        case "8":
                            config = resultConfiguration.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == eConfiguration.InsertNoteForBentocart.ToUpper());
                            item.TicketNote = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? string.Empty : config.ConfigurationValue;
                            config = resultConfiguration.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == eConfiguration.HideFeatureValue_Bentocart.ToUpper());
                            item.Visible = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? false : config.ConfigurationValue == "1" ? true : false;
                            item.ImageIcon = ImageSource.FromUri(new Uri(AppSettings.Path_Folder_SaleTypeIcon + constMain.BentoCartIcon.ToString()));
                            item.ErrorImageIcon = ImageSource.FromFile(constMain.BentoCartIcon.ToString());
                            item.SaleReceiptType = constMain.BentCartValue;

                            break;
                        case "9":
                            config = resultConfiguration.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == eConfiguration.InsertNoteForFuanTuan.ToUpper());
                            item.TicketNote = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? string.Empty : config.ConfigurationValue;
                            config = resultConfiguration.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == eConfiguration.HideFeatureValue_FuanTuan.ToUpper());
                            item.Visible = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? false : config.ConfigurationValue == "1" ? true : false;
                            item.ImageIcon = ImageSource.FromUri(new Uri(AppSettings.Path_Folder_SaleTypeIcon + constMain.FuanTuanIcon.ToString()));
                            item.ErrorImageIcon = ImageSource.FromFile(constMain.FuanTuanIcon.ToString());
                            item.SaleReceiptType = constMain.FuanTuanValue;

                            break;
                        case "10":
                            config = resultConfiguration.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == eConfiguration.InsertNoteForTock.ToUpper());
                            item.TicketNote = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? string.Empty : config.ConfigurationValue;
                            config = resultConfiguration.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == eConfiguration.HideFeatureValue_Tock.ToUpper());
                            item.Visible = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? false : config.ConfigurationValue == "1" ? true : false;
                            item.ImageIcon = ImageSource.FromUri(new Uri(AppSettings.Path_Folder_SaleTypeIcon + constMain.TockIcon.ToString()));
                            item.ErrorImageIcon = ImageSource.FromFile(constMain.TockIcon.ToString());
                            item.SaleReceiptType = constMain.TockValue;

                            break;
                        case "11":
                            config = resultConfiguration.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == eConfiguration.InsertNoteForTuango.ToUpper());
                            item.TicketNote = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? string.Empty : config.ConfigurationValue;
                            config = resultConfiguration.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == eConfiguration.HideFeatureValue_Tuango.ToUpper());
                            item.Visible = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? false : config.ConfigurationValue == "1" ? true : false;
                            item.ImageIcon = ImageSource.FromUri(new Uri(AppSettings.Path_Folder_SaleTypeIcon + constMain.TuangoEatsIcon.ToString()));
                            item.ErrorImageIcon = ImageSource.FromFile(constMain.TuangoEatsIcon.ToString());
                            item.SaleReceiptType = constMain.TuangoValue;

                            break;
                        case "12":
                            config = resultConfiguration.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == eConfiguration.InsertNoteForWalkin.ToUpper());
                            item.TicketNote = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? string.Empty : config.ConfigurationValue;
                            config = resultConfiguration.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == eConfiguration.HideFeatureValue_Walkin.ToUpper());
                            item.Visible = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? false : config.ConfigurationValue == "1" ? true : false;

                            item.ImageIcon = ImageSource.FromUri(new Uri(AppSettings.Path_Folder_SaleTypeIcon + constMain.WalkinIcon.ToString()));
                            item.ErrorImageIcon = ImageSource.FromFile(constMain.WalkinIcon.ToString());
                            item.SaleReceiptType = constMain.WalkinValue;

                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop, so entries already processed keep their new values
                // and later ones keep their old values.
                IsBusy = false;
                MireTraOderLogger.Error("SetSaleTypeFromConfigData() On Utility_Common", ex);
            }
        }

        /// <summary>
        /// this function return SaleTypes by SaleReceiptType, 
        /// </summary>
        public static SaleTypesModel GetSaleTypeBySaleReceiptType(int SaleReceiptType)
        {
            // Returns the first shared sale type whose SaleReceiptType equals the argument. The
            // result is null when none match or the list is null. As a side effect it sets the
            // app's current order type and sale type id. Any value not listed below, including one
            // with no matching entry, falls through to the walk-in setting.
            var saleTypes = new SaleTypesModel();
            var lsSaleTypes = QOrderDBStatic.ListSaleTypes?.Where(c => c.SaleReceiptType == SaleReceiptType).ToList().FirstOrDefault();

            if (SaleReceiptType == constMain.QuickSaleValue)
            {
                AppSettings.OrderType = eOrderType.QuickSale;
                AppSettings.SaleTypeID = eSaleTypeID.QuickService;
            }
            else if (SaleReceiptType == constMain.DINein)
            {
                AppSettings.OrderType = eOrderType.FullService;
                AppSettings.SaleTypeID = eSaleTypeID.FullService;
            }
            else if (SaleReceiptType == constMain.DoorDashValue)
            {
                AppSettings.OrderType = eOrderType.DoorDash;
                AppSettings.SaleTypeID = eSaleTypeID.DoorDash;
            }
            else if (SaleReceiptType == constMain.PostmatesValue)
            {
                AppSettings.OrderType = eOrderType.Postmates;
                AppSettings.SaleTypeID = eSaleTypeID.Postmates;
            }
            else if (SaleReceiptType == constMain.GrubHubValue)
            {
                AppSettings.OrderType = eOrderType.GrubHub;
                AppSettings.SaleTypeID = eSaleTypeID.GrubHub;
            }
            else if (SaleReceiptType == constMain.UberEatValue)
            {
                AppSettings.OrderType = eOrderType.UberEats;
                AppSettings.SaleTypeID = eSaleTypeID.UberEats;
            }
            else if (SaleReceiptType == constMain.DeliveryValue)
            {
                AppSettings.OrderType = eOrderType.Delivery;
                AppSettings.SaleTypeID = eSaleTypeID.Delivery;
            }
            else if (SaleReceiptType == constMain.BentoBoxValue)
            {
                AppSettings.OrderType = eOrderType.Bento;
                AppSettings.SaleTypeID = eSaleTypeID.Bento;
            }
            else if (SaleReceiptType == constMain.BentCartValue)
            {
                AppSettings.OrderType = eOrderType.Bentocart;
                AppSettings.SaleTypeID = eSaleTypeID.Bentocart;
            }
            else if (SaleReceiptType == constMain.FuanTuanValue)
            {
                AppSettings.OrderType = eOrderType.FuanTuan;
                AppSettings.SaleTypeID = eSaleTypeID.FuanTuan;
            }
            else if (SaleReceiptType == constMain.TockValue)
            {
                AppSettings.OrderType = eOrderType.Tock;
                AppSettings.SaleTypeID = eSaleTypeID.Tock;
            }
            else if (SaleReceiptType == constMain.TuangoValue)
            {
                AppSettings.OrderType = eOrderType.Tuango;
                AppSettings.SaleTypeID = eSaleTypeID.Tuango;
            }
            else
            {
                AppSettings.OrderType = eOrderType.Walkin;
                AppSettings.SaleTypeID = eSaleTypeID.Walkin;
            }

            return lsSaleTypes;
        }

        /// <summary>
        ///this function return SaleTypes by saleTypeID, 
        /// </summary>
        public static SaleTypesModel GetSaleTypeBySaleTypeID(string SaleTypeID)
        {
            // Looks the entry up by SaleTypeID instead and sets the app settings only for ids "2"
            // to "12". Ids "0" and "1", and unknown ids, leave the current order type and sale
            // type id unchanged, unlike the walk-in fallback in GetSaleTypeBySaleReceiptType.
            var saleTypes = new SaleTypesModel();
            var lsSaleTypes = QOrderDBStatic.ListSaleTypes?.Where(c => c.SaleTypeID == SaleTypeID).ToList().FirstOrDefault();
            saleTypes = lsSaleTypes;
            switch (SaleTypeID)
            {
                case "2":
                    AppSettings.OrderType = eOrderType.DoorDash;
                    AppSettings.SaleTypeID = eSaleTypeID.DoorDash;
                    break;
                case "3":
                    AppSettings.OrderType = eOrderType.GrubHub;
                    AppSettings.SaleTypeID = eSaleTypeID.GrubHub;
                    break;
                case "4":
                    AppSettings.OrderType = eOrderType.UberEats;
                    AppSettings.SaleTypeID = eSaleTypeID.UberEats;
                    break;
                case "5":
                    AppSettings.OrderType = eOrderType.Delivery;
                    AppSettings.SaleTypeID = eSaleTypeID.Delivery;
                    break;
                case "6":
                    AppSettings.OrderType = eOrderType.Postmates;
                    AppSettings.SaleTypeID = eSaleTypeID.Postmates;
                    break;
                case "7":
                    AppSettings.OrderType = eOrderType.Bento;
                    AppSettings.SaleTypeID = eSaleTypeID.Bento;
                    break;
                case "8":
                    AppSettings.OrderType = eOrderType.Bentocart;
                    AppSettings.SaleTypeID = eSaleTypeID.Bentocart;
                    break;
                case "9":
                    AppSettings.OrderType = eOrderType.FuanTuan;
                    AppSettings.SaleTypeID = eSaleTypeID.FuanTuan;
                    break;
                case "10":
                    AppSettings.OrderType = eOrderType.Tock;
                    AppSettings.SaleTypeID = eSaleTypeID.Tock;
                    break;
                case "11":
                    AppSettings.OrderType = eOrderType.Tuango;
                    AppSettings.SaleTypeID = eSaleTypeID.Tuango;
                    break;
                case "12":
                    AppSettings.OrderType = eOrderType.Walkin;
                    AppSettings.SaleTypeID = eSaleTypeID.Walkin;
                    break;
            }

            return saleTypes;
        }

        public static ImageItem ParseJsonToImageItem(string jsonstring)
        {
            // Json.NET deserialization with no try/catch, so malformed JSON or a null string
            // throws to the caller. The JSON text "null" returns null.
            var result = JsonConvert.DeserializeObject<ImageItem>(jsonstring);
            return result;
        }

    }
}
