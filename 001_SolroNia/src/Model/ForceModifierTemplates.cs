using SQLite;

namespace SolroNia.Model
{
    /// <summary>
    /// Cached forced-modifier template (RootModel.ForceModifierTemplateTable) that items point to
    /// with Item.ForceModifierTemplateID.
    /// </summary>
    public class ForceModifierTemplates
    {
        [PrimaryKey]
        public string ForceModifierTemplateID { get; set; }

        public string TemplateName { get; set; }

        /// <summary>
        /// JSON list of ForcedModifier rows (SubItemID, LevelID, LevelDescription, quantities,
        /// AllowSkip, JumpWhenMax), the same format as Item.ForcedModifier.
        /// </summary>
        public string ForcedModifier { get; set; }
    }
}
