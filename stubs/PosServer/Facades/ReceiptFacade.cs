// Part of the stand-in for the POS back-end (which can't be had here): the "Receipt" facade
// (Services/Data/ReceiptService.cs and the Send / Recall / Pay code of the sale, self-order and
// payment view models), SaleReceiptFacade/RB_SelectSalesOpenByType and Table/setTableStatus.
// Tickets are kept in PosStore.Tickets; replies have the shapes of RootResultReceipt,
// RootFindReceipt and SaleReceiptDatasetModel.
using System.Text.Json.Nodes;
using PosServer.Data;
using PosServer.Wire;

namespace PosServer.Facades
{
    public static class ReceiptFacade
    {
        public const string Name = "Receipt";

        public static void Register(Dispatcher dispatcher)
        {
            dispatcher.Add(Name, "newReceipt", request => Submit(request, isNew: true));
            dispatcher.Add(Name, "updateReceipt", request => Submit(request, isNew: false));
            dispatcher.Add(Name, "findReceiptById", request => Find(request, Cell.String(request.FirstRow("Receipt"), "id"), FindReply));
            dispatcher.Add(Name, "GetSaleReceiptsByID", request => Find(request, Cell.String(request.FirstRow("Receipt"), "ID"), HeaderReply));
            dispatcher.Add(Name, "CheckLockTicketPayment", request => Find(request, Cell.String(request.FirstRow("SaleReceipts"), "SaleReceiptID"), HeaderReply));
            dispatcher.Add(Name, "findOpenReceiptAll", FindOpenAll);
            dispatcher.Add(Name, "GetSalesByRefSaleReceiptID", GetByRefSaleReceiptID);
            dispatcher.Add(Name, "checkExistTableByID", CheckExistTable);
            dispatcher.Add("SaleReceiptFacade", "RB_SelectSalesOpenByType", OpenByType);
            dispatcher.Add(Name, "UpdateLockTicket", request => Change(request, "dtSaleReceipts", (ticket, row) =>
            {
                ticket.Set("IsOpen", true);
                ticket.Set("WorkstationID", Cell.String(row, "WorkstationID"));
                ticket.Set("WorkstationName", Cell.String(row, "WorkstationName"));
            }));
            dispatcher.Add(Name, "updateIsOpenTicket", request => Change(request, "ReleaseTable", (ticket, row) =>
            {
                if (PosStore.SameId(ticket.Text("WorkstationID"), Cell.String(row, "WorkstationID")))
                {
                    ticket.Set("IsOpen", false);
                }
            }));
            dispatcher.Add(Name, "UpdateSaleReceiptToOPER", request => Change(request, "SaleReceipt", (ticket, row) =>
            {
                if (ticket.Status == "CLO")
                {
                    ticket.Set("TransactionStatusID", "OPER");
                }
            }));
            dispatcher.Add(Name, "UpdateRefNoSaleReceipt", request => Change(request, "SaleReceipt", (ticket, row) => ticket.Set("RefNo", Cell.String(row, "RefNo"))));
            dispatcher.Add("Table", "setTableStatus", SetTableStatus);
        }

        /// <summary>A TableID that names no table (to-go tickets: empty or the empty GUID).</summary>
        public static string? TableOf(JsonObject? row)
        {
            var id = Cell.String(row, "TableID");
            return string.IsNullOrWhiteSpace(id) || id == WorkstationModel.EmptyGuid ? null : id;
        }

