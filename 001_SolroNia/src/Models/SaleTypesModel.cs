using Newtonsoft.Json;
using Xamarin.Forms;

namespace SolroNia.Models
{
    /// <summary>
    /// A sale type (order channel) the server offers, with its ticket note, visibility and icons.
    /// </summary>
    public class SaleTypesModel
    {
        public string SaleTypeID { get; set; }
        public string Name { get; set; }
        public int SaleReceiptType { get; set; }
        public string TicketNote { get; set; }
        public bool Visible { get; set; }
        /// <summary>
        /// The icons are set on the device from the sale type, so they are not read from or
        /// written to JSON.
        /// </summary>
        [JsonIgnore]
        public ImageSource ImageIcon { get; set; }
        [JsonIgnore]
        public ImageSource ErrorImageIcon { get; set; }
    }
}
