/*
 * Carries everything one payment step needs in one object: staff, session and workstation context,
 * the receipt with its current and newly deleted details, payment rows, card transaction, customer
 * and prior sale type.
 */
using SolroNia.Model.Class;
using SolroNia.Model.Class.Customer;
using SolroNia.Model.Class.Payment;
using SolroNia.Models;
using System.Collections.Generic;

namespace SolroNia.Model.RootObject
{
    public class RootPayment
    {
        public Waiters waiters { get; set; }
        public SessionModel sessionModel { get; set; }
        public Workstation workstation { get; set; }
        public SaleReceipts saleReceipts { get; set; }
        public List<SaleReceiptDetails> saleReceiptDetails { get; set; }
        /// <summary>
        /// NewDeleted shares the detail type but is a separate list, so deleted lines stay
        /// distinguishable from current ones.
        /// </summary>
        public List<SaleReceiptDetails> NewDeleted { get; set; }
        public List<SaleReceiptPaymentDetail> SaleReceiptPaymentDetails { get; set; }
        public List<PaymentMethodDetail> PaymentMethodDetails { get; set; }
        public bool IsForced { get; set; }
        public TransactionDetailEntity TransactionDetail { get; set; }
        public Customers Customers { get; set; }
        public string AuthorCode { get; set; }
        public SaleTypesModel PreviousSaleType { get; set; }

        /// <summary>
        /// Full service defaults to true and must be cleared by hand when another origin flag is
        /// set.
        /// </summary>
        public bool CallFromFullService { get; set; } = true;
        public bool CallFromSelfOrder { get; set; }
        public bool CallFromToGo { get; set; }
        public bool CallFromRecall { get; set; }
        public bool CallFromOtherSaleType { get; set; }
    }
}
