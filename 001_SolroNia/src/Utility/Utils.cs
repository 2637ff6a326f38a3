/*
 * Static helpers and app-wide flags. They check permissions against the login datasets in
 * AppSettings, let the user override a missing permission through an employee login popup, and
 * derive a license key from a device ID and a software code. The override flow shows a confirm
 * dialog through the view model's dialog service, pushes the popup, and waits on MessagingCenter
 * for its answer.
 */
using SolroNia.DatasetModels;
using SolroNia.Utility.Enum;
using SolroNia.ViewModels.Base;
using SolroNia.Views;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xamarin.Forms;
using SolroNia.Utility.Logs;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using SolroNia.Models;
using SolroNia.Utility.Const;
using SignaturePad.Forms;
using System.IO;
using FFImageLoading.Forms;

namespace SolroNia.Utility
{
    public class Utils
    {
        /// <summary>
        /// IsOverwirtePermission holds the result of the last override attempt in
        /// CheckPermissionEmployeeAsync.
        /// </summary>
        public static bool IsOverwirtePermission;
        public static bool IsConfirmOverridePermission;
        public static string ProductID = Guid.Empty.ToString();
        public static eLicenseStatus ProductStatus = eLicenseStatus.LockPending;

        #region CheckLicense Relate
        /// <summary>
        /// Counter for checking license
        /// </summary>
        public static bool IsCheckLicense = false;
        public static DateTime CheckLicenseToDay { get; set; }
        /// <summary>
        /// is pause app
        /// </summary>
        public static bool OnSleep = false;
        #endregion

        #region Checking Permission
        /// <summary>
        /// True only when the chosen dataset exists, lists the employee and holds the permission's
        /// right ID. Rights is checked as a whole, not per employee.
        /// </summary>
        public static bool CheckPermission(int EmployeeID, ePermission permission, bool IsOverridePermission = false)
        {
            try
            {
                LoginDatasetModel permissionModel = IsOverridePermission ? AppSettings.loginOverrideDatasetModel : AppSettings.loginDatasetModel;
                // A null Employees or Rights list makes Any throw; the catch below then returns
                // false.
                if (permissionModel != null && permissionModel.Employees.Any(e => e.EmployeeID == EmployeeID) && permissionModel.Rights.Any(r => r.RightID.Equals((int)permission)))
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("CheckPermission On Utils", ex);
                return false;
            }
        }
        #endregion

        #region Check Permission
        /// <summary>
        /// Checking Employee permisstion
        /// </summary>
        /// <param name="EmployeeID">EmployeeID</param>
        /// <param name="permission">Permission</param>
        /// <returns>true if the employee has the permission or it was overridden</returns>
        public static async Task<bool> CheckPermissionEmployeeAsync(ViewModelBase viewModel, int EmployeeID, ePermission permission)
        {
            try
            {
                bool CheckPermission = false;
                // Uses the normal login dataset; only when that check fails is the user offered an
                // override.
                if (!Utils.CheckPermission(EmployeeID, permission))
                {
                    // A true answer from the confirm dialog opens the employee login popup; any
                    // other answer denies.
                    if (await viewModel._dialogService.ShowConfirmAsync(constMessage.Show_Permission_Message_Confirm, "Warning", "Overwrite", "OK", eMessage.Warning))
                    {
                        EmployeeLoginView popup = new EmployeeLoginView(eOverridePermission.PermissionLogin, permission);
                        // The popup sends its answer (OverridePermission) just after it has closed,
                        // so the close alone can resume this method before the answer is in: wait
                        // for the answer too (briefly, should the popup close without one).
                        TaskCompletionSource<bool> answer = new TaskCompletionSource<bool>();
                        // Subscribed before the popup is pushed so an answer sent while it closes
                        // is not missed. The handler unsubscribes itself, and TrySetResult ignores
                        // a second answer.
                        MessagingCenter.Subscribe<object>(viewModel, "OverridePermission", (value) =>
                        {
                            MessagingCenter.Unsubscribe<object>(viewModel, "OverridePermission");
                            answer.TrySetResult(Convert.ToBoolean(value));
                        });
                        await PopupNavigation.PushAsync(popup);
                        await popup.PopupClosedTask;
                        // Example: if no answer arrives within 1000 ms after the popup closes,
                        // CheckPermission stays false.
                        if (await Task.WhenAny(answer.Task, Task.Delay(1000)) == answer.Task)
                        {
                            CheckPermission = answer.Task.Result;
                        }
                        // Unsubscribes again in case the handler never ran, so a late answer can't
                        // reach this subscription.
                        MessagingCenter.Unsubscribe<object>(viewModel, "OverridePermission");
                        IsOverwirtePermission = CheckPermission;
                    }
                    else { CheckPermission = false; }
                }
                else { CheckPermission = true; }
                return CheckPermission;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("CheckPermissionEmployeeAsync On Utils", ex);
                return false;
            }
        }
        #endregion

        #region Generate license key
        /// <summary>
        /// Example: DeviceID "A1" and softwareCode "POS" give the source "A1_POS". Its 16-byte MD5
        /// digest fills a Guid, which prints in the 8-4-4-4-12 upper-case form. The Guid(byte[])
        /// constructor reorders the first three groups, so the text is not the plain hex of the
        /// hash. Encoding.Default varies by runtime.
        /// </summary>
        public static string GenerateLicenseKey(string softwareCode, string DeviceID)
        {
            string source = DeviceID + "_" + softwareCode;
            byte[] hash;
            using (MD5 md5Hash = MD5.Create())
            {
                hash = md5Hash.ComputeHash(Encoding.Default.GetBytes(source));
            }
            Guid licenseKey = new Guid(hash);
            return licenseKey.ToString().ToUpper();
        }
        #endregion

    }
}
