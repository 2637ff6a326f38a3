// Part of the stand-in for the POS back-end (which can't be had here): the card terminal, facade
// "PAX" on the payment service. No terminal can be had, so the server is one: it is found by the
// IPAddress the app sends (TerminalDetails.TerminalIPAddress), reads the seed's card (Cards[0])
// and keeps its approvals in an open batch until BATCHCLOSE. Reply: RootResultPaymentCreditCard
// {"TransactionDetail":[…]} (BATCHCLOSE: RootResultBatchSettelment {"BatchInfo":[…]}).
using PosServer.Data;
using PosServer.Wire;

namespace PosServer.Facades
{
    /// <summary>
    /// Answers the app's card-terminal calls SALE, ADJUST, VOID and BATCHCLOSE from the shared
    /// PosStore, each under data.Sync. The terminal is matched by the IPAddress parameter, and each
    /// approval it records stays in that terminal's open batch while its BatchNum is null. SALE
    /// takes from the first stored card's AvailableAmount, and VOID gives the authorized amount
    /// back, so a voided sale frees room for later sales; ADJUST only rewrites the tip. BATCHCLOSE
    /// stamps every open approval, voided ones included, with the terminal's next six-digit batch
    /// number, but counts and totals only the active ones.
    /// </summary>
    public static class CardTerminalFacade
    {
        public const string Name = "PAX";
        public const string Approved = "000000";
        public const string Declined = "000100";
        public const string NotFound = "100001";
        public const string Duplicate = "100011";
        public const string AlreadySettled = "100023";
        public const string ConnectError = "POSLINK COMMUNICATION ERROR: CONNECT ERROR";

        public static void Register(Dispatcher dispatcher)
        {
            dispatcher.Add(Name, "SALE", Sale);
            dispatcher.Add(Name, "ADJUST", Adjust);
            dispatcher.Add(Name, "VOID", Void);
            dispatcher.Add(Name, "BATCHCLOSE", BatchClose);
        }

        /// <summary>
        /// Params (AmountPurchase, TipAmount, RefNo, InvNum, IPAddress, Forced). Approves
        /// amount + tip up to the card's available amount (a partial approval above it, a decline
        /// when nothing is left). Unless Forced is "1", a RefNo already approved in the open
        /// batch answers 100011 with the earlier approval (InvNum = its RefNo).
        /// </summary>
        private static object Sale(PosRequest request)
        {
            var p = request.FirstRow("Params");
            var amount = Cell.Decimal(p, "AmountPurchase") ?? 0m;
            var tip = Cell.Decimal(p, "TipAmount") ?? 0m;
            var refNo = Cell.String(p, "RefNo") ?? string.Empty;
            var data = request.Data;
            lock (data.Sync)
            {
                var terminal = TerminalAt(data, Cell.String(p, "IPAddress"));
                var card = data.Cards.FirstOrDefault();
                if (terminal == null || card == null)
                {
                    return Failure("ERROR", ConnectError);
                }
                var open = OpenBatch(data, terminal).Where(a => !a.Voided).ToList();
                if (Cell.String(p, "Forced") != "1")
                {
                    var earlier = open.FirstOrDefault(a => !string.IsNullOrEmpty(refNo) && a.RefNo == refNo);
                    if (earlier != null)
                    {
                        var row = Row(earlier, Duplicate, "DUP TRANSACTION", "Sale");
                        row["InvNum"] = earlier.RefNo;
                        return Reply(row);
                    }
                }
                var approved = Math.Min(amount + tip, card.AvailableAmount);
                if (amount + tip <= 0 || approved <= 0)
                {
                    return Failure(Declined, "DECLINE");
                }
                var n = data.TerminalApprovals.Count + 1;
                var approval = new TerminalApproval
                {
                    TerminalDetailID = terminal.TerminalDetailID,
                    RefNo = refNo,
                    InvNum = Cell.String(p, "InvNum"),
                    OrderID = $"ORD-{n:000000}",
                    BankTransactionID = $"BANK-TX-{n:000000}",
                    AuthCode = $"A{n:00000}",
                    Card = card,
                    Gratuity = Math.Min(tip, approved),
                    AuthorizeAmount = approved,
                };
                approval.Amount = approved - approval.Gratuity;
                card.AvailableAmount -= approved;
                data.TerminalApprovals.Add(approval);
                Console.WriteLine($"[PosServer] terminal {terminal.SerialNumber}: SALE {refNo} approved {approved:0.00} of {amount + tip:0.00}");
                return Reply(Row(approval, Approved, approved < amount + tip ? "PARTIAL APPROVAL" : "APPROVAL", "Sale"));
            }
        }

