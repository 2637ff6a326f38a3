/*
 * Groups a receipt with its details, items, payments and sale type in one object, plus flags
 * naming the calling screen.
 */
using SolroNia.Model.Class;
using SolroNia.Models;
using System.Collections.Generic;

namespace SolroNia.Model.RootObject
{
    public class RootFindReceipt
    {
        public List<SaleReceiptDetails> SaleReceiptDetails { get; set; }
        public List<Item> Items { get; set; }
        public List<SaleReceipts> SaleReceipts { get; set; }

        public List<SaleReceiptPaymentDetail> SaleReceiptPaymentDetails { get; set; }
        public List<PaymentMethodDetail> PaymentMethodDetails { get; set; }
        public SaleTypesModel SaleTypeModel { get; set; }

        /// <summary>
        /// CallFromFullService starts true and the other flags start false, and nothing clears it
        /// when another flag is set, so callers must reset it themselves.
        /// </summary>
        public bool CallFromFullService { get; set; } = true;
        public bool CallFromSelfOrder { get; set; }
        public bool CallFromToGo { get; set; }

        public bool CallFromRecall { get; set; }
        public bool CallFromOtherSaleType { get; set; }
    }
}
