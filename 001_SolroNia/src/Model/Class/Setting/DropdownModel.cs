namespace SolroNia.Model.Class.Setting
{
    /// <summary>
    /// An option of a dropdown or popup setting: the text shown and its value ("true"/"false"
    /// marks the chosen printer).
    /// </summary>
    public class DropdownModel
    {
        public string Label { get; set; }
        public string Value { get; set; }

        public DropdownModel()
        {
        }

        public DropdownModel(string label, string value)
        {
            Label = label;
            Value = value;
        }
    }
}