        /// <summary>Params (OrigRefNum = the sale's OrderID, RefNo, TipAmount, IPAddress): sets the tip of an open sale.</summary>
        private static object Adjust(PosRequest request)
        {
            var p = request.FirstRow("Params");
            var data = request.Data;
            lock (data.Sync)
            {
                var terminal = TerminalAt(data, Cell.String(p, "IPAddress"));
                if (terminal == null)
                {
                    return Failure("ERROR", ConnectError);
                }
                var approval = Find(data, terminal, Cell.String(p, "OrigRefNum"), Cell.String(p, "RefNo"));
                if (approval == null)
                {
                    return Failure(NotFound, "ORIGINAL TRANS NOT FOUND");
                }
                approval.Gratuity = Cell.Decimal(p, "TipAmount") ?? 0m;
                Console.WriteLine($"[PosServer] terminal {terminal.SerialNumber}: ADJUST {approval.RefNo} tip {approval.Gratuity:0.00}");
                return Reply(Row(approval, Approved, "APPROVAL", "Adjust"));
            }
        }

        /// <summary>Params (TransactionID = the sale's BankTransactionID, RefNo, IPAddress): voids an open sale.</summary>
        private static object Void(PosRequest request)
        {
            var p = request.FirstRow("Params");
            var data = request.Data;
            lock (data.Sync)
            {
                var terminal = TerminalAt(data, Cell.String(p, "IPAddress"));
                if (terminal == null)
                {
                    return Failure("ERROR", ConnectError);
                }
                var transactionId = Cell.String(p, "TransactionID");
                var approval = OpenBatch(data, terminal).FirstOrDefault(a => !a.Voided && !string.IsNullOrEmpty(transactionId) && a.BankTransactionID == transactionId)
                    ?? Find(data, terminal, null, Cell.String(p, "RefNo"));
                if (approval == null)
                {
                    return Failure(NotFound, "ORIGINAL TRANS NOT FOUND");
                }
                approval.Voided = true;
                approval.Card.AvailableAmount += approval.AuthorizeAmount;
                return Reply(Row(approval, Approved, "VOIDED", "Void"));
            }
        }

        /// <summary>
        /// params (IPAddress): closes the terminal's open batch under the next batch number and
        /// answers its count and amount; with nothing open, 100023 and the last batch number.
        /// </summary>
        private static object BatchClose(PosRequest request)
        {
            var p = request.FirstRow("params");
            var data = request.Data;
            lock (data.Sync)
            {
                var terminal = TerminalAt(data, Cell.String(p, "IPAddress"));
                if (terminal == null)
                {
                    return BatchInfo(new Dictionary<string, object?> { ["ResultCode"] = "ERROR", ["Message"] = ConnectError });
                }
                var open = OpenBatch(data, terminal).ToList();
                var active = open.Where(a => !a.Voided).ToList();
                data.TerminalBatchNumbers.TryGetValue(terminal.TerminalDetailID, out var last);
                if (active.Count == 0)
                {
                    return BatchInfo(new Dictionary<string, object?>
                    {
                        ["BatchNum"] = last > 0 ? last.ToString("000000") : string.Empty,
                        ["ResultCode"] = AlreadySettled,
                        ["MerchantID"] = terminal.MerchantID,
                        ["CreditCount"] = 0,
                        ["CreditAmount"] = 0m,
                        ["Message"] = "BATCH ALREADY SETTLED",
                    });
                }
                var batchNum = (++last).ToString("000000");
                data.TerminalBatchNumbers[terminal.TerminalDetailID] = last;
                open.ForEach(a => a.BatchNum = batchNum);
                Console.WriteLine($"[PosServer] terminal {terminal.SerialNumber}: BATCHCLOSE {batchNum}, {active.Count} sales");
                return BatchInfo(new Dictionary<string, object?>
                {
                    ["BatchNum"] = batchNum,
                    ["ResultCode"] = Approved,
                    ["MerchantID"] = terminal.MerchantID,
                    ["CreditCount"] = active.Count,
                    ["CreditAmount"] = active.Sum(a => a.Amount + a.Gratuity),
                    ["DebitCount"] = 0,
                    ["DebitAmount"] = 0m,
                    ["EBTCount"] = 0,
                    ["EBTAmount"] = 0m,
                    ["Message"] = "OK",
                    ["AuthCode"] = string.Empty,
                    ["HostCode"] = string.Empty,
                    ["HostResponse"] = "APPROVED",
                });
            }
        }

