/*
 * Static customer lookups and updates sent through the phone request route. The lookup methods
 * wrap their arguments in an anonymous object and serialize it to a flat JSON object. The insert
 * and update methods forward a caller-built string unchanged. Each blocks on .Result, returns the
 * raw response text, and logs any exception and returns "".
 */
using SolroNia.Contracts.Base;
using SolroNia.Model.Class;
using SolroNia.Utility;
using SolroNia.Utility.Logs;
using System;
using System.Dynamic;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Xamarin.Forms;

namespace SolroNia.Services.Data
{
    /// <summary>
    /// There are no instance fields here, so each call keeps its target and payload in locals and
    /// calls cannot overwrite each other's values.
    /// </summary>
    public class CustomerService
    {
        public static string GetCustomerByID(string CustomerID)
        {
            try
            {
                // Serializes to {"CustomerId":...}. The JSON key is CustomerId even though the
                // parameter is CustomerID.
                var queryParams = new
                {
                    CustomerId = CustomerID
                };
                string sTargetAction = "GetCustomerByID";
                string dsParamsNew = Newtonsoft.Json.JsonConvert.SerializeObject(queryParams);

                return DependencyService.Get<IRequestService>().NewProcessPhoneRequest(sTargetAction, dsParamsNew).Result;
            }
            catch (Exception e)
            {
                MireTraOderLogger.Error("GetCustomerByID() : ", e);
                return string.Empty;
            }
        }

        public static string GetCustomerByCardNumber(string CustomerID, string CardNumber, string CardName)
        {
            try
            {
                // All three values go out together. A null argument is still written, as a JSON
                // null, under its key.
                var queryParams = new
                {
                    CustomerId = CustomerID,
                    CardNumber = CardNumber,
                    CardName = CardName
                };
                string sTargetAction = "GetCustomerByCardNumber";
                string dsParamsNew = Newtonsoft.Json.JsonConvert.SerializeObject(queryParams);

                return DependencyService.Get<IRequestService>().NewProcessPhoneRequest(sTargetAction, dsParamsNew).Result;
            }
            catch (Exception e)
            {
                MireTraOderLogger.Error("GetCustomerByCardNumber() : ", e);
                return string.Empty;
            }

        }



        public static string InsertCustomerAndCard(string Infos)
        {
            try
            {
                string sTargetAction = "InsertCustomerAndCard";
                // Infos is sent verbatim, so the caller must pass the already-serialized JSON the
                // server expects.
                string dsParamsNew = Infos;
                return DependencyService.Get<IRequestService>().NewProcessPhoneRequest(sTargetAction, dsParamsNew).Result;
            }
            catch (Exception e)
            {
                MireTraOderLogger.Error("InsertCustomerAndCard() : ", e);
                return string.Empty;
            }
        }

        public static string UpdateCustomer(string Infos)
        {
            try
            {
                string sTargetAction = "UpdateCustomer";
                // Like InsertCustomerAndCard, the caller supplies the full payload string and only
                // the action name changes.
                string dsParamsNew = Infos;
                return DependencyService.Get<IRequestService>().NewProcessPhoneRequest(sTargetAction, dsParamsNew).Result;
            }
            catch (Exception e)
            {
                MireTraOderLogger.Error("UpdateCustomer() : ", e);
                return string.Empty;
            }
        }
    }
}