        /// <summary>
        /// newReceipt / updateReceipt. Tables Waiters, SessionID, Workstation, SaleReceipts,
        /// SaleReceiptDetails [, NewDeleted, SelfOrder, Receipt]; a payment update adds
        /// SaleReceiptPaymentDetails. New: numbers the ticket, Version 1 (a table that already holds
        /// an open ticket is refused). Order update: an older Version than the stored one, or a
        /// ticket no longer open, is refused; else the header and line set are replaced and Version
        /// goes up. Payment update: appends the new payment rows, keeps the lines (takes the sent
        /// ones if none are stored), the ticket becomes FIN when sent so or paid in full.
        /// Reply: RootResultReceipt {"ID":[{saleID,ShippingID,ReceiptNum}]} plus the ticket as
        /// RootFindReceipt; refused: {"TableExists":[{"Result":"TableExists"}]} (and, for a
        /// ticket without a table, ERROR_TABLE SER0008 Retry).
        /// </summary>
        private static object Submit(PosRequest request, bool isNew)
        {
            var sent = request.FirstRow("SaleReceipts");
            if (sent == null)
            {
                return Replies.Error("REC0001", "The request has no SaleReceipts row");
            }
            var data = request.Data;
            var payment = request.Table("SaleReceiptPaymentDetails") != null;
            var header = (JsonObject)sent.DeepClone();
            var lines = request.Rows("SaleReceiptDetails").Select(l => (JsonObject)l.DeepClone()).ToList();
            var tableId = TableOf(header);
            string? oldTableId = null;
            Ticket? ticket;
            string reply;
            lock (data.Sync)
            {
                if (isNew)
                {
                    if (tableId != null && data.Tickets.Any(t => t.IsOpenTicket && PosStore.SameId(t.TableID, tableId)))
                    {
                        return Refused(tableId, "Table already holds an open ticket");
                    }
                    data.LastReceiptNumber++;
                    header["SaleReceiptID"] = Guid.NewGuid().ToString().ToUpperInvariant();
                    header["SaleReceiptNumber"] = data.LastReceiptNumber.ToString("000000");
                    header["Version"] = 1;
                    header["IsOpen"] = false;
                    header["StoreID"] = Cell.String(header, "StoreID") ?? data.ResolveStore(request, out _)?.StoreID;
                    header["TransactionStatusID"] = Cell.String(header, "TransactionStatusID") ?? "OPER";
                    ticket = new Ticket(header);
                    data.Tickets.Add(ticket);
                }
                else
                {
                    ticket = data.FindTicket(Cell.String(header, "SaleReceiptID"));
                    if (ticket == null)
                    {
                        return Replies.Error("REC0404", $"Ticket '{Cell.String(header, "SaleReceiptID")}' is not known");
                    }
                    if (!payment && ((Cell.Int(header, "Version") ?? 0) < ticket.Version || !ticket.IsOpenTicket))
                    {
                        return Refused(ticket.TableID, $"Ticket {ticket.Number} was changed by another workstation");
                    }
                    oldTableId = ticket.TableID;
                    header["SaleReceiptID"] = ticket.Id;
                    header["SaleReceiptNumber"] = ticket.Number;
                    header["Version"] = payment ? ticket.Version : ticket.Version + 1;
                    header["IsOpen"] = ticket.IsOpen;
                    ticket.Header = header;
                }
                if (!payment || ticket.Lines.Count == 0)
                {
                    foreach (var line in lines)
                    {
                        if (string.IsNullOrEmpty(Cell.String(line, "SaleReceiptDetailID")))
                        {
                            line["SaleReceiptDetailID"] = Guid.NewGuid().ToString().ToUpperInvariant();
                        }
                        line["SaleReceiptID"] = ticket.Id;
                        line["HoldDateTime"] ??= DateTime.Now.ToString("s");
                        line["HoldMinutes"] ??= 0;
                    }
                    ticket.Lines = lines;
                }
                if (payment)
                {
                    foreach (var row in request.Rows("SaleReceiptPaymentDetails"))
                    {
                        var id = Cell.Int(row, "SaleReceiptPaymentDetailID") ?? 0;
                        if (id > 0 && ticket.Payments.Any(p => Cell.Int(p, "SaleReceiptPaymentDetailID") == id))
                        {
                            continue;
                        }
                        var stored = (JsonObject)row.DeepClone();
                        stored["SaleReceiptPaymentDetailID"] = data.Tickets.Sum(t => t.Payments.Count) + 1;
                        ticket.Payments.Add(stored);
                    }
                    var tendered = ticket.Payments.Sum(p => Cell.Decimal(p, "AmountTendered") ?? 0m);
                    if (ticket.Status == "FIN" || (ticket.TotalAmount > 0 && tendered >= ticket.TotalAmount))
                    {
                        ticket.Set("TransactionStatusID", "FIN");
                        ticket.Set("IsOpen", false);
                    }
                }
                if (!payment || ticket.Status == "FIN")
                {
                    // A sent order or a paid ticket ends a printed / waiting mark on its table, a
                    // move the one on the table it left.
                    foreach (var table in data.Tables.Where(t => PosStore.SameId(t.TableID, ticket.TableID) || PosStore.SameId(t.TableID, oldTableId)))
                    {
                        table.Status = 0;
                        table.Description = string.Empty;
                    }
                }
                var result = FindReply(data, ticket);
                result["ID"] = new[] { new { saleID = ticket.Id, ShippingID = ticket.Text("ShippingID") ?? string.Empty, ReceiptNum = ticket.Number } };
                reply = Replies.Serialize(result);
            }
            if (oldTableId != null && !PosStore.SameId(oldTableId, ticket.TableID))
            {
                data.RaiseReceiptChanged(oldTableId, ticket.Id);
            }
            data.RaiseReceiptChanged(ticket.TableID ?? string.Empty, ticket.Id);
            return reply;
        }

