// Part of the stand-in for the POS back-end (which can't be had here): the receipt printer
// (PrinterService/Printer_SaleReceipt, Printer_StoreReceipt, Printer_CustomerReceipt) and the
// customer phone requests (GetCustomerByID, GetCustomerByCardNumber, InsertCustomerAndCard,
// UpdateCustomer). A print is written to the console and kept in PosStore.PrintedTexts.
using System.Text;
using System.Text.Json.Nodes;
using PosServer.Data;
using PosServer.Wire;

namespace PosServer.Facades
{
    public static class PrinterFacade
    {
        public const string Name = "PrinterService";

        private const int Width = 42;

        public static void Register(Dispatcher dispatcher)
        {
            dispatcher.Add(Name, "Printer_SaleReceipt", PrintSaleReceipt);
            dispatcher.Add(Name, "Printer_StoreReceipt", request => PrintCardSlip(request, "STORE COPY"));
            dispatcher.Add(Name, "Printer_CustomerReceipt", request => PrintCardSlip(request, "CUSTOMER COPY"));
            dispatcher.Add(PhoneRequests.Facade, "GetCustomerByID", request => FindCustomers(request, (c, id, number, name) => PosStore.SameId(c.CustomerID, id)));
            dispatcher.Add(PhoneRequests.Facade, "GetCustomerByCardNumber", request => FindCustomers(request, (c, id, number, name) => PosStore.SameId(c.CustomerID, id)
                || c.Cards.Any(card => PosStore.SameId(card.CardNumber, number) && (string.IsNullOrEmpty(name) || PosStore.SameId(card.CardHolderName, name)))));
            dispatcher.Add(PhoneRequests.Facade, "InsertCustomerAndCard", InsertCustomer);
            dispatcher.Add(PhoneRequests.Facade, "UpdateCustomer", UpdateCustomer);
        }

        private static string Row(string left, string right)
        {
            left = left.Length > Width - right.Length - 1 ? left.Substring(0, Width - right.Length - 1) : left;
            return left.PadRight(Width - right.Length) + right;
        }

        private static string Quantity(decimal value) => value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// Prints to the console, keeps the text and answers RootResultPrinter
        /// {"ResultPrinter":[{"Result":"1","Message":…}]} ("0" when no printer is named).
        /// </summary>
        private static object Print(PosStore data, string? printer, string kind, StringBuilder text)
        {
            if (string.IsNullOrWhiteSpace(printer))
            {
                return new Dictionary<string, object?> { ["ResultPrinter"] = new[] { new { Result = "0", Message = "No printer is assigned" } } };
            }
            var output = $"[Printer {printer}] {kind}{Environment.NewLine}{text}";
            Console.WriteLine(output);
            lock (data.Sync)
            {
                data.PrintedTexts.Add(output);
            }
            return new Dictionary<string, object?> { ["ResultPrinter"] = new[] { new { Result = "1", Message = $"Printed on {printer}" } } };
        }

        /// <summary>The printer of ParamsInfo, else the Printer1Name of the sending workstation.</summary>
        private static string? PrinterOf(PosRequest request)
        {
            var printer = Cell.String(request.FirstRow("ParamsInfo"), "PrinterName");
            if (!string.IsNullOrWhiteSpace(printer))
            {
                return printer;
            }
            var workstationId = Cell.String(request.FirstRow("Workstation"), "WorkstationID");
            lock (request.Data.Sync)
            {
                return request.Data.Workstations.FirstOrDefault(w => PosStore.SameId(w.WorkstationID, workstationId))?.Printer1Name;
            }
        }

        private static void StoreLines(PosRequest request, StringBuilder text)
        {
            var stores = request.FirstRow("Stores");
            var store = request.Data.Stores.FirstOrDefault(s => PosStore.SameId(s.StoreID, Cell.String(stores, "StoreID"))) ?? request.Data.Stores[0];
            text.AppendLine(Cell.String(stores, "StoreName") ?? store.StoreName);
            text.AppendLine($"{store.StoreStreet}, {store.StoreCity} {store.StoreState} {store.StoreZipCode}");
            text.AppendLine(store.StorePhone1);
        }

