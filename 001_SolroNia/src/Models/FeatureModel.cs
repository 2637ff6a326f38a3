using Xamarin.Forms;

namespace SolroNia.Models
{
    /// <summary>
    /// A main-menu feature tile made from a sale type: ID, name, visibility and icons.
    /// </summary>
    public class FeatureModel
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public bool Visible { get; set; }
        public ImageSource ImageIcon { get; set; }
        public ImageSource ErrorImageIcon { get; set; }
    }
}
