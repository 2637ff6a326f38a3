// Part of the stand-in for the POS back-end (which can't be had here): what the Settings page
// asks (ViewModels/SettingViewModel.cs through Services/Data/SecurityService.cs and
// ConfigurationService.cs): the printers, the workstation update, the printer test (printed to
// this console, standing in for the printer), card-terminal pairing and the terminal's IP.
using System.Text.Json.Nodes;
using PosServer.Data;
using PosServer.Wire;

namespace PosServer.Facades
{
    public static class SettingsRequests
    {
        public static void Register(Dispatcher dispatcher)
        {
            dispatcher.Add(SecurityFacade.Name, "loadPrinterList", LoadPrinterList);
            dispatcher.Add(SecurityFacade.Name, "updateWorkStationForQOrder", UpdateWorkstation);
            dispatcher.Add(ConfigurationFacade.Name, "UpdateTerminalDetails", UpdateTerminalDetails);
            dispatcher.Add(ConfigurationFacade.Name, "UpdateWorkstationUnPairForSOrder", UnpairWorkstation);
            dispatcher.Add(PhoneRequests.Facade, "PrinterTest", PrinterTest);
            dispatcher.Add(PhoneRequests.Facade, "AwaitSaveSelectedTerminal", SaveSelectedTerminal);
        }

        /// <summary>
        /// Workstation (WorkstationID, StoreId, ...) + Store. Reply: PrinterDatasetModel
        /// {"Printer":[{"printerName":…}]}, the printers of the seed.
        /// </summary>
        private static object LoadPrinterList(PosRequest request)
        {
            var data = request.Data;
            lock (data.Sync)
            {
                var store = data.ResolveStore(request, out var requestedStore);
                if (store == null)
                {
                    return new Dictionary<string, object?>
                    {
                        ["Printer"] = new List<PrinterModel>(),
                        ["ERROR_TABLE"] = PosStore.UnknownStore(requestedStore),
                    };
                }
                return new Dictionary<string, object?>
                {
                    ["Printer"] = data.Seed.Printers.ToList(),
                };
            }
        }

        /// <summary>
        /// Workstations (one row: WorkstationID and the columns to save) + Store. Every column the
        /// row carries is saved on the workstation. Reply: {"Workstations":[WorkstationModel]}.
        /// </summary>
        private static object UpdateWorkstation(PosRequest request)
        {
            var data = request.Data;
            var row = request.FirstRow("Workstations");
            lock (data.Sync)
            {
                var workstation = FindWorkstation(data, Cell.String(row, "WorkstationID"));
                if (workstation == null || row == null)
                {
                    return Replies.Error("WKS0002", $"Workstation '{Cell.String(row, "WorkstationID")}' is not known to this server");
                }
                SetIfSent(row, "WorkstationCode", v => workstation.WorkstationCode = v);
                SetIfSent(row, "WorkstationName", v => workstation.WorkstationName = v);
                SetIfSent(row, "Description", v => workstation.Description = v);
                SetIfSent(row, "IPAddress", v => workstation.IPAddress = v);
                SetIfSent(row, "Printer1Name", v => workstation.Printer1Name = v);
                SetIfSent(row, "TableID", v => workstation.TableID = v ?? WorkstationModel.EmptyGuid);
                SetIfSent(row, "TerminalDetailID", v => workstation.TerminalDetailID = v ?? WorkstationModel.EmptyGuid);
                SetIfSent(row, "MerchantID", v => workstation.MerchantID = v);
                SetIfSent(row, "SerialNumber", v => workstation.SerialNumber = v);
                SetIfSent(row, "TerminalIPAddress", v => workstation.TerminalIPAddress = v);
                workstation.IsUsed = Cell.Bool(row, "IsUsed") ?? workstation.IsUsed;
                workstation.UsingTable = Cell.Bool(row, "UsingTable") ?? workstation.UsingTable;
                workstation.IsCredit = Cell.Bool(row, "IsCredit") ?? workstation.IsCredit;
                Console.WriteLine($"[PosServer] workstation {workstation.WorkstationCode} saved: '{workstation.WorkstationName}', printer '{workstation.Printer1Name}', terminal {workstation.TerminalDetailID}");
                return new Dictionary<string, object?>
                {
                    ["Workstations"] = new List<WorkstationModel> { data.WorkstationReply(workstation) },
                };
            }
        }

