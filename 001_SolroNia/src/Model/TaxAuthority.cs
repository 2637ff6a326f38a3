/*
 * Tax authority row keyed by TaxAuthorityID, with the calculation method as a plain int and the
 * rate and threshold amounts as decimals.
 */
using SQLite;
namespace SolroNia.Model
{
    public class TaxAuthority
    {
        [PrimaryKey]
        public string TaxAuthorityID { get; set; }

        public string TaxAuthorityName { get; set; }

        public int CalculatedMethod { get; set; }

        public decimal SingleTaxRatePercentage { get; set; }

        public decimal UpToThreshold { get; set; }

        public decimal ChargeForThreshold { get; set; }

        public decimal AboveThatCharge { get; set; }

    }
}
