// Part of the stand-in for the POS back-end (which can't be had here): the card-transaction
// records, facade "Merchant" on the payment service (transactions, signatures, batch settlement
// and batch history), and the two Receipt actions of the settlement page (tip on the card
// payment, archive of the batch's signatures). Transactions are kept as the rows the app sends
// (TransactionDetailEntity); a transaction is unsettled until AddBatchSettelment stamps its
// BatchID / BatchUnique / BatchStatus.
using System.Globalization;
using System.Text.Json.Nodes;
using PosServer.Data;
using PosServer.Wire;

namespace PosServer.Facades
{
    public static class MerchantFacade
    {
        public const string Name = "Merchant";

        public static void Register(Dispatcher dispatcher)
        {
            dispatcher.Add(Name, "AddTransactionDetail", AddTransactionDetail);
            dispatcher.Add(Name, "UpdateTransactionDetail", UpdateTransactionDetail);
            dispatcher.Add(Name, "SaveSignaturePad", SaveSignaturePad);
            dispatcher.Add(Name, "GetMyTransactions_ThisTerminal", request => Transactions(request, mine: true, thisTerminal: true));
            dispatcher.Add(Name, "GetAllTransactions_ThisTerminal", request => Transactions(request, mine: false, thisTerminal: true));
            dispatcher.Add(Name, "GetMyTransactions_AllTerminal", request => Transactions(request, mine: true, thisTerminal: false));
            dispatcher.Add(Name, "GetAllTransactions_AllTerminal", request => Transactions(request, mine: false, thisTerminal: false));
            dispatcher.Add(Name, "GetTransactions_WithCondition", request => Transactions(request, mine: false, thisTerminal: false));
            dispatcher.Add(Name, "GetTransactionForSettelBatchByMerchantID", TransactionsToSettle);
            dispatcher.Add(Name, "AddBatchSettelment", AddBatchSettelment);
            dispatcher.Add(Name, "GetBatchHistoryByValue", GetBatchHistoryByValue);
            dispatcher.Add(Name, "GetByBatchID", GetByBatchID);
            dispatcher.Add(Name, "UpdateIPAddressForTransactionDetail", UpdateIPAddress);
            dispatcher.Add("Receipt", "UpdateGratuityForCredicardPaymentDetail", UpdateGratuity);
            dispatcher.Add("Receipt", "OnCloseBatchImages", OnCloseBatchImages);
        }

        /// <summary>TransactionDetail row: stored under its ID with the next Number. Reply: RootResultMerchant.</summary>
        private static object AddTransactionDetail(PosRequest request)
        {
            var row = request.FirstRow("TransactionDetail");
            var id = Cell.String(row, "ID");
            var data = request.Data;
            lock (data.Sync)
            {
                if (row == null || string.IsNullOrEmpty(id) || FindTransaction(data, id) != null)
                {
                    return Result("0", string.IsNullOrEmpty(id) ? "Insert failed: no transaction ID" : $"Insert failed: transaction {id} exists");
                }
                var stored = row.DeepClone().AsObject();
                stored["Number"] = (++data.LastTransactionNumber).ToString(CultureInfo.InvariantCulture);
                stored["BatchID"] = null;
                stored["BatchUnique"] = null;
                stored["BatchStatus"] = string.Empty;
                data.CardTransactions.Add(stored);
                return Result("1", "OK", stored);
            }
        }

        /// <summary>
        /// TransactionDetail row with the ID of a stored transaction: its sent values replace the
        /// stored ones, except the Number and the batch it is in. Reply: RootResultMerchant.
        /// </summary>
        private static object UpdateTransactionDetail(PosRequest request)
        {
            var row = request.FirstRow("TransactionDetail");
            var data = request.Data;
            lock (data.Sync)
            {
                var stored = FindTransaction(data, Cell.String(row, "ID"));
                if (row == null || stored == null)
                {
                    return Result("0", "Update failed: transaction not found");
                }
                foreach (var pair in row)
                {
                    if (pair.Value != null && !IsKept(pair.Key))
                    {
                        stored[pair.Key] = pair.Value.DeepClone();
                    }
                }
                return Result("1", "OK", stored);
            }
        }

