// Part of the stand-in for the POS back-end (which can't be had here): the "Security" facade
// (Services/Data/SecurityService.cs, Start_EndShiftService.cs): workstation registration,
// configuration, employee login and logout.
using PosServer.Data;
using PosServer.Wire;

namespace PosServer.Facades
{
    public static class SecurityFacade
    {
        public const string Name = "Security";

        public static void Register(Dispatcher dispatcher)
        {
            dispatcher.Add(Name, "checkAndGetWorkstation", CheckAndGetWorkstation);
            dispatcher.Add(Name, "getConfigurations", GetConfigurations);
            dispatcher.Add(Name, "loginWorkstaion", Login);
            dispatcher.Add(Name, "logout", Logout);
        }

        /// <summary>
        /// WorkstationInfo (WorkstationType, DeviceType, IPAddress, WorkstationName, StoreId,
        /// DeviceID, IsSOrder) + Store. The device is known by its DeviceID (or, when the device
        /// sends none, by IP address and name); an unknown device gets a new workstation record.
        /// Reply: WorkStationDatasetModel {"Workstations":[WorkstationModel]}.
        /// </summary>
        private static object CheckAndGetWorkstation(PosRequest request)
        {
            var data = request.Data;
            var info = request.FirstRow("WorkstationInfo");
            var deviceId = Cell.String(info, "DeviceID")?.Trim();
            var ipAddress = Cell.String(info, "IPAddress")?.Trim();
            var deviceName = Cell.String(info, "WorkstationName")?.Trim();
            var deviceType = Cell.String(info, "DeviceType")?.Trim();
            lock (data.Sync)
            {
                var store = data.ResolveStore(request, out var requestedStore);
                if (store == null)
                {
                    return new Dictionary<string, object?>
                    {
                        ["Workstations"] = new List<WorkstationModel>(),
                        ["ERROR_TABLE"] = PosStore.UnknownStore(requestedStore),
                    };
                }
                if (info == null || (string.IsNullOrEmpty(deviceId) && string.IsNullOrEmpty(ipAddress) && string.IsNullOrEmpty(deviceName)))
                {
                    return new Dictionary<string, object?>
                    {
                        ["Workstations"] = new List<WorkstationModel>(),
                        ["ERROR_TABLE"] = Replies.Errors("WKS0001", "The request does not identify the device (WorkstationInfo.DeviceID, IPAddress, WorkstationName)"),
                    };
                }

                var inStore = data.Workstations.Where(w => string.IsNullOrEmpty(w.StoreID) || PosStore.SameId(w.StoreID, store.StoreID)).ToList();
                WorkstationModel? workstation;
                if (!string.IsNullOrEmpty(deviceId))
                {
                    workstation = inStore.FirstOrDefault(w => PosStore.SameId(w.DeviceID, deviceId));
                }
                else
                {
                    workstation = inStore.FirstOrDefault(w => string.IsNullOrEmpty(w.DeviceID)
                        && PosStore.SameId(w.IPAddress, ipAddress)
                        && string.Equals(w.WorkstationName, deviceName, StringComparison.OrdinalIgnoreCase));
                }

                if (workstation == null)
                {
                    workstation = new WorkstationModel
                    {
                        WorkstationID = Guid.NewGuid().ToString().ToUpperInvariant(),
                        WorkstationCode = data.NextWorkstationCode(),
                        WorkstationName = string.IsNullOrEmpty(deviceName) ? deviceId : deviceName,
                        Description = $"Registered by {deviceType ?? "device"} {deviceId} on {DateTime.Now:yyyy-MM-dd HH:mm}",
                        IPAddress = ipAddress,
                        Printer1Name = string.Empty,
                        IsUsed = true,
                        StoreID = store.StoreID,
                        UsingTable = false,
                        TableID = WorkstationModel.EmptyGuid,
                        TerminalDetailID = WorkstationModel.EmptyGuid,
                        IsCredit = false,
                        MerchantID = string.Empty,
                        SerialNumber = string.Empty,
                        TerminalIPAddress = string.Empty,
                        IsUseCreditCardVitural = false,
                        DeviceID = deviceId,
                        DeviceType = deviceType,
                    };
                    data.Workstations.Add(workstation);
                    Console.WriteLine($"[PosServer] new workstation {workstation.WorkstationCode} {workstation.WorkstationID} for device '{deviceId}' ({deviceName}, {ipAddress})");
                }
                else
                {
                    if (!string.IsNullOrEmpty(ipAddress))
                    {
                        workstation.IPAddress = ipAddress;
                    }
                    if (!string.IsNullOrEmpty(deviceType))
                    {
                        workstation.DeviceType = deviceType;
                    }
                    workstation.IsUsed = true;
                }

                return new Dictionary<string, object?>
                {
                    ["Workstations"] = new List<WorkstationModel> { data.WorkstationReply(workstation) },
                };
            }
        }

        /// <summary>
        /// Workstation (WorkstationID) + Store. Reply: RootResultConfiguration — the store's
        /// configuration rows (a row set for this workstation replaces the store row of the same
        /// name) and the sale types, their Visible/TicketNote taken from those rows.
        /// </summary>
        private static object GetConfigurations(PosRequest request)
        {
            var data = request.Data;
            var workstationId = Cell.String(request.FirstRow("Workstation"), "WorkstationID");
            lock (data.Sync)
            {
                var store = data.ResolveStore(request, out var requestedStore);
                if (store == null)
                {
                    return new Dictionary<string, object?>
                    {
                        ["Configuration"] = new List<Configuration>(),
                        ["SaleTypes"] = new List<SaleTypesModel>(),
                        ["ServerResponse"] = new List<object>(),
                        ["ERROR_TABLE"] = PosStore.UnknownStore(requestedStore),
                    };
                }
                var configuration = data.ConfigurationsFor(workstationId);
                return new Dictionary<string, object?>
                {
                    ["Configuration"] = configuration,
                    ["SaleTypes"] = data.SaleTypesFor(configuration),
                    ["ServerResponse"] = new List<object>(),
                };
            }
        }

