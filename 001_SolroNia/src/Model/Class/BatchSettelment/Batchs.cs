/*
 * Repeats every stored field of BatchEntity, name for name, and adds one computed total. Nothing
 * here copies values between the two types, so a field added to one must also be added to the
 * other.
 */
using System;

namespace SolroNia.Model.Class.BatchSettelment
{
    public class Batchs
    {
        public DateTime? Date { get; set; }
        public string ID { get; set; }
        public string Status { get; set; }
        public string MerchantID { get; set; }
        public int? Quantity { get; set; }
        public decimal? Total { get; set; }
        public string BatchUnique { get; set; }
        public decimal? TotalSVCFeeForTip { get; set; }
        public decimal? TotalSales { get; set; }
        public decimal? TotalReturns { get; set; }
        public decimal? TotalTips { get; set; }
        public decimal? TotalSVCFeeAmount { get; set; }
        public decimal? DepositAmount { get; set; }
        public string WorkStationName { get; set; }
        public decimal? MerchantFeeAmount { get; set; }
        public decimal? MerchantFeePercent { get; set; }

        /// <summary>
        /// Treats a null TotalSales or TotalSVCFeeAmount as 0, so the result is never null. Sales
        /// 100.00 with a null fee gives 100.00, and with a fee of 3.50 gives 103.50. The sum is
        /// recomputed on each read and is not stored.
        /// </summary>
        public decimal TotalSalesAndSVCFee => this.TotalSales.GetValueOrDefault() + this.TotalSVCFeeAmount.GetValueOrDefault();
    }
}
