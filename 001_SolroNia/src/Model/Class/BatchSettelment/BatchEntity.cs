/*
 * Holds one settled batch as plain settable properties with no behaviour. Every date, count and
 * amount is nullable, so a missing value stays null rather than turning into zero.
 */
using System;

namespace SolroNia.Model.Class.BatchSettelment
{
    public class BatchEntity
    {
        public DateTime? Date { get; set; }
        public string ID { get; set; }
        public string Status { get; set; }
        public string MerchantID { get; set; }
        public int? Quantity { get; set; }
        public decimal? Total { get; set; }
        public string BatchUnique { get; set; }
        public decimal? TotalSVCFeeForTip { get; set; }
        /// <summary>
        /// Sales, returns, tips and service-fee amounts are kept apart here. Batchs derives a
        /// sales-plus-fee sum, but this type computes nothing, so callers must handle nulls
        /// themselves.
        /// </summary>
        public decimal? TotalSales { get; set; }
        public decimal? TotalReturns { get; set; }
        public decimal? TotalTips { get; set; }
        public decimal? TotalSVCFeeAmount { get; set; }
        public decimal? DepositAmount { get; set; }
        public string WorkStationName { get; set; }
        public decimal? MerchantFeeAmount { get; set; }
        public decimal? MerchantFeePercent { get; set; }
    }
}
