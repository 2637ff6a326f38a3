namespace SolroNia.Model
{
    /// <summary>
    /// One forced-modifier choice of a template: the modifier item, its level and the quantity
    /// limits.
    /// </summary>
    public class ForcedModifier
    {
        public string SubItemID { get; set; }
        public string LevelID { get; set; }
        public string LevelDescription { get; set; }
        public int LevelMinQty { get; set; }
        public int LevelMaxQty { get; set; }
        public int MinQty { get; set; }
        public int MaxQty { get; set; }
        /// <summary>
        /// "true"/"false" text, read with Convert.ToBoolean.
        /// </summary>
        public string AllowSkip { get; set; }
        public bool JumpWhenMax { get; set; }
    }
}
