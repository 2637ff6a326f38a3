/*
 * Maps each permission name to an explicit integer code, so a member's number stays fixed however
 * the list is reordered. Blank lines group related rights, but numeric order does not follow that
 * grouping. The codes fall in separate bands: 1–117, 201–235 and 2014–2069, with NONE at 99999.
 * Any new member needs a number not yet used, because C# accepts two members with the same value
 * without complaint. A cast from an unlisted integer yields an unnamed value rather than failing.
 */
using System;

namespace SolroNia.Utility.Enum
{
    public enum ePermission
    {
        /// <summary>
        /// Numbering starts at 1 and skips 2, so no member equals 0, which is the value an
        /// uninitialised ePermission field holds.
        /// </summary>
        CHANGE_DEVICE_CONFIG = 1,
        CONFIG_WORKSTATION = 3,
        CONFIG_INI_PARAM = 4,
        CONFIG_PAYMENT = 5,
        CONFIG_SCANNER = 6,
        SETUP_WORKSTATION = 7,

        ACCESS_EMPLOYEE = 8,
        NEW_EMPLOYEE = 9,
        EDIT_EMPLOYEE = 10,
        DELETE_EMPLOYEE = 11,
        CHANGE_PASSWORD = 12,

        ACCESS_SCHEDULES = 13,
        VIEW_TIME_CLOCK = 14,
        NEW_TIME_CLOCK = 15,
        EDIT_TIME_CLOCK = 16,
        DELETE_TIME_CLOCK = 17,

        ACCESS_SECURITYGROUP = 18,
        ACCESS_SECURITY = 19,
        ASSIGN_SECURITY_GROUPS = 20,

        /// <summary>
        /// This group runs from 21 to 46 with no gaps.
        /// </summary>
        ACCESS_POS = 21,
        ACCESS_XPOS_MANAGER = 22,
        VIEW_AUTH_LOG_LIST = 23,
        EDIT_AUTH_LOG = 24,
        DELETE_AUTH_LOG = 25,
        EDIT_CUSTOMER_PRICE_LEVEL = 26,
        SET_PRICE_LEVEL = 27,
        MAKE_SALE_DISCOUNT = 28,
        DISCOUNT_FULL_SALE = 29,
        DISCOUNT_SALE_LINE_ITEM_ = 30,
        VIEW_SALE_HISTORY_INFO = 31,
        RETURN_SALE_RECEIPT = 32,
        OPEN_TO_RETURN_SALE_RECEIPT = 33,
        VOID_SALE_RECEIPT = 34,
        PRINT_SALE_HISTORY = 35,
        ENTER_OPENING_AMOUNT = 36,
        ENTER_CLOSING_AMOUNT = 37,
        PERFORM_CASH_DROP = 38,
        PERFORM_CASH_PAYOUT = 39,
        CLOSE_SHIFT = 40,
        ATTACH_TO_SALE = 41,
        EDIT_CUSTOMER_DISCOUNT = 42,
        VIEW_CUSTOMERS = 43,
        CREATE_NEW_CUSTOMER = 44,
        EDIT_CUSTOMER = 45,
        DELETE_CUSTOMER = 46,
        /// <summary>
        /// At 115 this code breaks the numeric sequence of the customer group around it. Lookups by
        /// value do not depend on where a member is written.
        /// </summary>
        ACTIVE_AR_FOR_CUSTOMER = 115,

        X_REPORT = 47,
        Z_REPORT = 48,
        RUN_SALES_REPORT = 49,
        RUN_PURCHASING_REPORT = 50,
        VIEW_ITEM_REPORT = 51,
        VIEW_CUSTOMER_REPORT = 52,
        VIEW_EMPLOYEE_REPORT = 53,

        VIEW_DEPARTMENT_LIST = 54,
        ADD_COPY_DEPARTMENT = 55,
        EDIT_DEPARTMENT = 56,
        DELETE_DEPARTMENT = 57,

        VIEW_ITEM_LIST = 58,
        NEW_INVENTORY_ITEM = 59,
        EDIT_INVENTORY_ITEM = 60,
        DELETE_ITEM = 61,
      
