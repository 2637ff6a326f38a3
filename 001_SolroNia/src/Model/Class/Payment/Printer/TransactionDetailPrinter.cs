/*
 * Holds one card transaction shaped for a printed receipt. It covers card and authorization
 * results, amounts, batch and workstation data, a breakdown of subtotal, tax, discount and fees,
 * and four suggested-tip slots. Its fields repeat TransactionDetailEntity up to ServiceFee, except
 * that IsTipInLine is typed object instead of bool?. The merchant-fee, capture and terminal fields
 * that follow ServiceFee there are absent here. Nothing in either type copies values across, so a
 * field shared by both must be changed in both.
 */
using System;

namespace SolroNia.Model.Class.Payment.Printer
{
    public class TransactionDetailPrinter
    {
        public string ID { get; set; }
        public string Number { get; set; }
        /// <summary>
        /// Not nullable, so an unset date reads as DateTime.MinValue.
        /// </summary>
        public System.DateTime Date { get; set; }
        public string TranType { get; set; }
        public string TenderType { get; set; }
        public string CardNumber { get; set; }
        public string CardType { get; set; }
        public string ExpDate { get; set; }
        public string Result { get; set; }
        public string TextResponse { get; set; }
        public string CaptureStatus { get; set; }
        public string AVSResult { get; set; }
        public string CVVResult { get; set; }
        public string InvoiceNo { get; set; }
        public string CustomerName { get; set; }
        public string AuthCode { get; set; }
        public string RefNo { get; set; }
        /// <summary>
        /// All amounts here are non-nullable decimals that read as 0 when unset, so a zero amount
        /// cannot be told apart from a missing one.
        /// </summary>
        public decimal AuthorizeAmount { get; set; }
        public decimal Amount { get; set; }
        public decimal Gratuity { get; set; }
        public decimal Total { get; set; }
        public string BatchID { get; set; }
        public decimal BatchTotal { get; set; }
        public string BatchStatus { get; set; }
        public string ItemID { get; set; }
        public string Token { get; set; }
        public string CCEntry { get; set; }
        public string Email { get; set; }

        public string Address { get; set; }
        public string ZipCode { get; set; }
        public string Description { get; set; }
        public string ReturnCode { get; set; }
        public string AcqRefData { get; set; }
        public string ProcessData { get; set; }
        public string UserTraceData { get; set; }
        public string MerchantID { get; set; }
        public string ShiftID { get; set; }
        public string Register { get; set; }
        public string UserID { get; set; }
        public string Cashier { get; set; }
        /// <summary>
        /// TrackNo, IsTipInLine and BatchUnique are typed object and may be null, so readers must
        /// check the runtime type before using the value.
        /// </summary>
        public object TrackNo { get; set; }
        public string TranStatus { get; set; }
        public string TableName { get; set; }

        public string TerminalName { get; set; }
        public string ISOCode { get; set; }
        public string ProcessingSetName { get; set; }
        public string SecondaryResponseCode { get; set; }
        public string BankApprovalCode { get; set; }
        public string BankTransactionID { get; set; }
        /// <summary>
        /// These are strings although the matching amounts are decimals, so they must be parsed
        /// before any arithmetic.
        /// </summary>
        public string OriginalAmount { get; set; }
        public string OriginalTip { get; set; }
        public string WorkstationID { get; set; }
        public string WorkstationName { get; set; }
        /// <summary>
        /// IsChecked and Returned hold text rather than bool, so tests on them compare strings.
        /// </summary>
        public string IsChecked { get; set; }
        public string Returned { get; set; }

        public string Field7 { get; set; }
        public string Field8 { get; set; }
        public string OrderID { get; set; }
        public decimal SVCFeeForGratuity { get; set; }
        public object IsTipInLine { get; set; }
        public decimal SVCFee { get; set; }

        public string TicketNumber { get; set; }

        public string RegisterID { get; set; }
        public string AID { get; set; }
        public string TC { get; set; }
        public string MerchantAccount { get; set; }
        public object BatchUnique { get; set; }
        public string ServerID { get; set; }
        public string ServerName { get; set; }
        public decimal SubTotal { get; set; }
        public decimal TaxAmount { get; set; }
        public decimal DiscountAmount { get; set; }
        public decimal ServiceCharge { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal PartyServiceFeeAmount { get; set; }
        public decimal AreaFeeAmount { get; set; }
        public decimal ServiceFee { get; set; }

        /// <summary>
        /// The four numbered tip slots keep labels and values as strings, while TotalTip1 to
        /// TotalTip4 below are decimals. A value must be parsed before it can be set against a
        /// total.
        /// </summary>
        public string SuggestTipLabel1 { get; set; }
        public string SuggestTipLabel2 { get; set; }
        public string SuggestTipLabel3 { get; set; }
        public string SuggestTipLabel4 { get; set; }
        public string SuggestTipValue1 { get; set; }
        public string SuggestTipValue2 { get; set; }
        public string SuggestTipValue3 { get; set; }
        public string SuggestTipValue4 { get; set; }

        public decimal TotalTip1 { get; set; }
        public decimal TotalTip2 { get; set; }
        public decimal TotalTip3 { get; set; }
        public decimal TotalTip4 { get; set; }
        /// <summary>
        /// A string rather than a bool, so callers compare text to read the flag.
        /// </summary>
        public string IsPartialApproval { get; set; }

    }
}
