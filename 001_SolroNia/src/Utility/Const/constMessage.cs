/*
 * User-facing texts for confirmations, permission denials, connectivity, version mismatch and
 * processing errors.
 */
using System;

namespace SolroNia.Utility.Const
{
    /// <summary>
    /// Constant Message
    /// </summary>
    public class constMessage
    {
        /// <summary>
        /// Message for get menu (Confirm)
        /// </summary>
        public static readonly string GetMenu_Message_Confirm_Notify = "Are you sure you want to reload data from the server?";
        /// <summary>
        /// Message for Sales Order.
        /// </summary>
        public static readonly string SalesOrder_Message_Send_Success = "Your order has been sent.";
        /// <summary>
        /// Message check version
        /// </summary>
        public static readonly string Message_CheckVersionApp = "Version mismatch. Please update your app.\n App will be automatically exit. You should connect to Support team or install match version server";
        /// <summary>
        /// Utils.CheckPermissionEmployeeAsync shows this with Overwrite and OK buttons, so the user
        /// can log in with another employee to override.
        /// </summary>
        public static readonly string Show_Permission_Message_Confirm = "You don't have sufficient permission to perform the operation.";
        /// <summary>
        /// Denial text without the override wording of the message above.
        /// </summary>
        public static readonly string Show_No_Permission_Message = "You don't have permission to perform this task!";
        public static readonly string Check_Wifi_On_Device = "Please check Wifi is ON in your device.";

        /// <summary>
        /// The \n splits the dialog text into two lines, and the escaped quotes mark the dashboard
        /// setting's name.
        /// </summary>
        public static readonly string ChangeLocation_CategoryNotBelongFullService = "Not allow to change location, there is some items that is not visible in Dine In.\nPlease create a new ticket in Dine In or you can change the setting \"Visible item by Category\" in POS Dashboard.";

        public static readonly string Settings_Print_On_This_Device = "Use built-in printer";

        /// <summary>
        /// Same text as constConnection.CheckServer; changing one does not change the other.
        /// </summary>
        public static readonly string CheckServer = "Can not connect to Server. Please check the network or select another server";

        /// <summary>
        /// Both generic failure texts send the user to run diagnose before retrying.
        /// </summary>
        public static readonly string UnknowErrorProcessing = "An error occurred while processing this request. Please run diagnose and try again later";

        public static readonly string UnknowErrorSendOrder = "An error occurred while sending the order to the store. Please run diagnose and try again later";
    }
}
