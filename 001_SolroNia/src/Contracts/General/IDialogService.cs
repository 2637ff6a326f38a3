using SolroNia.Utility.Enum;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SolroNia.Contracts.General
{
    /// <summary>
    /// Provides abstraction of various dialog related views.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Three-argument or eMessage-typed calls bind here. Passing a bool selects the next
        /// overload instead.
        /// </summary>
        Task ShowDialog(string message, string title, string buttonLabel, eMessage type= eMessage.None);

        //backServerAddress= true if after press OK -> navigation Login page 
        Task ShowDialog(string message, string title, string buttonLabel, bool backServerAddress, eMessage type = eMessage.None);
      
        /// <summary>
        /// Display a toast using a non specific syntax.
        /// </summary>
        /// <param name="message">The message to be displayed.</param>
        void ShowToast(string message);

        Task ShowAlertAsync(string message, string title, string buttonLabel);
        /// <summary>
        /// cancelToken defaults to null. Because buttons is params, labels can be listed inline or
        /// passed as an array, and passing none gives an empty array.
        /// </summary>
        Task<string> ShowActionSheet(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);

        /// <summary>
        /// Display a toast using a non specific syntax.
        /// </summary>
        /// <param name="message"> The message to be displayed.</param>
        /// <param name="duration"> Optional duration, if it's supported by your platform.</param>
        void ShowToast(string message, int duration = 5000);

        /// <summary>
        /// With both optional arguments omitted, info is eMessage.None and onlyOK is false.
        /// </summary>
        Task<bool> ShowConfirmOnlyOKAsync(string message, string title, string okLabel, eMessage info= eMessage.None, bool onlyOK = false);
        Task<bool> ShowConfirmAsync(string message, string title, string okLabel, string cancelLabel, eMessage info =eMessage.None);

        Task<string> SelectActionAsync(string message, string title, IEnumerable<string> options);
        Task<string> SelectActionAsync(string message, string title, string cancelLabel, IEnumerable<string> options);
    }
}
