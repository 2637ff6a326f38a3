/*
 * Holds the styling of one button: normal and active back and fore colors, font, border size and
 * color, width, height and padding. Colors and font are kept as strings, so their format is left
 * to the code that reads them.
 */
namespace SolroNia.Models
{
    public class ButtonInfoModel
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string BackColor { get; set; }
        public string BackColorActive { get; set; }
        public string ForeColor { get; set; }
        public string ForeColorActive { get; set; }
        public string Font { get; set; }
        public int BorderSize { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int Padding { get; set; }
        public string BorderColor { get; set; }

        /// <summary>
        /// This is the only constructor, so every instance needs all twelve values. Many arguments
        /// share a type, so swapping backColor and foreColor, or width and height, still compiles
        /// but mis-styles the button; passing them by name avoids that.
        /// </summary>
        public ButtonInfoModel(string iD, string name, string backColor, string backColorActive, string foreColor, string foreColorActive, string font, int borderSize, int width, int height, int padding, string borderColor)
        {
            ID = iD;
            Name = name;
            BackColor = backColor;
            BackColorActive = backColorActive;
            ForeColor = foreColor;
            ForeColorActive = foreColorActive;
            Font = font;
            BorderSize = borderSize;
            Width = width;
            Height = height;
            Padding = padding;
            BorderColor = borderColor;
        }
    }
}