        /// <summary>The refusal the Send code handles: TableExists (reload the table), SER0008 Retry without a table.</summary>
        private static object Refused(string? tableId, string message)
        {
            var reply = new Dictionary<string, object?> { ["TableExists"] = new[] { new { Result = "TableExists" } } };
            if (tableId == null)
            {
                reply["ERROR_TABLE"] = Replies.Errors("SER0008", message, retry: true);
            }
            return reply;
        }

        /// <summary>RootFindReceipt: the ticket's header, lines, their menu items, payment rows and methods.</summary>
        private static Dictionary<string, object?> FindReply(PosStore data, Ticket ticket)
        {
            return new Dictionary<string, object?>
            {
                ["SaleReceipts"] = new List<JsonObject> { ticket.Header },
                ["SaleReceiptDetails"] = ticket.Lines,
                ["Items"] = data.ItemRows().Where(i => ticket.Lines.Any(l => PosStore.SameId(Cell.String(l, "ItemID"), i.ItemID))).ToList(),
                ["SaleReceiptPaymentDetails"] = ticket.Payments,
                ["PaymentMethodDetails"] = ticket.Payments.Select(p => new { CreditCardTransactionType = Cell.String(p, "CreditCardTransactionType") ?? string.Empty }).ToList(),
            };
        }

        private static Dictionary<string, object?> HeaderReply(PosStore data, Ticket ticket)
        {
            return new Dictionary<string, object?> { ["SaleReceipts"] = new List<JsonObject> { ticket.Header } };
        }

        /// <summary>
        /// findReceiptById (Receipt.id), GetSaleReceiptsByID (Receipt.ID), CheckLockTicketPayment
        /// (SaleReceipts.SaleReceiptID). Reply: the ticket as built, or empty lists when unknown.
        /// </summary>
        private static object Find(PosRequest request, string? id, Func<PosStore, Ticket, Dictionary<string, object?>> build)
        {
            var data = request.Data;
            lock (data.Sync)
            {
                var ticket = data.FindTicket(id);
                return ticket != null
                    ? Replies.Serialize(build(data, ticket))
                    : Replies.Serialize(new Dictionary<string, object?> { ["SaleReceipts"] = Array.Empty<object>(), ["SaleReceiptDetails"] = Array.Empty<object>() });
            }
        }

        /// <summary>SaleReceiptDatasetModel: {"SaleReceipts":[header + TableName, ...]}.</summary>
        private static string ListReply(PosStore data, IEnumerable<Ticket> tickets)
        {
            var rows = tickets.Select(t =>
            {
                var row = (JsonObject)t.Header.DeepClone();
                row["TableName"] = data.Tables.FirstOrDefault(x => PosStore.SameId(x.TableID, t.TableID))?.TableName;
                return row;
            }).ToList();
            return Replies.Serialize(new Dictionary<string, object?> { ["SaleReceipts"] = rows });
        }

        /// <summary>SessionID, Workstation, Store. Reply: the store's open (OPER, CLO) tickets.</summary>
        private static object FindOpenAll(PosRequest request)
        {
            var data = request.Data;
            lock (data.Sync)
            {
                var store = data.ResolveStore(request, out _);
                return ListReply(data, data.Tickets.Where(t => t.IsOpenTicket && (store == null || PosStore.SameId(t.Text("StoreID") ?? store.StoreID, store.StoreID))));
            }
        }

        /// <summary>Store, Receipt (RefSaleReceiptID). Reply: the open tickets split from it.</summary>
        private static object GetByRefSaleReceiptID(PosRequest request)
        {
            var refId = Cell.String(request.FirstRow("Receipt"), "RefSaleReceiptID");
            var data = request.Data;
            lock (data.Sync)
            {
                return ListReply(data, data.Tickets.Where(t => t.IsOpenTicket && PosStore.SameId(t.Text("RefSaleReceiptID"), refId)));
            }
        }