        /// <summary>SignaturePad (ID, Base64String): the image kept under its ID. Reply: RootResultMerchant.</summary>
        private static object SaveSignaturePad(PosRequest request)
        {
            var row = request.FirstRow("SignaturePad");
            var id = Cell.String(row, "ID");
            var image = Cell.String(row, "Base64String");
            byte[] bytes;
            try
            {
                bytes = string.IsNullOrEmpty(image) ? Array.Empty<byte>() : Convert.FromBase64String(image);
            }
            catch (FormatException)
            {
                bytes = Array.Empty<byte>();
            }
            if (string.IsNullOrEmpty(id) || bytes.Length == 0)
            {
                return Result("0", "Invalid image");
            }
            lock (request.Data.Sync)
            {
                request.Data.Signatures[id] = image!;
            }
            Console.WriteLine($"[PosServer] signature {id} saved ({bytes.Length} bytes)");
            return Result("1", "Saved");
        }

        /// <summary>
        /// Table1 (UserID, MerchantID = terminal serial, ValueCondition): the unsettled
        /// transactions, of that user (mine) and of that terminal (thisTerminal), those matching
        /// ValueCondition (ticket, number, card, auth code, holder) when one is given;
        /// SettelmentExists = the terminal's unsettled transactions. Reply:
        /// RootResultTransactionDetailEntity.
        /// </summary>
        private static object Transactions(PosRequest request, bool mine, bool thisTerminal)
        {
            var row = request.FirstRowWithColumns("UserID", "MerchantID");
            var userId = Cell.String(row, "UserID");
            var merchantId = Cell.String(row, "MerchantID");
            var condition = Cell.String(row, "ValueCondition")?.Trim();
            var data = request.Data;
            lock (data.Sync)
            {
                var open = data.CardTransactions.Where(IsUnsettled).ToList();
                var rows = open
                    .Where(t => !mine || Cell.String(t, "UserID") == userId)
                    .Where(t => !thisTerminal || PosStore.SameId(Cell.String(t, "MerchantID"), merchantId))
                    .Where(t => string.IsNullOrEmpty(condition) || new[] { "TicketNumber", "Number", "CardNumber", "AuthCode", "CustomerName" }
                        .Any(c => Cell.String(t, c)?.Contains(condition, StringComparison.OrdinalIgnoreCase) == true))
                    .ToList();
                return new Dictionary<string, object?>
                {
                    ["ResultMerchant"] = Ok(),
                    ["TransactionDetail"] = rows,
                    ["SettelmentExists"] = open.Where(t => PosStore.SameId(Cell.String(t, "MerchantID"), merchantId)).ToList(),
                };
            }
        }

        /// <summary>Table1 (MerchantID = terminal serial): its unsettled transactions. Reply: RootResultTransactionDetailEntity.</summary>
        private static object TransactionsToSettle(PosRequest request)
        {
            var merchantId = Cell.String(request.FirstRowWithColumns("MerchantID"), "MerchantID");
            var data = request.Data;
            lock (data.Sync)
            {
                return new Dictionary<string, object?>
                {
                    ["ResultMerchant"] = Ok(),
                    ["TransactionDetail"] = data.CardTransactions.Where(t => IsUnsettled(t) && PosStore.SameId(Cell.String(t, "MerchantID"), merchantId)).ToList(),
                };
            }
        }

