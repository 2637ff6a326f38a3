/*
 * Shared constants for the main screen: the self-order employee identity, connection display keys,
 * sale channel numbers taken from eSaleReceiptType, and image file names for the channel icons and
 * the main actions. Being static readonly rather than const, the values are read at run time and
 * cannot serve as switch case labels.
 */
namespace SolroNia.Utility.Const
{
    public class constMain
    {
        /// <summary>
        /// The self-order ID is kept as the string "-2", so code comparing it with numeric employee
        /// IDs has to parse it first.
        /// </summary>
        public static readonly string EmployeeID_SelfOrder = "-2";
        public static readonly string EmployeeCode_SelfOrder = "123502";
        public static readonly string EmployeeName_SelfOrder = "SelfOrder";
        public static readonly string SmallMoreIcon = "ic_smallmore";
        /// <summary>
        /// Text keys for the IP address display, one before a connection is made and one after.
        /// </summary>
        public static readonly string TapConnectIPAddress = "TapConnect";
        public static readonly string ConnectedIPAddress = "Connected";
        // Sale-receipt types of the sale channels, as numbered by eSaleReceiptType.
        public static readonly int QuickSaleValue = (int)Enum.eSaleReceiptType.QuickSale;
        /// <summary>
        /// Named DINein but holds the FullService value, so dine-in tickets carry the full-service
        /// number.
        /// </summary>
        public static readonly int DINein = (int)Enum.eSaleReceiptType.FullService;
        public static readonly int DoorDashValue = (int)Enum.eSaleReceiptType.DoorDash;
        public static readonly int GrubHubValue = (int)Enum.eSaleReceiptType.GrubHub;
        public static readonly int UberEatValue = (int)Enum.eSaleReceiptType.UberEats;
        public static readonly int DeliveryValue = (int)Enum.eSaleReceiptType.Delivery;
        public static readonly int PostmatesValue = (int)Enum.eSaleReceiptType.Postmates;
        public static readonly int BentoBoxValue = (int)Enum.eSaleReceiptType.Bento;
        /// <summary>
        /// BentCartValue maps to Bentocart and BentoBoxValue maps to Bento; they are two separate
        /// channels.
        /// </summary>
        public static readonly int BentCartValue = (int)Enum.eSaleReceiptType.Bentocart;
        public static readonly int FuanTuanValue = (int)Enum.eSaleReceiptType.FuanTuan;
        public static readonly int TockValue = (int)Enum.eSaleReceiptType.Tock;
        public static readonly int TuangoValue = (int)Enum.eSaleReceiptType.Tuango;
        public static readonly int WalkinValue = (int)Enum.eSaleReceiptType.Walkin;
        /// <summary>
        /// Each channel icon here pairs with the channel value of the same name above; the Dark_
        /// images cover the service modes and the shift, settings, menu and batch actions.
        /// </summary>
        public static readonly string QuickServiceIcon = "Dark_Sales.png";
        public static readonly string FullServiceIcon = "Dark_DineIn.png";
        public static readonly string SelfOrderIcon = "Dark_SelfOrder.png";
        public static readonly string DoorDashIcon = "DoorDash.png";
        public static readonly string GrubHubIcon = "Grubhub.png";
        public static readonly string UberEatIcon = "UberEat.png";
        public static readonly string PostmatesIcon = "Postmates.png";
        public static readonly string DeliveryIcon = "Delivery.png";
        public static readonly string BentoCartIcon = "Bentocart.png";
        public static readonly string FuanTuanIcon = "FuanTuan.png";
        public static readonly string BentoBoxIcon = "Bento.png";
        public static readonly string TockIcon = "Tock.png";
        /// <summary>
        /// TuangoEatsIcon pairs with TuangoValue, despite the extra word in its name.
        /// </summary>
        public static readonly string TuangoEatsIcon = "Tuango.png";
        public static readonly string WalkinIcon = "Walkin.png";
        /// <summary>
        /// Open tickets reuse the Recall image.
        /// </summary>
        public static readonly string OpenTicketsIcon = "Dark_Recall.png";
        public static readonly string StartShiftIcon = "Dark_StartOfShift.png";
        public static readonly string EndShiftIcon = "Dark_EndOfShift.png";
        public static readonly string SettingsIcon = "Dark_Settings.png";
        public static readonly string GetMenuIcon = "Dark_GetMenu.png";
        public static readonly string BatchSettlementIcon = "Dark_BatchSettlement.png";
        public static readonly string BatchHistoryIcon = "Dark_BatchHistory.png";
    }
}
