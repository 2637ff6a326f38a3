/*
 * Fetches time categories with their details through NewProcessPhoneRequest, sending only the
 * action name with empty parameters and blocking on the reply. Any exception is logged and
 * returned as an empty string.
 */
using System;
using SolroNia.Contracts.Base;
using SolroNia.Models;
using SolroNia.Utility;
using SolroNia.Utility.Logs;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace SolroNia.Services.Data
{
    class TimeCategoryService
    {
		public string GetTimeCategoryAndDetail()
		{
			try
			{
				sTargetAction = "GetTimeCategoryAndDetail";
				dsParamsNew = string.Empty;

				return DependencyService.Get<IRequestService>().NewProcessPhoneRequest( sTargetAction, dsParamsNew).Result;
			}
			catch (Exception ex)
			{
				MireTraOderLogger.Error("GetTimeCategoryAndDetail() : TimeCategoryService", ex);
				return string.Empty;
			}
		}

		private string sTargetFacade = string.Empty;
		private string sTargetAction = string.Empty;
		private string dsParamsNew = string.Empty;
	    }
}