        /// <summary>
        /// Batch (BatchEntity: ID, BatchUnique, MerchantID, totals, merchant fee, deposit): stored,
        /// and every unsettled transaction of that MerchantID is stamped with it. Reply:
        /// RootResultBatchSettelment {"Batchs":[batch]}.
        /// </summary>
        private static object AddBatchSettelment(PosRequest request)
        {
            var row = request.FirstRow("Batch");
            var batchUnique = Cell.String(row, "BatchUnique");
            var data = request.Data;
            lock (data.Sync)
            {
                if (row == null || string.IsNullOrEmpty(batchUnique) || data.Batches.Any(b => Cell.String(b, "BatchUnique") == batchUnique))
                {
                    return new Dictionary<string, object?> { ["Batchs"] = new List<JsonObject>(), ["ERROR_TABLE"] = Replies.Errors("BAT0001", "The batch has no BatchUnique or is stored already") };
                }
                var batch = row.DeepClone().AsObject();
                data.Batches.Add(batch);
                var merchantId = Cell.String(batch, "MerchantID");
                foreach (var transaction in data.CardTransactions.Where(t => IsUnsettled(t) && PosStore.SameId(Cell.String(t, "MerchantID"), merchantId)))
                {
                    transaction["BatchID"] = Cell.String(batch, "ID");
                    transaction["BatchUnique"] = batchUnique;
                    transaction["BatchStatus"] = Cell.String(batch, "Status") ?? "Closed";
                }
                Console.WriteLine($"[PosServer] batch {Cell.String(batch, "ID")} of {merchantId} settled: total {Cell.Decimal(batch, "Total"):0.00}, deposit {Cell.Decimal(batch, "DepositAmount"):0.00}");
                return new Dictionary<string, object?> { ["Batchs"] = new List<JsonObject> { batch } };
            }
        }

        /// <summary>
        /// Table1 (SearchValue, DateFrom, DateTo): the stored batches dated in the range and, when a
        /// value is given, whose ID, MerchantID or WorkStationName contains it. Reply:
        /// RootResultBatchHistory {"Batchs":[…]}.
        /// </summary>
        private static object GetBatchHistoryByValue(PosRequest request)
        {
            var row = request.FirstRowWithColumns("DateFrom", "DateTo");
            var from = ParseDate(Cell.String(row, "DateFrom")) ?? DateTime.MinValue;
            var to = ParseDate(Cell.String(row, "DateTo")) ?? DateTime.MaxValue;
            var value = Cell.String(row, "SearchValue")?.Trim();
            var data = request.Data;
            lock (data.Sync)
            {
                var batches = data.Batches
                    .Where(b => ParseDate(Cell.String(b, "Date")) is DateTime date && date >= from && date <= to)
                    .Where(b => string.IsNullOrEmpty(value) || new[] { "ID", "MerchantID", "WorkStationName" }
                        .Any(c => Cell.String(b, c)?.Contains(value, StringComparison.OrdinalIgnoreCase) == true))
                    .ToList();
                return new Dictionary<string, object?> { ["ResultMerchant"] = Ok(), ["Batchs"] = batches };
            }
        }

        /// <summary>Table1 (ID = the batch's BatchUnique): its transactions. Reply: RootResultBatchHistory {"TransactionDetails":[…]}.</summary>
        private static object GetByBatchID(PosRequest request)
        {
            var batchUnique = Cell.String(request.FirstRowWithColumns("ID"), "ID");
            var data = request.Data;
            lock (data.Sync)
            {
                return new Dictionary<string, object?>
                {
                    ["ResultMerchant"] = Ok(),
                    ["TransactionDetails"] = data.CardTransactions.Where(t => !string.IsNullOrEmpty(batchUnique) && Cell.String(t, "BatchUnique") == batchUnique).ToList(),
                };
            }
        }

        /// <summary>Table1 (MerchantID = terminal serial, IpAddress): the terminal address of its unsettled transactions.</summary>
        private static object UpdateIPAddress(PosRequest request)
        {
            var row = request.FirstRowWithColumns("MerchantID", "IpAddress");
            var merchantId = Cell.String(row, "MerchantID");
            var data = request.Data;
            lock (data.Sync)
            {
                foreach (var transaction in data.CardTransactions.Where(t => IsUnsettled(t) && PosStore.SameId(Cell.String(t, "MerchantID"), merchantId)))
                {
                    transaction["TerminalIpAddress"] = Cell.String(row, "IpAddress");
                }
            }
            return Result("1", "OK");
        }