        /// <summary>
        /// SessionID, Table (ID), Store. Reply: {"TableExists":[{"Result":"TableExists"}] (or
        /// "TableNotExists"),"SaleReceipts":[the open tickets on the table]}.
        /// </summary>
        private static object CheckExistTable(PosRequest request)
        {
            var tableId = Cell.String(request.FirstRow("Table"), "ID");
            var data = request.Data;
            lock (data.Sync)
            {
                var open = data.Tickets.Where(t => t.IsOpenTicket && PosStore.SameId(t.TableID, tableId)).ToList();
                var rows = open.Select(t => t.Header).ToList();
                return Replies.Serialize(new Dictionary<string, object?>
                {
                    ["TableExists"] = new[] { new { Result = open.Count > 0 ? "TableExists" : "TableNotExists" } },
                    ["SaleReceipts"] = rows,
                });
            }
        }

        /// <summary>
        /// Table1 (ClsParamsSearchTicket: StoreID, SaleReceiptType, EmployeeID, TableID, CheckAll),
        /// SessionID, SessionFull, Workstation. Reply: the open tickets of that type / table, of
        /// that employee unless CheckAll.
        /// </summary>
        private static object OpenByType(PosRequest request)
        {
            var p = request.FirstRow("Table1");
            var storeId = Cell.String(p, "StoreID");
            var type = Cell.Int(p, "SaleReceiptType") ?? 0;
            var employee = Cell.String(p, "EmployeeID");
            var tableId = Cell.String(p, "TableID");
            var all = Cell.Bool(p, "CheckAll") ?? true;
            var data = request.Data;
            lock (data.Sync)
            {
                return ListReply(data, data.Tickets.Where(t => t.IsOpenTicket
                    && (string.IsNullOrEmpty(storeId) || PosStore.SameId(t.Text("StoreID"), storeId))
                    && (type == 0 || Cell.Int(t.Header, "SaleReceiptType") == type)
                    && (string.IsNullOrEmpty(tableId) || PosStore.SameId(t.TableID, tableId))
                    && (all || string.IsNullOrEmpty(employee) || t.Text("CashierID") == employee
                        || (t.Text("EmployeeList") ?? string.Empty).Contains($";{employee};"))));
            }
        }

        /// <summary>
        /// The ticket named by SaleReceiptID in the given table is changed (UpdateLockTicket,
        /// updateIsOpenTicket, UpdateSaleReceiptToOPER, UpdateRefNoSaleReceipt). Reply {} (the
        /// client ignores it), ERROR_TABLE for an unknown ticket.
        /// </summary>
        private static object Change(PosRequest request, string tableName, Action<Ticket, JsonObject> change)
        {
            var row = request.FirstRow(tableName);
            var data = request.Data;
            lock (data.Sync)
            {
                var ticket = data.FindTicket(Cell.String(row, "SaleReceiptID"));
                if (ticket == null || row == null)
                {
                    return Replies.Error("REC0404", $"Ticket '{Cell.String(row, "SaleReceiptID")}' is not known");
                }
                change(ticket, row);
                return new Dictionary<string, object?>();
            }
        }

        /// <summary>
        /// TablesData (TableID, Status, Description "CustomerID;NumberOfGuest"): 0 vacant, 2 guest
        /// check printed, 3 waiting for server; served back by the table lists. Reply {} (the
        /// client only tests for its own "ERROR"), ERROR_TABLE for an unknown table.
        /// </summary>
        private static object SetTableStatus(PosRequest request)
        {
            var data = request.Data;
            var changed = new List<string>();
            lock (data.Sync)
            {
                foreach (var row in request.Rows("TablesData"))
                {
                    var table = data.Tables.FirstOrDefault(t => PosStore.SameId(t.TableID, Cell.String(row, "TableID")));
                    if (table == null)
                    {
                        return Replies.Error("TBL0404", $"Table '{Cell.String(row, "TableID")}' is not known");
                    }
                    table.Status = Cell.Int(row, "Status") ?? 0;
                    table.Description = Cell.String(row, "Description") ?? string.Empty;
                    changed.Add(table.TableID);
                }
            }
            foreach (var tableId in changed)
            {
                data.RaiseReceiptChanged(tableId, string.Empty);
            }
            return new Dictionary<string, object?>();
        }
    }
}
