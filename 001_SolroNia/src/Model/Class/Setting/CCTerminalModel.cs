/*
 * Holds one card terminal row for the settings list. The terminal's identity and dates are plain
 * properties, while the IP address, workstation fields and IsSelected store a backing field and
 * then raise PropertyChanged, so bound rows refresh when pairing changes in place.
 */
using System;
using System.ComponentModel;

namespace SolroNia.Model.Class.Setting
{
    /// <summary>
    /// A card terminal in the settings list: the TerminalDetails fields plus whether it is paired
    /// with this workstation. The fields the list shows and the pairing changes raise
    /// PropertyChanged.
    /// </summary>
    public class CCTerminalModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no argument, CallerMemberName supplies the caller's name. The setters below pass
        /// literal names, which must match the property names exactly or bound views miss the
        /// update.
        /// </summary>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // When nothing has subscribed, the null-conditional call raises nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string TerminalDetailID { get; set; }
        public string MerchantID { get; set; }
        public string SerialNumber { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }

        private string _TerminalIPAddress;
        public string TerminalIPAddress
        {
            get { return _TerminalIPAddress; }
            set
            {
                // The field is written before the event is raised, so handlers that read the
                // property see the new value.
                _TerminalIPAddress = value;
                OnPropertyChanged("TerminalIPAddress");
            }
        }

        private string _WorkstationID;
        public string WorkstationID
        {
            get { return _WorkstationID; }
            set
            {
                _WorkstationID = value;
                OnPropertyChanged("WorkstationID");
            }
        }

        private string _WorkstationName;
        public string WorkstationName
        {
            get { return _WorkstationName; }
            set
            {
                _WorkstationName = value;
                OnPropertyChanged("WorkstationName");
            }
        }

        private bool _IsSelected;
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                // The event is raised on every set, even when the value is unchanged.
                _IsSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
    }
}
