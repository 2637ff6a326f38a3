// Part of the stand-in for the POS back-end (which can't be had here): the data it keeps in
// memory (seeded from seed.json) and the rules that turn it into what the client reads.
// One instance per running app; handlers lock Sync while they read or change it.
using System.Text.Json;
using System.Text.Json.Nodes;
using PosServer.Wire;

namespace PosServer.Data
{
    /// <summary>A session issued by Security/loginWorkstaion.</summary>
    public sealed class SessionRecord
    {
        public string SessionID { get; set; } = string.Empty;
        public int EmployeeID { get; set; }
        public string? StoreID { get; set; }
        public DateTime LoginTime { get; set; }
        /// <summary>Set by Security/logout; the token stays usable (the app keeps using it).</summary>
        public DateTime? LogoutTime { get; set; }
    }

    /// <summary>A refused licence request (LicenseFacade/CheckLicense, GenerateLicenseKey).</summary>
    public sealed class LicenceRequest
    {
        public DateTime Time { get; set; }
        public string Kind { get; set; } = string.Empty;
        public string? DeviceID { get; set; }
        public string? DeviceName { get; set; }
        public string? StoreID { get; set; }
        public string? WorkstationID { get; set; }
    }

    public sealed class PosStore
    {
        public PosStore(SeedData seed)
        {
            Seed = seed;
            Info = seed.Server;
            Stores = seed.Stores;
            Workstations = seed.Workstations;
            TerminalDetails = seed.TerminalDetails;
            SecurityGroups = seed.EmployeeSecurityGroups;
            Employees = seed.Employees;
            Categories = seed.Category;
            Items = seed.Items;
            ItemDepartmentModifiers = seed.ItemDepartmentModifiers;
            ForceModifierTemplates = seed.ForceModifierTemplates;
            Areas = seed.Areas;
            Tables = seed.Tables;
            TaxCodes = seed.TaxCodes;
            TaxCodeDetails = seed.TaxCodeDetails;
            TaxAuthorities = seed.TaxAuthorities;
            Configurations = seed.Configuration;
            SaleTypes = seed.SaleTypes;
            TimeCategories = seed.TimeCategoryAndDetail;
            TableVersions = seed.AutoSendMesssage;
            Cards = seed.Cards;
        }

        public object Sync { get; } = new object();

        public SeedData Seed { get; }
        public ServerInfo Info { get; }
        public List<StoreModel> Stores { get; }
        public List<WorkstationModel> Workstations { get; }
        public List<TerminalDetails> TerminalDetails { get; }
        public List<SecurityGroupSeed> SecurityGroups { get; }
        public List<EmployeeModel> Employees { get; }
        public List<Category> Categories { get; }
        public List<Item> Items { get; }
        public List<ItemDepartmentModifiers> ItemDepartmentModifiers { get; }
        public List<ForceModifierTemplateSeed> ForceModifierTemplates { get; }
        public List<Area> Areas { get; }
        public List<Table> Tables { get; }
        public List<TaxCode> TaxCodes { get; }
        public List<TaxCodeDetail> TaxCodeDetails { get; }
        public List<TaxAuthority> TaxAuthorities { get; }
        public List<Configuration> Configurations { get; }
        public List<SaleTypeSeed> SaleTypes { get; }
        public List<TimeCategoryAndDetail> TimeCategories { get; }
        /// <summary>Per master-data table version counters (AutoSendMesssage).</summary>
        public List<AutoSendMesssage> TableVersions { get; }