        /// <summary>
        /// No member has 62 or 64, so a cast from either produces an unnamed value.
        /// </summary>
        VIEW_ITEM_COST = 63,
       
        EDIT_ITEM_PRICE = 65,
        EDIT_ITEM_COST = 66,
        EDIT_ITEM_QUANTITY = 67,
        UPDATE_PHYSICAL_INVENTORY = 68,
        PRINT_ITEM_TAGS = 69,
        /// <summary>
        /// The value 70 is also unassigned, and codes resume at 71.
        /// </summary>
        VIEW_GLOBAL_PRICE_LEVEL = 71,
        VIEW_REASON_CODE_LIST = 72,
        VIEW_ITEM_LOCATION_LIST = 73,
        VIEW_UNITS_OF_MEASURE_LIST = 74,

        VIEW_PO_LIST = 75,
        ADD_COPY_PO = 76,
        EDIT_PO = 77,
        DELETE_PO = 78,
        VIEW_SUGGESTED_ITEM_LIST = 79,

        VIEW_VOUCHER_LIST = 80,
        ADD_COPY_VOUCHER = 81,
        EDIT_VOUCHER = 82,
        DELETE_VOUCHER = 83,

        VIEW_VENDOR_LIST = 84,
        VIEW_TAX_CODE_LIST = 85,
        VIEW_DISCOUNT_SCHEME_LIST = 86,

        MANAGE_DATABASE = 87,
        VIEW_PROVIDER_LIST = 88,
        MANAGE_SHIFT = 89,

        VIEW_STORE_LIST = 90,
        ADD_NEW_STORE = 91,
        VIEW_TRANSFER_SLIP_LIST = 92,
        ADD_NEW_TRANSFER_SLIP = 93,
        EDIT_TRANSFER_SLIP = 94,
        DELETE_TRANSFER_SLIP = 95,
        REVERSED_TRANSFER_SLIP = 96,
        EDIT_STORE = 97,
        VIEW_DETAIL_TRANSFER_SLIP = 98,
        CONFIRM_TRANSFER_SLIP = 99,
        VIEW_DETAIL_PURCHASING_INFO = 100,


        VIEW_ACCUMULATE_LIST = 101,
        NEW_ACCUMULATE = 102,
        EDIT_ACCUMULATE = 103,

        VIEW_PAYMENT_TERM_LIST = 104,
        CREATE_NEW_PAYMENT_TERM = 105,
        EDIT_PAYMENT_TERM = 106,
        DELETE_PAYMENT_TERM = 107,        
        /// <summary>
        /// Codes jump here from 107 to the 200 band. That band is itself declared out of order (208
        /// before 201), so declaration order says nothing about the values.
        /// </summary>
        VIEW_KITCHEN = 208,
        NEW_KITCHEN = 209,
        EDIT_KITCHEN = 210,

        ACTION_AREA = 201,
        ACTION_TABLE = 204,
        ACTION_PRICELEVEL = 219,

        VIEW_ORDEROPTION = 211,
        NEW_ORDEROPTION = 212,
        EDIT_ORDEROPTION = 213,
        DELETE_ORDEROPTION = 214,

        EXTRA_CHARGE = 234,

        /// <summary>
        /// This returns to the 100 band: 108 through 117 continue the earlier sequence, except 112,
        /// which no member uses, and 115, which is declared with the customer codes.
        /// </summary>
        VIEW_MULTI_CURRENCY = 108,
        ADD_MULTI_CURRENCY = 109,
        EDIT_MULTI_CURRENCY = 110,
        DELETE_MULTI_CURRENCY = 114,
        ENTER_SERVICE_FEE = 116,
        ENTER_DELIVERY_FEE = 117,

        MANAGE_SERIAL_NUMBER_INFORMATION = 111,
        UPDATE_SERIAL_NUMBER = 113,

