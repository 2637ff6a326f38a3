/*
 * Container types for payment, merchant and batch results, each bundling several lists. ObResult
 * is the shared pair of result and message that other result types reuse.
 */
using System.Collections.Generic;

namespace SolroNia.Model.RootObject.Payment
{
    public class RootResultBatchSettelment
    {
        public List<Class.BatchSettelment.BatchInfo> BatchInfo { get; set; }
        public List<Class.BatchSettelment.BatchEntity> Batchs { get; set; }
    }
    public class RootResultMerchant
    {
        public List<ObResult> ResultMerchant { get; set; }
        public List<Class.Payment.TransactionDetail> TransactionDetails { get; set; }
    }
    public class ObResult
    {
        public string Result { get; set; }
        public string Message { get; set; }
    }
    public class RootResultPaymentCreditCard
    {
        public List<Class.Payment.TransactionDetail> TransactionDetail { get; set; }
        public List<Class.Payment.IncompleteTransactionEntity> IncompleteTransaction { get; set; }
    }
    public class RootResultTransactionDetailEntity
    {
        public List<ObResult> ResultMerchant { get; set; }
        public List<Class.Payment.TransactionDetailEntity> TransactionDetail { get; set; }
        /// <summary>
        /// SettelmentExists uses the same entity type as TransactionDetail, so the two lists hold
        /// records of one shape that are told apart only by the list they sit in.
        /// </summary>
        public List<Class.Payment.TransactionDetailEntity> SettelmentExists { get; set; }
    }
}
