using System;
using System.Threading.Tasks;
using System.Windows.Input;
using SolroNia.Contracts.General;
using SolroNia.Services.Data;
using SolroNia.Utility;
using SolroNia.Utility.Const;
using SolroNia.Utility.Enum;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels.Base;
using Xamarin.Forms;

namespace SolroNia.ViewModels
{
    /// <summary>
    /// Start / End of Shift: the cash amount in the drawer is typed on the keypad (digits fill
    /// from the right in cents) and sent with the shift's opening or closing
    /// (Start_EndShiftService). The page offers End of Shift while a shift is open.
    /// </summary>
    public class Start_EndOfShiftViewModel : ViewModelBase
    {
        #region Properties

        string _Title_Of_Shift;
        public string Title_Of_Shift { get { return _Title_Of_Shift; } set { _Title_Of_Shift = value; OnPropertyChanged("Title_Of_Shift"); } }

        string _Of_Shift1;
        public string Of_Shift1 { get { return _Of_Shift1; } set { _Of_Shift1 = value; OnPropertyChanged("Of_Shift1"); } }

        string _Of_Shift2;
        public string Of_Shift2 { get { return _Of_Shift2; } set { _Of_Shift2 = value; OnPropertyChanged("Of_Shift2"); } }

        string _ValueOfShiftString;
        public string ValueOfShiftString { get { return _ValueOfShiftString; } set { _ValueOfShiftString = value; OnPropertyChanged("ValueOfShiftString"); } }

        bool _IsOpenShift;
        public bool IsOpenShift { get { return _IsOpenShift; } set { _IsOpenShift = value; OnPropertyChanged("IsOpenShift"); } }

        public decimal ValueOfShift { get; private set; }

        #endregion

        #region Command

        public ICommand InputTextCommand => new Command(InputText);
        public ICommand CancelCommand => new Command(async () => await _navigationService.NavigateBackAsync());
        public ICommand StartOfShiftCommand => new AsyncCommand(() => Start_EndShiftAsync(false));
        public ICommand EndOfShiftCommand => new AsyncCommand(() => Start_EndShiftAsync(true));

        #endregion

        public Start_EndOfShiftViewModel(INavigationService navigationService, IDialogService dialogService) : base(navigationService, dialogService)
        {
            IsOpenShift = AppSettings.IsOpenShift;
            Title_Of_Shift = IsOpenShift ? "End of Shift" : "Start of Shift";
            Of_Shift1 = IsOpenShift ? "Closing amount in the cash drawer:" : "Opening amount in the cash drawer:";
            Of_Shift2 = "Workstation: " + AppSettings.WorkStation?.WorkstationName;
            SetValue(0);
        }

        private void SetValue(decimal value)
        {
            ValueOfShift = value;
            ValueOfShiftString = value.ToString("N2");
        }

        /// <summary>
        /// "clear" sets the amount to zero; a digit or "00" shifts in from the right as cents, so
        /// 1, 0, 0, 00 gives 100.00.
        /// </summary>
        private void InputText(object obj)
        {
            try
            {
                string key = obj?.ToString();
                if (string.IsNullOrEmpty(key))
                    return;
                if (key == "clear")
                {
                    SetValue(0);
                    return;
                }
                decimal value = ValueOfShift;
                foreach (char digit in key)
                {
                    value = value * 10 + (digit - '0') / 100m;
                }
                SetValue(value);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InputText On Start_EndOfShiftViewModel", ex);
            }
        }

        /// <summary>
        /// Opens (or with close, closes) the shift with the typed amount and goes back to the
        /// main menu, whose tile then follows AppSettings.IsOpenShift.
        /// </summary>
        private async Task Start_EndShiftAsync(bool close)
        {
            try
            {
                if (IsBusy || AppSettings.CheckIsOpened_DoubleClick())
                    return;
                IsBusy = true;
                decimal amount = ValueOfShift;
                // The service blocks on its requests, so it runs off the main thread.
                bool done = await Task.Run(() => new Start_EndShiftService().Start_EndShift(close, amount));
                IsBusy = false;
                if (!done)
                {
                    await _dialogService.ShowDialog(constMessage.CheckServer, "Error", "OK", eMessage.Error);
                    return;
                }
                await _navigationService.NavigateBackAsync();
            }
            catch (Exception ex)
            {
                IsBusy = false;
                MireTraOderLogger.Error("Start_EndShiftAsync On Start_EndOfShiftViewModel", ex);
            }
        }
    }
}