        /// <summary>
        /// Employees (EmployeeCode = LoginName = the ID the user typed, StoreId) + Store.
        /// Reply: LoginDatasetModel — ERROR_TABLE (EMP0006 for an unknown or disabled ID),
        /// Employees, Session (a new session ID) and Rights (the rights of the employee's group).
        /// </summary>
        private static object Login(PosRequest request)
        {
            var data = request.Data;
            var row = request.FirstRow("Employees");
            var code = Cell.String(row, "EmployeeCode");
            if (string.IsNullOrWhiteSpace(code))
            {
                code = Cell.String(row, "LoginName");
            }
            code = code?.Trim();
            lock (data.Sync)
            {
                var store = data.ResolveStore(request, out var requestedStore);
                if (store == null)
                {
                    return LoginFailure(PosStore.UnknownStore(requestedStore));
                }
                var employee = string.IsNullOrEmpty(code) ? null : data.Employees.FirstOrDefault(e =>
                    (string.Equals(e.EmployeeCode, code, StringComparison.Ordinal) || string.Equals(e.LoginName, code, StringComparison.Ordinal))
                    && (string.IsNullOrEmpty(e.StoreID) || PosStore.SameId(e.StoreID, store.StoreID)));
                if (employee == null)
                {
                    return LoginFailure(Replies.Errors("EMP0006", "Employee code is invalid"));
                }
                if (!employee.Enable)
                {
                    return LoginFailure(Replies.Errors("EMP0006", $"Employee {employee.EmployeeID} is disabled"));
                }

                var session = new SessionRecord
                {
                    SessionID = Guid.NewGuid().ToString().ToUpperInvariant(),
                    EmployeeID = employee.EmployeeID,
                    StoreID = store.StoreID,
                    LoginTime = DateTime.Now,
                };
                data.Sessions[session.SessionID] = session;

                return new Dictionary<string, object?>
                {
                    ["ERROR_TABLE"] = new List<ErrorRow>(),
                    ["Employees"] = new List<EmployeeModel> { data.EmployeeReply(employee) },
                    ["Session"] = new List<SessionModel> { new SessionModel { SessionID = session.SessionID } },
                    ["Rights"] = data.RightsOf(data.GroupOf(employee)),
                };
            }
        }

        private static Dictionary<string, object?> LoginFailure(List<ErrorRow> errors)
        {
            return new Dictionary<string, object?>
            {
                ["ERROR_TABLE"] = errors,
                ["Employees"] = new List<EmployeeModel>(),
                ["Session"] = new List<SessionModel>(),
                ["Rights"] = new List<SecurityGroupRightDetails>(),
            };
        }

        /// <summary>
        /// SessionID, WorkstationID, Emplyees (the logged-in EmployeeModel) + Store. The
        /// employee ID is checked against the stored employees (EMP0006 if unknown); the log-out
        /// is recorded on the session, which stays usable (the app goes on using its token).
        /// Reply: {"Result":[{"IsOpenShift":…}],"Session":[…]} — the client only needs a
        /// non-empty body.
        /// </summary>
        private static object Logout(PosRequest request)
        {
            var data = request.Data;
            var sessionId = Cell.String(request.FirstRow("SessionID"), "SessionID")
                ?? Cell.String(request.FirstRowWithColumns("SessionID"), "SessionID");
            var workstationId = Cell.String(request.FirstRow("WorkstationID"), "WorkstationID");
            var employeeRow = request.FirstRow("Emplyees") ?? request.FirstRow("Employees");
            var employeeId = Cell.Int(employeeRow, "EmployeeID");
            lock (data.Sync)
            {
                var store = data.ResolveStore(request, out var requestedStore);
                if (store == null)
                {
                    return Replies.Error("STO0001", $"Store '{requestedStore}' is not known to this server");
                }
                var employee = employeeId == null ? null : data.Employees.FirstOrDefault(e => e.EmployeeID == employeeId.Value);
                if (employee == null)
                {
                    var shown = employeeId?.ToString() ?? Cell.String(employeeRow, "EmployeeID") ?? "(none)";
                    return Replies.Error("EMP0006", $"Employee ID {shown} is invalid");
                }

                var closed = new List<SessionModel>();
                foreach (var session in data.Sessions.Values.Where(s => s.EmployeeID == employee.EmployeeID && s.LogoutTime == null
                    && (string.IsNullOrEmpty(sessionId) || PosStore.SameId(s.SessionID, sessionId))))
                {
                    session.LogoutTime = DateTime.Now;
                    closed.Add(new SessionModel { SessionID = session.SessionID });
                }

                return new Dictionary<string, object?>
                {
                    ["ERROR_TABLE"] = new List<ErrorRow>(),
                    ["Result"] = new[] { new { IsOpenShift = !string.IsNullOrEmpty(workstationId) && data.OpenShiftWorkstations.Contains(workstationId) } },
                    ["Session"] = closed,
                    ["Employees"] = new List<EmployeeModel> { data.EmployeeReply(employee) },
                };
            }
        }
    }
}