        public Dictionary<string, SessionRecord> Sessions { get; } = new Dictionary<string, SessionRecord>(StringComparer.OrdinalIgnoreCase);
        /// <summary>Workstations with an open shift (opened by later facades; read by logout).</summary>
        public HashSet<string> OpenShiftWorkstations { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public List<LicenceRequest> LicenceRequests { get; } = new List<LicenceRequest>();
        /// <summary>Tickets (Receipt/newReceipt ...), in the order they were created.</summary>
        public List<Ticket> Tickets { get; } = new List<Ticket>();
        /// <summary>Every text the printer calls printed (PrinterService/Printer_...), oldest first.</summary>
        public List<string> PrintedTexts { get; } = new List<string>();
        /// <summary>Customers with the cards linked to them (phone InsertCustomerAndCard).</summary>
        public List<Customer> Customers { get; } = new List<Customer>();
        /// <summary>Every e-mail sent (phone SendMailSaleReceipt), oldest first.</summary>
        public List<Mail> Mails { get; } = new List<Mail>();
        /// <summary>The last SaleReceiptNumber given (newReceipt numbers tickets 1, 2, ...).</summary>
        public int LastReceiptNumber { get; set; }
        /// <summary>The server's clock (server time, time-clock and shift stamps).</summary>
        public Func<DateTime> Now { get; set; } = () => DateTime.Now;
        /// <summary>Roles employees clock in under (seed EmployeeRoles).</summary>
        public List<EmployeeRoleSeed> EmployeeRoles => Seed.EmployeeRoles;
        public List<TimeClockRecord> TimeClocks { get; } = new List<TimeClockRecord>();
        public List<ShiftRecord> Shifts { get; } = new List<ShiftRecord>();

        /// <summary>Cards the simulated terminal reads (seed).</summary>
        public List<CardSeed> Cards { get; }
        /// <summary>Approvals of the simulated terminals (PAX), open until BATCHCLOSE.</summary>
        public List<TerminalApproval> TerminalApprovals { get; } = new List<TerminalApproval>();
        /// <summary>Last batch number each terminal (TerminalDetailID) closed.</summary>
        public Dictionary<string, int> TerminalBatchNumbers { get; } = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        /// <summary>Card transaction records (Merchant/AddTransactionDetail rows, as sent, with Number and batch fields).</summary>
        public List<JsonObject> CardTransactions { get; } = new List<JsonObject>();
        /// <summary>Settled batches (Merchant/AddBatchSettelment rows, as sent).</summary>
        public List<JsonObject> Batches { get; } = new List<JsonObject>();
        /// <summary>Signature images (Merchant/SaveSignaturePad) by ID "{terminal serial}_{transaction ID}".</summary>
        public Dictionary<string, string> Signatures { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>Signature IDs archived per batch folder (Receipt/OnCloseBatchImages).</summary>
        public Dictionary<string, List<string>> ArchivedSignatures { get; } = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        public int LastTransactionNumber { get; set; } = 1000;

        /// <summary>Raised (table ID, sale receipt ID) after a ticket is created, updated, paid or moves table.</summary>
        public event Action<string, string>? ReceiptChanged;
        /// <summary>Raised (from, message) after the menu changes.</summary>
        public event Action<string, string>? MenuChanged;

        public void RaiseReceiptChanged(string tableId, string saleReceiptId) => ReceiptChanged?.Invoke(tableId, saleReceiptId);
        public void RaiseMenuChanged(string from, string message) => MenuChanged?.Invoke(from, message);

        #region Store

        /// <summary>
        /// The store a request is about: the StoreID of its "Store" table (or a StoreId/StoreID
        /// column of another table); none given means the first (only) store. Returns null when
        /// the request names a store this server does not have.
        /// </summary>
        public StoreModel? ResolveStore(PosRequest request, out string? requestedId)
        {
            requestedId = request.FindValue("StoreID", "Store", "Stores");
            if (string.IsNullOrWhiteSpace(requestedId))
            {
                return Stores[0];
            }
            var id = requestedId;
            return Stores.FirstOrDefault(s => SameId(s.StoreID, id));
        }

        public static List<ErrorRow> UnknownStore(string? requestedId)
        {
            return Replies.Errors("STO0001", $"Store '{requestedId}' is not known to this server");
        }

        public static bool SameId(string? a, string? b)
        {
            return !string.IsNullOrEmpty(a) && string.Equals(a.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region Workstations and terminals

        /// <summary>The workstation as the client gets it: terminal fields from the paired terminal.</summary>
        public WorkstationModel WorkstationReply(WorkstationModel workstation)
        {
            var reply = workstation.Copy();
            var terminal = TerminalDetails.FirstOrDefault(t => SameId(t.TerminalDetailID, workstation.TerminalDetailID));
            if (terminal != null)
            {
                reply.MerchantID = terminal.MerchantID;
                reply.SerialNumber = terminal.SerialNumber;
                reply.TerminalIPAddress = terminal.TerminalIPAddress;
            }
            return reply;
        }

        /// <summary>The terminal as the client gets it: the name of the workstation it is paired with.</summary>
        public TerminalDetails TerminalReply(TerminalDetails terminal)
        {
            var reply = terminal.Copy();
            var workstation = Workstations.FirstOrDefault(w => SameId(w.WorkstationID, terminal.WorkstationID));
            reply.WorkstationName = workstation?.WorkstationName;
            if (workstation == null)
            {
                reply.WorkstationID = null;
            }
            return reply;
        }

        public string NextWorkstationCode()
        {
            var prefix = Info.WorkstationCodePrefix;
            for (var n = Workstations.Count + 1; ; n++)
            {
                var code = $"{prefix}{n:00}";
                if (!Workstations.Any(w => string.Equals(w.WorkstationCode, code, StringComparison.OrdinalIgnoreCase)))
                {
                    return code;
                }
            }
        }

        #endregion

        #region Configuration and sale types

        /// <summary>
        /// Enabled configuration rows of the store level, each replaced by the row of the same
        /// name set for this workstation, if any.
        /// </summary>
        public List<Configuration> ConfigurationsFor(string? workstationId)
        {
            var result = new List<Configuration>();
            foreach (var row in Configurations.Where(c => c.Enable && string.IsNullOrEmpty(c.WorkstationID)))
            {
                var own = string.IsNullOrEmpty(workstationId) ? null : Configurations.FirstOrDefault(c => c.Enable
                    && SameId(c.WorkstationID, workstationId)
                    && string.Equals(c.ConfigurationName, row.ConfigurationName, StringComparison.OrdinalIgnoreCase));
                result.Add(own ?? row);
            }
            if (!string.IsNullOrEmpty(workstationId))
            {
                result.AddRange(Configurations.Where(c => c.Enable && SameId(c.WorkstationID, workstationId)
                    && !result.Contains(c)
                    && !result.Any(r => string.Equals(r.ConfigurationName, c.ConfigurationName, StringComparison.OrdinalIgnoreCase))));
            }
            return result;
        }

        public static string? ConfigValue(IEnumerable<Configuration> rows, string? name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            return rows.FirstOrDefault(c => string.Equals(c.ConfigurationName, name, StringComparison.OrdinalIgnoreCase))?.ConfigurationValue;
        }

        /// <summary>Sale types with Visible and TicketNote taken from the given configuration rows.</summary>
        public List<SaleTypesModel> SaleTypesFor(IReadOnlyList<Configuration> configuration)
        {
            return SaleTypes.Select(s => new SaleTypesModel
            {
                SaleTypeID = s.SaleTypeID,
                Name = s.Name,
                SaleReceiptType = s.SaleReceiptType,
                Visible = s.AlwaysVisible || ConfigValue(configuration, s.VisibleConfig) == "1",
                TicketNote = ConfigValue(configuration, s.TicketNoteConfig) ?? string.Empty,
            }).ToList();
        }

        #endregion

        #region Employees and rights

        public SecurityGroupSeed? GroupOf(EmployeeModel employee)
        {
            if (!int.TryParse(employee.SecurityGroupID, out var id))
            {
                return null;
            }
            return SecurityGroups.FirstOrDefault(g => g.SecurityGroupID == id);
        }

        /// <summary>The employee as the client gets it: group name from the group.</summary>
        public EmployeeModel EmployeeReply(EmployeeModel employee)
        {
            var reply = employee.Copy();
            var group = GroupOf(employee);
            if (group != null)
            {
                reply.SecurityGroupName = group.SecurityGroupName;
            }
            reply.FullName ??= string.Join(" ", new[] { employee.EmployeeFirstName, employee.EmployeeLastName }.Where(s => !string.IsNullOrEmpty(s)));
            return reply;
        }

        public static SecurityGroupRightDetails RightRow(int groupId, int rightId)
        {
            return new SecurityGroupRightDetails
            {
                RightDetailsID = $"{groupId}-{rightId}",
                RightID = rightId,
                SecurityGroupID = groupId,
            };
        }

        public List<SecurityGroupRightDetails> RightsOf(SecurityGroupSeed? group)
        {
            if (group == null)
            {
                return new List<SecurityGroupRightDetails>();
            }
            return group.RightIDs.Distinct().OrderBy(r => r).Select(r => RightRow(group.SecurityGroupID, r)).ToList();
        }

        public List<SecurityGroupRightDetails> AllRightDetails()
        {
            return SecurityGroups.SelectMany(RightsOf).ToList();
        }

        /// <summary>One row per employee that is in a known security group.</summary>
        public List<EmployeeSecurityGroup> EmployeeGroupRows()
        {
            return Employees
                .Select(e => (Employee: e, Group: GroupOf(e)))
                .Where(p => p.Group != null)
                .Select(p => new EmployeeSecurityGroup
                {
                    EmployeeSecurityGroupID = $"{p.Employee.EmployeeID}-{p.Group!.SecurityGroupID}",
                    EmployeeID = p.Employee.EmployeeID,
                    SecurityGroupID = p.Group.SecurityGroupID,
                    SecurityGroupName = p.Group.SecurityGroupName,
                })
                .ToList();
        }

        #endregion

        #region Menu

        /// <summary>The ForcedModifier JSON string of a template (flattened by level).</summary>
        public static string ForcedModifierJson(ForceModifierTemplateSeed template)
        {
            var rows = template.Levels.SelectMany(level => level.Items.Select(choice => new ForcedModifier
            {
                SubItemID = choice.SubItemID,
                LevelID = level.LevelID,
                LevelDescription = level.LevelDescription,
                LevelMinQty = level.LevelMinQty,
                LevelMaxQty = level.LevelMaxQty,
                MinQty = choice.MinQty,
                MaxQty = choice.MaxQty,
                AllowSkip = level.AllowSkip ? "true" : "false",
                JumpWhenMax = level.JumpWhenMax,
            })).ToList();
            return JsonSerializer.Serialize(rows, Replies.Output);
        }

        public List<ForceModifierTemplates> TemplateRows()
        {
            return ForceModifierTemplates.Select(t => new ForceModifierTemplates
            {
                ForceModifierTemplateID = t.ForceModifierTemplateID,
                TemplateName = t.TemplateName,
                Description = t.Description,
                ForcedModifier = ForcedModifierJson(t),
            }).ToList();
        }

        /// <summary>
        /// Items in menu order (category range, then item order), each with the ForcedModifier
        /// string of its template and the range/visibility of its category.
        /// </summary>
        public List<Item> ItemRows()
        {
            return Items.Select(item =>
            {
                var row = item.Copy();
                var template = ForceModifierTemplates.FirstOrDefault(t => SameId(t.ForceModifierTemplateID, item.ForceModifierTemplateID));
                if (template != null)
                {
                    row.ForcedModifier = ForcedModifierJson(template);
                }
                var category = Categories.FirstOrDefault(c => c.id == item.DepartmentID);
                if (category != null)
                {
                    row.CategoryRange = category.range;
                    row.CategoryVisible = category.visible;
                    row.DeptDeptID = category.id;
                }
                // A tax code not set for a sale channel is the item's own tax code.
                row.TaxCodeIDFullService ??= item.TaxCodeID;
                row.TaxCodeIDDoorDash ??= item.TaxCodeID;
                row.TaxCodeIDGrubHub ??= item.TaxCodeID;
                row.TaxCodeIDUberEat ??= item.TaxCodeID;
                row.TaxCodeIDDelivery ??= item.TaxCodeID;
                row.TaxCodeIDPostmates ??= item.TaxCodeID;
                row.TaxCodeIDBento ??= item.TaxCodeID;
                row.TaxCodeIDBentocart ??= item.TaxCodeID;
                row.TaxCodeIDFuantuan ??= item.TaxCodeID;
                row.TaxCodeIDTock ??= item.TaxCodeID;
                row.TaxCodeIDTuango ??= item.TaxCodeID;
                row.TaxCodeIDWalkin ??= item.TaxCodeID;
                return row;
            })
            .Select((row, index) => (row, index))
            .OrderBy(p => p.row.CategoryRange)
            .ThenBy(p => p.row.ItemOrder)
            .ThenBy(p => p.index)
            .Select(p => p.row)
            .ToList();
        }

        public List<Table> TablesOfStore(StoreModel store)
        {
            var areaIds = Areas.Where(a => string.IsNullOrEmpty(a.StoreID) || SameId(a.StoreID, store.StoreID)).Select(a => a.AreaID).ToList();
            return Tables.Where(t => areaIds.Any(id => SameId(id, t.AreaID))).Select(t => t.Copy()).ToList();
        }

        public List<Area> AreasOfStore(StoreModel store)
        {
            return Areas.Where(a => string.IsNullOrEmpty(a.StoreID) || SameId(a.StoreID, store.StoreID))
                .OrderBy(a => a.AreaOrder)
                .ToList();
        }

        #endregion

        #region Tickets and live table status

        public Ticket? FindTicket(string? saleReceiptId)
        {
            return string.IsNullOrEmpty(saleReceiptId) ? null : Tickets.FirstOrDefault(t => SameId(t.Id, saleReceiptId));
        }

        /// <summary>
        /// The table as the floor plan reads it (Models.TableModel): the status set by
        /// setTableStatus (2 printed, 3 waiting for server), else 1 while an open ticket is on it,
        /// else 0 vacant; guests, customer, server, time and amount from its open ticket (or the
        /// "CustomerID;NumberOfGuest" description of a held table).
        /// </summary>
        public Table LiveTable(Table table)
        {
            var reply = table.Copy();
            var ticket = Tickets.LastOrDefault(t => t.IsOpenTicket && SameId(t.TableID, table.TableID));
            reply.Status = table.Status != 0 ? table.Status : ticket != null ? 1 : 0;
            var parts = (table.Description ?? string.Empty).Split(';');
            reply.CustomerID = ticket?.Text("CustomerID") ?? (parts[0].Length > 0 ? parts[0] : null);
            reply.NumberOfGuest = ticket != null ? ticket.Text("GuestsNum") : parts.Length > 1 ? parts[1] : null;
            reply.SaleReceiptID = ticket?.Id;
            reply.TotalAmount = ticket?.TotalAmount ?? 0m;
            if (ticket != null)
            {
                var cashier = Cell.Int(ticket.Header, "CashierID");
                reply.EmployeeFirstName = Employees.FirstOrDefault(e => e.EmployeeID == cashier)?.EmployeeFirstName;
                var time = DateTime.Now - ticket.Created;
                reply.DurationTime = $"{(int)time.TotalHours}:{time.Minutes:00}";
            }
            return reply;
        }

        #endregion

        #region Images

        /// <summary>Item image files the menu refers to (served as a blank PNG).</summary>
        public bool IsItemImage(string file)
        {
            return Items.Any(i => string.Equals(i.Image, file, StringComparison.OrdinalIgnoreCase)
                || string.Equals(i.DetailImage, file, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Sale-type icon files (served as a blank PNG).</summary>
        public bool IsSaleTypeIcon(string file)
        {
            return SaleTypes.Any(s => string.Equals(s.Icon, file, StringComparison.OrdinalIgnoreCase));
        }

        #endregion
    }
}
