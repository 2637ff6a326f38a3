/*
 * Asks the server for its current date and time through the phone request channel. The local clock
 * is the fallback.
 */
using SolroNia.Contracts.Base;
using SolroNia.Utility.Common;
using SolroNia.Utility.Logs;
using Xamarin.Forms;

namespace SolroNia.Services.Data
{
    class Utility_CommonService
    {
        /// <summary>
        /// Static fields are shared by every caller and overwritten at the start of each call.
        /// </summary>
        private static string sTargetAction = string.Empty;
        private static string dsParamsNew = string.Empty;

        public static string GetDateTimeServer()
        {
            try
            {
                sTargetAction = "GetDateTimeServer";
                dsParamsNew = string.Empty;
                // .Result blocks until the reply arrives.
                string msgError = DependencyService.Get<IRequestService>().NewProcessPhoneRequest(sTargetAction, dsParamsNew).Result;
                // A null or empty reply falls back to the local time in the default string format.
                if (string.IsNullOrEmpty(msgError))
                {
                    msgError = System.DateTime.Now.ToString();
                }
                return msgError;
            }
            catch (System.Exception ex)
            {
                MireTraOderLogger.Error("GetDateTimeServer() : ", ex);
                return System.DateTime.Now.ToString();
            }
        }

        /// <summary>
        /// strFormat goes to the server as the request parameter. The local fallback uses the
        /// default DateTime.ToString, not strFormat, so its format can differ from a server reply.
        /// </summary>
        public static string GetDateTimeServerForSOrder(string strFormat)
        {
            try
            {
                sTargetAction = "GetDateTimeServerForSOrder";
                dsParamsNew = strFormat;
                string msgError = DependencyService.Get<IRequestService>().NewProcessPhoneRequest(sTargetAction, dsParamsNew).Result;
                if (string.IsNullOrEmpty(msgError))
                {
                    msgError = System.DateTime.Now.ToString();
                }
                return msgError;
            }
            catch (System.Exception ex)
            {
                // Failures are logged and the local time is returned, so callers always get a time
                // string.
                MireTraOderLogger.Error("GetDateTimeServer() : ", ex);
                return System.DateTime.Now.ToString();
            }
        }
    }
}