        /// <summary>
        /// Together with 201–219 above, these codes fill the 200 band, leaving numbers such as 202
        /// and 215–218 unassigned.
        /// </summary>
        VIEW_DELIVERY_ZONE = 223,
        ADD_DELIVERY_ZONE = 224,
        EDIT_DELIVERY_ZONE = 225,
        DELETE_COOKED_ITEM = 226,
        CANCEL_ORDER = 227,
        SPLIT_ORDER = 228,
        MERGE_ORDER = 229,
        ADD_DRIVING_TRIP = 230,
        EDIT_DRIVING_TRIP = 231,
        CHECKIN_DRIVING_TRIP = 232,
        DELIVERY_PERSON = 233,
        CHECKIN_BILL_TEMP_PRINT = 235,
        
        /// <summary>
        /// A third band starts at 2014. Within it, 2018, 2022–2024, 2028 and 2039 are unused.
        /// </summary>
        ACCESS_ORDER_LIST = 2014,

        REFUND_SALE_ORDER_DEPOSIT = 2015,
        OPEN_SALE_ORDER = 2016,
        VIEW_SALE_ORDER_DEPOSIT_HISTORY = 2017,

        REFUND_WORK_ORDER_DEPOSIT = 2019,
        OPEN_WORK_ORDER = 2020,
        VIEW_WORK_ORDER_DEPOSIT_HISTORY = 2021,

        PAYMENT_BILL = 2025,
        PRINT_TEMP_BILL = 2026,
        EDIT_TRANSACTION = 2027,

        ACCESS_MERCHANT = 2029,
        EDIT_ALL_TRANSACTIONS = 2030,

        CHANGE_TABLE = 2031,
        HOLD = 2032,
        ALLOW_REFUND_IN_HOME = 2033,
        VIEW_GRATUITY_REPORT = 2034,
        BATCH_MANAGER = 2035,

        ALLOW_CREATE_SCHEDULE_LIST = 2036,
        ALLOW_ASIGN_EMPLOYEE = 2037,

        ALLOW_TO_SET_NEW_PRICE_FOR_OPEN_PRICE_ITEM = 2038,

        ALLOW_MANAGE_TIMECLOCK = 2040,
        ALLOW_MANAGE_SETTING = 2041,
        ALLOW_MANAGE_EMPLOYEES = 2042,
        ALLOW_MANAGE_CUSTOMER_VENDOR = 2043,
        ALLOW_MANAGE_MENU = 2044,
        ALLOW_MANAGE_LAYOUT = 2045,
        ALLOW_MANAGE_TOOLS = 2046,
        ALLOW_VIEW_GENERAL_SALE_REPORT = 2047,
        ALLOW_MANAGE_EMPLOPYEE_REPORT = 2048,
        ALLOW_MANAGE_TIMECLOCK_REPORT = 2049,
        ALLOW_CANCEL_PAYMENTS_TCIKET = 2050,
        ALLOW_REMOVE_TAX = 2051,
        ALLOW_VIEW_ALL_CC_TRANSACTIONS = 2052,
        ALLOW_PERFORM_CREDITCARD_SETTLEMENT = 2053,
        ALLOW_ACCESS_OPTIONS = 2054,
        ALLOW_ACCESS_CREDIT_CARD_HISTORY = 2055,
        ALLOW_PRINT_A_TICKET_WITHOUT_SUBMIT = 2056,
        ALLOW_TO_PAY_BY_CASH = 2057,

        ALLOW_TO_CREATE_NEW_REASON_ON_POS = 2058,
        ALLOW_TO_USE_COMP_IN_POS = 2059,
        ALLOW_TO_EDIT_ITEM_NAME = 2060,
        ALLOW_TO_UNLOCK_TICKETS = 2061,
        ALLOW_TO_EXIT_POS = 2062,
        ALLOW_TO_RESEND_ITEM_TO_KITCHEN = 2063,
        ALLOW_TO_COMP = 2064,
        ALLOW_TO_REMOVE_SERVICE_CHARGE_GRATUITY = 2065,
        ALLOW_TO_EDIT_NUMBER_OF_GUESTS = 2066,
        ALLOW_TO_EDIT_MODIFIER_NAME = 2067,
        ALLOW_TO_VIEW_EMPLOYEE_REPORT = 2068,
        ALLOW_TO_ARRANGE_BUTTON_POS = 2069,
        /// <summary>
        /// NONE sits at 99999, well clear of every band, so it never clashes with a real code.
        /// </summary>
        NONE = 99999
    }
}