        /// <summary>
        /// Phone request; the payload is one object: Status, AppVersion, DeviceIp, DeviceName,
        /// PrinterName, TerminalIp. A known printer prints a test page (here: on this console).
        /// Reply: {"Result":[{"PrinterName":…,"Printed":true}]}, or an ERROR_TABLE.
        /// </summary>
        private static object PrinterTest(PosRequest request)
        {
            var data = request.Data;
            var name = Cell.String(request.Json, "PrinterName");
            lock (data.Sync)
            {
                var printer = data.Seed.Printers.FirstOrDefault(p => string.Equals(p.printerName, name?.Trim(), StringComparison.OrdinalIgnoreCase));
                if (printer == null)
                {
                    return Replies.Error("PRN0001", $"Cannot get Printer '{name}'");
                }
                Console.WriteLine(string.Join(Environment.NewLine,
                    $"[PosServer] printer '{printer.printerName}' prints:",
                    "    ---- PRINTER TEST ----",
                    $"    Device:      {Cell.String(request.Json, "DeviceName")} ({Cell.String(request.Json, "DeviceIp")})",
                    $"    App version: {Cell.String(request.Json, "AppVersion")}",
                    $"    Terminal IP: {Cell.String(request.Json, "TerminalIp")}",
                    $"    Printed:     {DateTime.Now:yyyy-MM-dd HH:mm:ss}",
                    "    ----------------------"));
                return new Dictionary<string, object?>
                {
                    ["Result"] = new[] { new { PrinterName = printer.printerName, Printed = true } },
                };
            }
        }

        /// <summary>
        /// TerminalDetails (TerminalDetailID, TerminalIPAddress). Saves the terminal's IP address.
        /// Reply: RootResult {"TerminalDetails":[…]}, or an ERROR_TABLE.
        /// </summary>
        private static object UpdateTerminalDetails(PosRequest request)
        {
            var data = request.Data;
            var row = request.FirstRow("TerminalDetails");
            lock (data.Sync)
            {
                var terminal = FindTerminal(data, Cell.String(row, "TerminalDetailID"));
                if (terminal == null)
                {
                    return Replies.Error("TRM0001", $"Terminal '{Cell.String(row, "TerminalDetailID")}' is not known to this server");
                }
                terminal.TerminalIPAddress = Cell.String(row, "TerminalIPAddress")?.Trim();
                terminal.LastDateModify = DateTime.Now;
                Console.WriteLine($"[PosServer] terminal S/N {terminal.SerialNumber} IP address is now {terminal.TerminalIPAddress}");
                return new Dictionary<string, object?>
                {
                    ["TerminalDetails"] = new List<TerminalDetails> { data.TerminalReply(terminal) },
                };
            }
        }

        /// <summary>
        /// Workstation (WorkstationID). The workstation loses its card terminal (forced pairing
        /// from another workstation). Reply: {"Workstations":[WorkstationModel]}, or an ERROR_TABLE.
        /// </summary>
        private static object UnpairWorkstation(PosRequest request)
        {
            var data = request.Data;
            var workstationId = Cell.String(request.FirstRow("Workstation"), "WorkstationID");
            lock (data.Sync)
            {
                var workstation = FindWorkstation(data, workstationId);
                if (workstation == null)
                {
                    return Replies.Error("WKS0002", $"Workstation '{workstationId}' is not known to this server");
                }
                Unpair(data, workstation);
                return new Dictionary<string, object?>
                {
                    ["Workstations"] = new List<WorkstationModel> { data.WorkstationReply(workstation) },
                };
            }
        }