        /// <summary>
        /// Stores, Workstation, SaleReceipts, SaleReceiptDetails [, SaleReceiptPaymentDetail,
        /// PaymentMethodDetail, SuggestedTips], ParamsInfo, Configuration. Prints the stored ticket
        /// (the sent rows when it is not stored): the guest check while it is open, the receipt
        /// with its payments once paid.
        /// </summary>
        private static object PrintSaleReceipt(PosRequest request)
        {
            var data = request.Data;
            var info = request.FirstRow("ParamsInfo");
            var sent = request.FirstRow("SaleReceipts");
            var text = new StringBuilder();
            string kind;
            lock (data.Sync)
            {
                var ticket = data.FindTicket(Cell.String(sent, "SaleReceiptID"));
                var header = ticket?.Header ?? sent;
                var lines = ticket?.Lines ?? request.Rows("SaleReceiptDetails").ToList();
                var payments = ticket?.Payments ?? request.Rows("SaleReceiptPaymentDetail").ToList();
                var status = Cell.String(header, "TransactionStatusID");
                kind = status == "FIN" || payments.Count > 0 ? "RECEIPT" : "GUEST CHECK";
                StoreLines(request, text);
                text.AppendLine(new string('=', Width));
                text.AppendLine(kind);
                var table = Cell.String(info, "TableName");
                if (string.IsNullOrEmpty(table))
                {
                    table = data.Tables.FirstOrDefault(t => PosStore.SameId(t.TableID, Cell.String(header, "TableID")))?.TableName;
                }
                text.AppendLine(Row($"Ticket #{Cell.String(header, "SaleReceiptNumber")}", string.IsNullOrEmpty(table) ? "To go" : $"Table {table}"));
                text.AppendLine(Row($"Server: {Cell.String(info, "empName")}", $"Guests: {Cell.String(header, "GuestsNum")}"));
                text.AppendLine(Row($"Station: {Cell.String(info, "WorkstationID")}", DateTime.Now.ToString("MM/dd/yyyy HH:mm")));
                text.AppendLine(new string('-', Width));
                foreach (var line in lines)
                {
                    var modifier = Cell.String(line, "PriceInitial") == "p";
                    var description = $"{(modifier ? "    " : string.Empty)}{Quantity(Cell.Decimal(line, "Quantity") ?? 0m)} {Cell.String(line, "Description")}";
                    text.AppendLine(Row(description, Ticket.Money(Cell.Decimal(line, "ExtendedPrice") ?? 0m)));
                    if (!string.IsNullOrEmpty(Cell.String(line, "Comments")))
                    {
                        text.AppendLine($"      * {Cell.String(line, "Comments")}");
                    }
                }
                text.AppendLine(new string('-', Width));
                text.AppendLine(Row("Subtotal", Ticket.Money(lines.Sum(l => Cell.Decimal(l, "ExtendedPrice") ?? 0m))));
                var discount = Cell.Decimal(header, "TotalDiscountAmount") ?? 0m;
                if (discount != 0)
                {
                    text.AppendLine(Row("Discount", Ticket.Money(-discount)));
                }
                var fees = Cell.Decimal(info, "ExtraFee") ?? 0m;
                if (fees != 0)
                {
                    text.AppendLine(Row("Service / fees", Ticket.Money(fees)));
                }
                text.AppendLine(Row("Tax", Ticket.Money(Cell.Decimal(header, "TaxAmount") ?? 0m)));
                var total = Cell.Decimal(header, "TotalAmount") ?? 0m;
                text.AppendLine(Row("TOTAL", Ticket.Money(total)));
                var paid = 0m;
                foreach (var p in payments)
                {
                    var amount = Cell.Decimal(p, "AmountTendered") ?? 0m;
                    var tip = Cell.Decimal(p, "Gratuity") ?? 0m;
                    paid += amount;
                    text.AppendLine(Row($"{Cell.String(p, "PaymentMethodName")} {Cell.String(p, "CreditCardTransactionCardNumber")}", Ticket.Money(amount)));
                    if (tip != 0)
                    {
                        text.AppendLine(Row("  Tip", Ticket.Money(tip)));
                    }
                }
                if (payments.Count > 0)
                {
                    text.AppendLine(Row("Balance", Ticket.Money(Math.Max(0m, total - paid))));
                }
                var tips = Cell.String(request.FirstRow("SuggestedTips"), "SuggestedTips");
                if (kind == "GUEST CHECK" && !string.IsNullOrEmpty(tips))
                {
                    text.AppendLine($"Suggested tips: {tips}");
                }
            }
            return Print(data, PrinterOf(request), kind, text);
        }

        /// <summary>
        /// Stores, TransactionDetail (the card transaction with suggested tips), Configuration
        /// [, ParamsInfo]. Prints the card slip with the ticket it paid (found by TicketNumber).
        /// </summary>
        private static object PrintCardSlip(PosRequest request, string copy)
        {
            var data = request.Data;
            var tx = request.FirstRow("TransactionDetail");
            var text = new StringBuilder();
            StoreLines(request, text);
            text.AppendLine(new string('=', Width));
            text.AppendLine($"CARD {Cell.String(tx, "TranType")?.ToUpperInvariant()} - {copy}");
            lock (data.Sync)
            {
                var number = Cell.String(tx, "TicketNumber");
                var ticket = data.Tickets.FirstOrDefault(t => !string.IsNullOrEmpty(number) && (t.Number == number || t.Number?.TrimStart('0') == number.TrimStart('0')));
                text.AppendLine(Row($"Ticket #{ticket?.Number ?? number}", ticket == null ? string.Empty : $"Ticket total {Ticket.Money(ticket.TotalAmount)}"));
            }
            text.AppendLine(Row($"{Cell.String(tx, "CardType")} {Cell.String(tx, "CardNumber")}", Cell.String(tx, "Date") ?? string.Empty));
            text.AppendLine(Row($"Auth {Cell.String(tx, "AuthCode")}", $"Ref {Cell.String(tx, "RefNo")}"));
            if (Cell.String(tx, "IsPartialApproval") == "1")
            {
                text.AppendLine("APPROVED PARTIAL AMOUNT");
            }
            text.AppendLine(Row("Amount", Ticket.Money(Cell.Decimal(tx, "Amount") ?? 0m)));
            var tip = Cell.Decimal(tx, "Gratuity") ?? 0m;
            if (tip != 0)
            {
                text.AppendLine(Row("Tip", Ticket.Money(tip)));
                text.AppendLine(Row("TOTAL", Ticket.Money(Cell.Decimal(tx, "Total") ?? 0m)));
            }
            else
            {
                text.AppendLine(Row("Tip", "________"));
                text.AppendLine(Row("TOTAL", "________"));
                for (var i = 1; i <= 4; i++)
                {
                    var label = Cell.String(tx, $"SuggestTipLabel{i}");
                    if (!string.IsNullOrEmpty(label))
                    {
                        text.AppendLine(Row($"  {label} tip {Cell.String(tx, $"SuggestTipValue{i}")}", $"total {Ticket.Money(Cell.Decimal(tx, $"TotalTip{i}") ?? 0m)}"));
                    }
                }
            }
            if (copy == "STORE COPY")
            {
                text.AppendLine();
                text.AppendLine("x_______________________________");
            }
            text.AppendLine(Cell.String(tx, "CustomerName"));
            return Print(data, PrinterOf(request), $"{copy} {Cell.String(tx, "ID")}", text);
        }

