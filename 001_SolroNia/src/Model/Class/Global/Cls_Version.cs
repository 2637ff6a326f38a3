/*
 * Holds a nullable version number with two accompanying strings.
 */
namespace SolroNia.Model.Class.Global
{
    public class Cls_Version
    {
        public int? Version { get; set; }
        public string Hello { get; set; }
        public string VersionPOS { get; set; }
    }
}