        /// <summary>
        /// Phone request: TerminalDetails (TerminalDetailID), Configuration (IsForced, IsSelected,
        /// WorkstationID) + Store. IsSelected pairs the terminal with the workstation (refused with
        /// TerminalIsPaired when another workstation has it, unless IsForced); otherwise the
        /// workstation lets it go. Reply: RootResult {"TerminalDetails":[…]} or an ERROR_TABLE.
        /// </summary>
        private static object SaveSelectedTerminal(PosRequest request)
        {
            var data = request.Data;
            var terminalId = Cell.String(request.FirstRow("TerminalDetails"), "TerminalDetailID");
            var configuration = request.FirstRow("Configuration");
            var forced = Cell.Bool(configuration, "IsForced") ?? false;
            var selected = Cell.Bool(configuration, "IsSelected") ?? true;
            lock (data.Sync)
            {
                var terminal = FindTerminal(data, terminalId);
                var workstation = FindWorkstation(data, Cell.String(configuration, "WorkstationID"));
                if (terminal == null || workstation == null)
                {
                    return new Dictionary<string, object?>
                    {
                        ["TerminalDetails"] = new List<TerminalDetails>(),
                        ["ERROR_TABLE"] = Replies.Errors("TRM0001", $"Terminal '{terminalId}' or workstation '{Cell.String(configuration, "WorkstationID")}' is not known to this server"),
                    };
                }

                var owner = FindWorkstation(data, terminal.WorkstationID);
                if (!selected)
                {
                    if (owner == workstation)
                    {
                        Unpair(data, workstation);
                    }
                }
                else if (owner != workstation)
                {
                    if (owner != null && !forced)
                    {
                        return new Dictionary<string, object?>
                        {
                            ["TerminalDetails"] = new List<TerminalDetails>(),
                            ["ERROR_TABLE"] = Replies.Errors("TerminalIsPaired", $"Terminal S/N:{terminal.SerialNumber} is already paired to {owner.WorkstationName}."),
                        };
                    }
                    if (owner != null)
                    {
                        Unpair(data, owner);
                    }
                    Unpair(data, workstation);
                    terminal.WorkstationID = workstation.WorkstationID;
                    workstation.TerminalDetailID = terminal.TerminalDetailID;
                    Console.WriteLine($"[PosServer] terminal S/N {terminal.SerialNumber} paired to {workstation.WorkstationName}{(owner != null ? $" (taken from {owner.WorkstationName})" : string.Empty)}");
                }

                return new Dictionary<string, object?>
                {
                    ["TerminalDetails"] = new List<TerminalDetails> { data.TerminalReply(terminal) },
                };
            }
        }

        /// <summary>The workstation and any terminal paired with it part.</summary>
        private static void Unpair(PosStore data, WorkstationModel workstation)
        {
            foreach (var terminal in data.TerminalDetails.Where(t => PosStore.SameId(t.WorkstationID, workstation.WorkstationID)))
            {
                terminal.WorkstationID = null;
                terminal.WorkstationName = null;
                Console.WriteLine($"[PosServer] terminal S/N {terminal.SerialNumber} unpaired from {workstation.WorkstationName}");
            }
            workstation.TerminalDetailID = WorkstationModel.EmptyGuid;
            workstation.MerchantID = string.Empty;
            workstation.SerialNumber = string.Empty;
            workstation.TerminalIPAddress = string.Empty;
            workstation.IsCredit = false;
        }

        private static WorkstationModel? FindWorkstation(PosStore data, string? workstationId)
        {
            return data.Workstations.FirstOrDefault(w => PosStore.SameId(w.WorkstationID, workstationId));
        }

        private static TerminalDetails? FindTerminal(PosStore data, string? terminalId)
        {
            return data.TerminalDetails.FirstOrDefault(t => PosStore.SameId(t.TerminalDetailID, terminalId));
        }

        private static void SetIfSent(JsonObject row, string column, Action<string?> set)
        {
            if (row.Any(pair => string.Equals(pair.Key, column, StringComparison.OrdinalIgnoreCase)))
            {
                set(Cell.String(row, column));
            }
        }
    }
}