        /// <summary>{CustomerId [, CardNumber, CardName]}. Reply: a JSON array of Customers (maybe empty).</summary>
        private static object FindCustomers(PosRequest request, Func<Customer, string?, string?, string?, bool> match)
        {
            var id = Cell.String(request.Json, "CustomerId");
            var number = Cell.String(request.Json, "CardNumber");
            var name = Cell.String(request.Json, "CardName");
            lock (request.Data.Sync)
            {
                return Replies.Serialize(request.Data.Customers.Where(c => match(c, id, number, name)).ToList());
            }
        }

        private static void AddCard(Customer customer, JsonObject? payload)
        {
            var number = Cell.String(payload, "CardNumber");
            if (string.IsNullOrEmpty(number) || customer.Cards.Any(c => PosStore.SameId(c.CardNumber, number)))
            {
                return;
            }
            customer.Cards.Add(new CustomerCard
            {
                CardNumber = number,
                CardHolderName = Cell.String(payload, "CardHolderName"),
                CardType = Cell.String(payload, "CardType"),
                ExpirationDate = Cell.String(payload, "ExpirationDate"),
                CVV = Cell.String(payload, "CVV"),
                ZipCode = Cell.String(payload, "ZipCode"),
            });
        }

        /// <summary>
        /// The customer (a new ID when the sent one is empty) with names, phone, e-mail and the
        /// card. Reply (ignored by the client): [the customer].
        /// </summary>
        private static object InsertCustomer(PosRequest request)
        {
            var p = request.Json;
            var id = Cell.String(p, "CustomerID");
            var customer = new Customer
            {
                CustomerID = string.IsNullOrEmpty(id) || id == WorkstationModel.EmptyGuid ? Guid.NewGuid().ToString().ToUpperInvariant() : id,
                StoreID = Cell.String(p, "StoreID"),
                CustomerFirstName = Cell.String(p, "CustomerFirstName"),
                CustomerMiddleName = Cell.String(p, "CustomerMiddleName"),
                CustomerLastName = Cell.String(p, "CustomerLastName"),
                CustomerPhone1 = Cell.String(p, "CustomerPhone1"),
                CustomerEmail = Cell.String(p, "CustomerEmail"),
            };
            AddCard(customer, p);
            lock (request.Data.Sync)
            {
                request.Data.Customers.Add(customer);
                return Replies.Serialize(new List<Customer> { customer });
            }
        }

        /// <summary>
        /// CustomerID, CustomerEmail, CustomerPhone1, card. When another customer has that e-mail
        /// nothing changes and the reply names that owner; else the e-mail (and phone, if given)
        /// is set and the card linked. Reply: [the owner of the e-mail] ([] for an unknown ID).
        /// </summary>
        private static object UpdateCustomer(PosRequest request)
        {
            var p = request.Json;
            var email = Cell.String(p, "CustomerEmail");
            lock (request.Data.Sync)
            {
                var customers = request.Data.Customers;
                var customer = customers.FirstOrDefault(c => PosStore.SameId(c.CustomerID, Cell.String(p, "CustomerID")));
                if (customer == null)
                {
                    return Replies.Serialize(new List<Customer>());
                }
                var owner = customers.FirstOrDefault(c => c != customer && PosStore.SameId(c.CustomerEmail, email));
                if (owner == null)
                {
                    customer.CustomerEmail = email;
                    if (!string.IsNullOrEmpty(Cell.String(p, "CustomerPhone1")))
                    {
                        customer.CustomerPhone1 = Cell.String(p, "CustomerPhone1");
                    }
                    AddCard(customer, p);
                }
                return Replies.Serialize(new List<Customer> { owner ?? customer });
            }
        }
    }
}