        /// <summary>
        /// TransactionDetail + CCInfo (OldCCTransaction, NewCCNumber, Gratuity, SVCFeeForGratuity,
        /// MerchantFee, MerchantFeeForTip): the tip and fees of the card payment, kept on the
        /// transaction record. Reply: RootResultReceipt (ERROR_TABLE empty on success).
        /// </summary>
        private static object UpdateGratuity(PosRequest request)
        {
            var info = request.FirstRow("CCInfo");
            var data = request.Data;
            lock (data.Sync)
            {
                var stored = FindTransaction(data, Cell.String(info, "OldCCTransaction"));
                if (stored == null)
                {
                    return Replies.Error("SER0404", "Payment row not found");
                }
                foreach (var column in new[] { "Gratuity", "SVCFeeForGratuity", "MerchantFee", "MerchantFeeForTip" })
                {
                    stored[column] = Cell.Decimal(info, column) ?? 0m;
                }
                var number = Cell.String(info, "NewCCNumber");
                if (!string.IsNullOrEmpty(number))
                {
                    stored["Number"] = number;
                }
                return new Dictionary<string, object?> { ["ERROR_TABLE"] = new List<ErrorRow>() };
            }
        }

        /// <summary>
        /// Table1 (Folder = batch ID, MerchantID = terminal serial, BatchUnique): the signatures of
        /// the batch's transactions are moved into that folder's archive.
        /// </summary>
        private static object OnCloseBatchImages(PosRequest request)
        {
            var row = request.FirstRowWithColumns("Folder", "BatchUnique");
            var folder = Cell.String(row, "Folder") ?? string.Empty;
            var merchantId = Cell.String(row, "MerchantID");
            var batchUnique = Cell.String(row, "BatchUnique");
            var data = request.Data;
            lock (data.Sync)
            {
                if (!data.ArchivedSignatures.TryGetValue(folder, out var archive))
                {
                    archive = data.ArchivedSignatures[folder] = new List<string>();
                }
                foreach (var transaction in data.CardTransactions.Where(t => !string.IsNullOrEmpty(batchUnique) && Cell.String(t, "BatchUnique") == batchUnique))
                {
                    var id = $"{merchantId}_{Cell.String(transaction, "ID")}";
                    if (data.Signatures.Remove(id))
                    {
                        archive.Add(id);
                    }
                }
                Console.WriteLine($"[PosServer] batch {folder}: {archive.Count} signature(s) archived");
                return Result("1", $"{archive.Count} archived");
            }
        }

        private static JsonObject? FindTransaction(PosStore data, string? id)
        {
            return string.IsNullOrEmpty(id) ? null : data.CardTransactions.FirstOrDefault(t => Cell.String(t, "ID") == id);
        }

        private static bool IsUnsettled(JsonObject transaction)
        {
            return string.IsNullOrEmpty(Cell.String(transaction, "BatchUnique"));
        }

        /// <summary>Fields the server owns: an update does not change them.</summary>
        private static bool IsKept(string column)
        {
            return new[] { "Number", "BatchID", "BatchUnique", "BatchStatus" }.Contains(column, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>A date as the app sends it (ISO from a DateTime column, or DateTime.ToString() in the device's culture).</summary>
        private static DateTime? ParseDate(string? text)
        {
            foreach (var culture in new[] { CultureInfo.InvariantCulture, CultureInfo.GetCultureInfo("en-US"), CultureInfo.CurrentCulture })
            {
                if (DateTime.TryParse(text, culture, DateTimeStyles.AllowWhiteSpaces, out var date))
                {
                    return date;
                }
            }
            return null;
        }

        private static List<Dictionary<string, object?>> Ok()
        {
            return new List<Dictionary<string, object?>> { new Dictionary<string, object?> { ["Result"] = "1", ["Message"] = "OK" } };
        }

        private static Dictionary<string, object?> Result(string result, string message, JsonObject? transaction = null)
        {
            return new Dictionary<string, object?>
            {
                ["ResultMerchant"] = new List<Dictionary<string, object?>> { new Dictionary<string, object?> { ["Result"] = result, ["Message"] = message } },
                ["TransactionDetails"] = transaction == null ? new List<JsonObject>() : new List<JsonObject> { transaction },
            };
        }
    }
}
