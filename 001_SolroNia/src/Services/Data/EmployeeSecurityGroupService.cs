/*
 * Fetches every employee security group with its rights. The only method sends action
 * "EmployeeSecurityGroupAndRightDetails" with an empty payload over the phone route and returns
 * the raw response.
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
    class EmployeeSecurityGroupService
    {
        string sTargetFacade = string.Empty;
        string sTargetAction = string.Empty;
        string dsParamsNew = string.Empty;
        public string GetAllEmployeeSecurityGroupAndRightDetails()
        {
            try
            {
                // sTargetFacade is never set, since the phone route takes only an action and a
                // payload.
                sTargetAction = "EmployeeSecurityGroupAndRightDetails";
                dsParamsNew = string.Empty;

                return DependencyService.Get<IRequestService>().NewProcessPhoneRequest(sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                // The log label names the server action, not the method. An empty string signals
                // failure.
                MireTraOderLogger.Error("EmployeeSecurityGroupAndRightDetails() : ", ex);
                return string.Empty;
            }
        }
    }
}
