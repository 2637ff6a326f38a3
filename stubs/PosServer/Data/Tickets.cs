// Part of the stand-in for the POS back-end (which can't be had here): the tickets (sale
// receipts) it keeps and the customers with their cards. A ticket keeps the SaleReceipts,
// SaleReceiptDetails and SaleReceiptPaymentDetail rows as the client sends and reads them
// (Model/SaleReceipts.cs ...), so its replies carry every column with the client's types.
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using PosServer.Wire;

namespace PosServer.Data
{
    public sealed class Ticket
    {
        public Ticket(JsonObject header)
        {
            Header = header;
        }

        /// <summary>The SaleReceipts row (SaleReceiptID, SaleReceiptNumber, Version, TransactionStatusID, IsOpen, ...).</summary>
        public JsonObject Header { get; set; }

        /// <summary>SaleReceiptDetails rows in order: items ("P" group heads) and their modifiers ("p").</summary>
        public List<JsonObject> Lines { get; set; } = new List<JsonObject>();

        /// <summary>SaleReceiptPaymentDetail rows.</summary>
        public List<JsonObject> Payments { get; } = new List<JsonObject>();

        public DateTime Created { get; set; } = DateTime.Now;

        public string Id => Text("SaleReceiptID") ?? string.Empty;
        public string? Number => Text("SaleReceiptNumber");
        /// <summary>OPER open, CLO created on a payment screen, FIN paid, CANR cancelled.</summary>
        public string Status => Text("TransactionStatusID") ?? "OPER";
        public int Version => Cell.Int(Header, "Version") ?? 0;
        public string? TableID => Text("TableID");
        public bool IsOpen => Cell.Bool(Header, "IsOpen") ?? false;
        public int CashierID => Cell.Int(Header, "CashierID") ?? 0;
        public decimal TotalAmount => Amount("TotalAmount");
        public decimal PaidAmount => Amount("PaidAmount");
        /// <summary>Open = on a table and recallable (OPER or CLO).</summary>
        public bool IsOpenTicket => Status == "OPER" || Status == "CLO";

        public string? Text(string column) => Cell.String(Header, column);
        public decimal Amount(string column) => Cell.Decimal(Header, column) ?? 0m;

        public void Set(string column, JsonNode? value) => Header[column] = value;

        public static string Money(decimal value) => value.ToString("0.00", CultureInfo.InvariantCulture);
    }

    /// <summary>A card linked to a customer (phone InsertCustomerAndCard / UpdateCustomer).</summary>
    public sealed class CustomerCard
    {
        public string? CardNumber { get; set; }
        public string? CardHolderName { get; set; }
        public string? CardType { get; set; }
        public string? ExpirationDate { get; set; }
        public string? CVV { get; set; }
        public string? ZipCode { get; set; }
    }

    /// <summary>Model.Class.Customer.Customers (the columns the client reads), with its cards.</summary>
    public sealed class Customer
    {
        public string CustomerID { get; set; } = string.Empty;
        public string? StoreID { get; set; }
        public string? CustomerFirstName { get; set; }
        public string? CustomerMiddleName { get; set; }
        public string? CustomerLastName { get; set; }
        public string? CustomerPhone1 { get; set; }
        public string? CustomerEmail { get; set; }
        public int GlobalPriceLevelID { get; set; }
        public DateTime CreatedDate { get; set; } = DateTime.Now;
        public double AvailableCredit { get; set; }
        public string? CustomerCardNumber1 => Cards.FirstOrDefault()?.CardNumber;

        [JsonIgnore]
        public List<CustomerCard> Cards { get; } = new List<CustomerCard>();
    }
}
