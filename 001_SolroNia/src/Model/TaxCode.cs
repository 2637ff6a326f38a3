/*
 * Tax code row keyed by TaxCodeID, with a name, a description and a default flag.
 */
using SQLite;

namespace SolroNia.Model
{
    public class TaxCode
    {
        [PrimaryKey]
        public string TaxCodeID { get; set; }

        public string TaxCodeName { get; set; }

        public string Description { get; set; }

        public bool DefaultTaxCode { get; set; }

    }
}
