namespace SolroNia.Model.Class.Setting
{
    /// <summary>
    /// A name/value line of the terminal details list.
    /// </summary>
    public class ClsInfo
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
