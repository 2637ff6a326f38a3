/*
 * Joins a tax code to a tax authority, with rows keyed by the integer TaxDetailID.
 */
using SQLite;
namespace SolroNia.Model
{
    public class TaxCodeDetail
    {
        [PrimaryKey]
        public int TaxDetailID { get; set; }

        public string     TaxCodeID { get; set; }

        public string TaxAuthorityID { get; set; }
    }
}
