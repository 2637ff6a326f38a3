/*
 * The four public methods differ only in the URL template, the address setting and the path they
 * append; each hands off to PostAsync, which sends one form POST through the shared client and
 * returns either the reply body or the ERROR text.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using SolroNia.Contracts.Base;
using SolroNia.Services.Base;
using SolroNia.Utility;
using SolroNia.Utility.Enum;
using SolroNia.Utility.Logs;
using Xamarin.Forms;

[assembly: Dependency(typeof(RequestService))]
namespace SolroNia.Services.Base
{
    /// <summary>
    /// HTTP gateway to the POS server: posts the facade, the action and the DataSet JSON as a form
    /// to the service address the user set, and hands back the reply text. Any transport failure
    /// gives eConnection.ERROR, which every caller reads as "can not connect".
    /// </summary>
    public class RequestService : IRequestService, IRequestPaymentService
    {
        /// <summary>
        /// Static, so every request reuses one client and its connections; the timeout is read
        /// once, when the class is first used, so later changes to TimeOutServer have no effect
        /// here.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromMilliseconds(AppSettings.TimeOutServer) };

        public Task<string> NewProcessRequest(string targetFacade, string targetAction, string dsParams)
        {
            return PostAsync(string.Format(AppSettings.UrlService, AppSettings.QOrderServiceAddress) + "/NewProcessRequest", targetFacade, targetAction, dsParams);
        }

        public Task<string> NewProcessPhoneRequest(string targetAction, string dsParams)
        {
            // Same service address as NewProcessRequest, but the facade field is sent empty.
            return PostAsync(string.Format(AppSettings.UrlService, AppSettings.QOrderServiceAddress) + "/NewProcessPhoneRequest", string.Empty, targetAction, dsParams);
        }

        public Task<string> NewProcessRequestServer(string targetFacade, string targetAction, string dsParams)
        {
            return PostAsync(string.Format(AppSettings.UrlPOSService, AppSettings.QOrderServiceAddress) + "/NewProcessRequestServer", targetFacade, targetAction, dsParams);
        }

        public Task<string> ProcessRequestForQOrder(string targetFacade, string targetAction, string dsParams)
        {
            // Payment calls use their own template and address setting, so they can point at a
            // different host from the other three.
            return PostAsync(string.Format(AppSettings.UrlPaymentService, AppSettings.QOrderPaymentServiceAddress) + "/ProcessRequestForQOrder", targetFacade, targetAction, dsParams);
        }

        private static async Task<string> PostAsync(string url, string targetFacade, string targetAction, string dsParams)
        {
            try
            {
                // Null arguments become empty strings, so the form always carries all three keys.
                var content = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "sTargetFacade", targetFacade ?? string.Empty },
                    { "sTargetAction", targetAction ?? string.Empty },
                    { "dsParams", dsParams ?? string.Empty }
                });
                using (var response = await _httpClient.PostAsync(url, content).ConfigureAwait(false))
                {
                    // A non-success status gives the same ERROR text as an exception, and the body
                    // is not read.
                    if (!response.IsSuccessStatusCode)
                    {
                        return eConnection.ERROR.ToString();
                    }
                    // ConfigureAwait(false) lets the caller resume on a worker thread rather than
                    // the UI thread.
                    return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                // A request that runs past the client's Timeout also surfaces here as an
                // exception, so it is logged and yields ERROR too.
                MireTraOderLogger.Error("PostAsync on RequestService", ex);
                return eConnection.ERROR.ToString();
            }
        }
    }
}