        private static TerminalDetails? TerminalAt(PosStore data, string? ipAddress)
        {
            return data.TerminalDetails.FirstOrDefault(t => PosStore.SameId(t.TerminalIPAddress, ipAddress));
        }

        private static IEnumerable<TerminalApproval> OpenBatch(PosStore data, TerminalDetails terminal)
        {
            return data.TerminalApprovals.Where(a => a.BatchNum == null && PosStore.SameId(a.TerminalDetailID, terminal.TerminalDetailID));
        }

        /// <summary>An open, not voided sale by its OrderID, else by its RefNo.</summary>
        private static TerminalApproval? Find(PosStore data, TerminalDetails terminal, string? orderId, string? refNo)
        {
            var open = OpenBatch(data, terminal).Where(a => !a.Voided).ToList();
            return open.FirstOrDefault(a => !string.IsNullOrEmpty(orderId) && a.OrderID == orderId)
                ?? open.FirstOrDefault(a => !string.IsNullOrEmpty(refNo) && a.RefNo == refNo);
        }

        private static Dictionary<string, object?> Row(TerminalApproval approval, string code, string text, string tranType)
        {
            return new Dictionary<string, object?>
            {
                ["ReturnCode"] = code,
                ["TextResponse"] = text,
                ["Result"] = code == Approved ? "Approved" : text,
                ["Description"] = code == Approved ? "Success" : text,
                ["TranStatus"] = approval.Voided ? "VOIDED" : "ACTIVE",
                ["TranType"] = tranType,
                ["TenderType"] = "CREDIT",
                ["RefNo"] = approval.RefNo,
                ["InvNum"] = approval.InvNum,
                ["CardNumber"] = approval.Card.CardNumber,
                ["CardType"] = approval.Card.CardType,
                ["CustomerName"] = approval.Card.CustomerName,
                ["AuthCode"] = approval.AuthCode,
                ["CCEntry"] = "Chip",
                ["OrderID"] = approval.OrderID,
                ["BankTransactionID"] = approval.BankTransactionID,
                ["AuthorizeAmount"] = approval.AuthorizeAmount,
                ["Amount"] = approval.Amount,
                ["Gratuity"] = approval.Gratuity,
                ["Total"] = approval.Amount + approval.Gratuity,
            };
        }

        private static Dictionary<string, object?> Failure(string code, string text)
        {
            return Reply(new Dictionary<string, object?>
            {
                ["ReturnCode"] = code,
                ["TextResponse"] = text,
                ["Result"] = text,
                ["AuthorizeAmount"] = 0m,
                ["Amount"] = 0m,
                ["Gratuity"] = 0m,
                ["Total"] = 0m,
            });
        }

        private static Dictionary<string, object?> Reply(Dictionary<string, object?> row)
        {
            return new Dictionary<string, object?> { ["TransactionDetail"] = new List<Dictionary<string, object?>> { row } };
        }

        private static Dictionary<string, object?> BatchInfo(Dictionary<string, object?> row)
        {
            return new Dictionary<string, object?> { ["BatchInfo"] = new List<Dictionary<string, object?>> { row } };
        }
    }
}
