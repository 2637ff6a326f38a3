using System.ComponentModel;
using SolroNia.Model;
using Xamarin.Forms;

namespace SolroNia.Models
{
    /// <summary>
    /// A table of the floor plan as shown to the user: place, size, status, guests, amount and
    /// highlight colours.
    /// </summary>
    public class TableModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string TableID { get; set; }
        public string TableName { get; set; }
        public string TableNameNoPrefix { get; set; }
        public string AreaID { get; set; }
        public int PositionX { get; set; }
        public int PositionY { get; set; }
        /// <summary>
        /// Size in floor-plan units; int because the floor plan reads it into an int.
        /// </summary>
        public int Width { get; set; }
        public int Height { get; set; }
        /// <summary>
        /// Picture file name; "TableCircle.png" draws a round table.
        /// </summary>
        public string Picture { get; set; }
        /// <summary>
        /// Live status: 0 vacant, 1 served, 2 guest check printed, 3 waiting, 4 hold.
        /// </summary>
        public int Status { get; set; }
        public string CustomerID { get; set; }
        public string NumberOfGuest { get; set; }
        public string EmployeeFirstName { get; set; }
        public string DurationTime { get; set; }
        public decimal TotalAmount { get; set; }
        public Color Color { get; set; }

        private Color _BackGroundColor;
        public Color BackGroundColor
        {
            get { return _BackGroundColor; }
            set
            {
                _BackGroundColor = value;
                OnPropertyChanged("BackGroundColor");
            }
        }

        private Color _TextColor;
        public Color TextColor
        {
            get { return _TextColor; }
            set
            {
                _TextColor = value;
                OnPropertyChanged("TextColor");
            }
        }

        public TableModel()
        {
        }

        /// <summary>
        /// Takes the stored layout of a cached table; the live fields keep their defaults.
        /// </summary>
        public TableModel(Table table)
        {
            TableID = table.TableID;
            TableName = table.TableName;
            TableNameNoPrefix = table.TableNameNoPrefix;
            AreaID = table.AreaID;
            PositionX = table.PositionX;
            PositionY = table.PositionY;
            Width = table.Width;
            Height = table.Height;
            Picture = table.Picture;
        }
    }
}
