// Part of the stand-in for the POS back-end (which can't be had here): the "Employee" facade,
// time-clock part (Services/Data/TimeClockService.cs, ViewModels/TimeClockViewModel.cs), and the
// server time (phone GetDateTimeServer / GetDateTimeServerForSOrder). Replies carry their errors
// in "Error_Tables", the key the client's TimeClockDatasetModel reads.
using System.Globalization;
using System.Text;
using PosServer.Data;
using PosServer.Wire;

namespace PosServer.Facades
{
    public static class TimeClockFacade
    {
        public static void Register(Dispatcher dispatcher)
        {
            dispatcher.Add(EmployeeFacade.Name, "Authentication", Authentication);
            dispatcher.Add(EmployeeFacade.Name, "ClockIn", ClockIn);
            dispatcher.Add(EmployeeFacade.Name, "ClockOut", ClockOut);
            dispatcher.Add(EmployeeFacade.Name, "ClockOutForTimeClockDetail", StartBreak);
            dispatcher.Add(EmployeeFacade.Name, "ClockInForTimeClockDetail", EndBreak);
            dispatcher.Add(EmployeeFacade.Name, "GenerateEmployeeTimeClockReport", Report);
            dispatcher.Add(PhoneRequests.Facade, "GetDateTimeServer", ServerTime);
            dispatcher.Add(PhoneRequests.Facade, "GetDateTimeServerForSOrder", ServerTime);
        }

        /// <summary>Payload: a .NET date format (or nothing). Reply: the server's time in it, as text.</summary>
        private static object ServerTime(PosRequest request)
        {
            var now = request.Data.Now();
            try
            {
                return now.ToString(string.IsNullOrWhiteSpace(request.Raw) ? "G" : request.Raw, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return now.ToString("G", CultureInfo.InvariantCulture);
            }
        }

        private static Dictionary<string, object?> Failure(string code, string message)
        {
            return new Dictionary<string, object?> { ["Error_Tables"] = Replies.Errors(code, message) };
        }

        private static Dictionary<string, object?> Reply(params (string Key, object? Value)[] entries)
        {
            var reply = new Dictionary<string, object?> { ["Error_Tables"] = new List<ErrorRow>() };
            foreach (var (key, value) in entries)
            {
                reply[key] = value;
            }
            return reply;
        }

        private static object Row(TimeClockRecord record, PosStore data)
        {
            return new
            {
                record.TimeClockID,
                record.EmployeeID,
                record.RolesID,
                record.StoreID,
                record.ShiftID,
                DateTimeIn = ClockText.Of(record.In),
                DateTimeOut = ClockText.Of(record.Out ?? record.In),
                TimeElapsed = ClockText.Span(record.Worked(data.Now())),
                OutType = 0,
            };
        }

        /// <summary>The latest break of a record: its type while on it, 0 once back.</summary>
        private static List<object> DetailRows(TimeClockRecord record)
        {
            var last = record.Breaks.LastOrDefault();
            if (last == null)
            {
                return new List<object>();
            }
            return new List<object>
            {
                new
                {
                    TimeCLockDetailID = last.TimeClockDetailID,
                    record.TimeClockID,
                    DateTimeIn = ClockText.Of(last.End ?? last.Start),
                    DateTimeOut = ClockText.Of(last.Start),
                    ClockStatus = last.End != null,
                    Notes = string.Empty,
                    OutType = last.End == null ? last.OutType : 0,
                    FullDateTimeIn = ClockText.Of(last.End ?? last.Start),
                    TimeElapsed = ClockText.Span((last.End ?? last.Start) - last.Start),
                },
            };
        }

        private static TimeClockRecord? OpenRecord(PosStore data, string? timeClockId)
        {
            return data.TimeClocks.FirstOrDefault(t => t.Out == null && PosStore.SameId(t.TimeClockID, timeClockId));
        }

        /// <summary>
        /// Employees (EmployeeCode, WorkstationID, StoreID), Fingerprint, Store. Reply: the
        /// employee, the store's open shift, the employee's open clock record with its latest
        /// break, and the employee's roles; an unknown or disabled code gives EMP0006.
        /// </summary>
        private static object Authentication(PosRequest request)
        {
            var data = request.Data;
            var row = request.FirstRow("Employees");
            var code = Cell.String(row, "EmployeeCode")?.Trim();
            var workstationId = Cell.String(row, "WorkstationID");
            lock (data.Sync)
            {
                var store = data.ResolveStore(request, out var requestedStore);
                if (store == null)
                {
                    return Failure("STO0001", $"Store '{requestedStore}' is not known to this server");
                }
                var employee = data.Employees.FirstOrDefault(e => !string.IsNullOrEmpty(code)
                    && string.Equals(e.EmployeeCode, code, StringComparison.OrdinalIgnoreCase)
                    && (string.IsNullOrEmpty(e.StoreID) || PosStore.SameId(e.StoreID, store.StoreID)));
                if (employee == null || !employee.Enable)
                {
                    return Failure("EMP0006", $"Employee ID {code} is invalid");
                }

                var shift = data.Shifts.Where(s => s.CloseTime == null && PosStore.SameId(s.StoreID, store.StoreID))
                    .OrderByDescending(s => PosStore.SameId(s.WorkstationID, workstationId))
                    .FirstOrDefault();
                var record = data.TimeClocks.LastOrDefault(t => t.EmployeeID == employee.EmployeeID && t.Out == null);
                return Reply(
                    ("Employees", new List<EmployeeModel> { data.EmployeeReply(employee) }),
                    ("Shift", shift == null ? new List<object>() : new List<object> { new { shift.ShiftID } }),
                    ("TimeClock", record == null ? new List<object>() : new List<object> { Row(record, data) }),
                    ("TimeClockDetail", record == null ? new List<object>() : DetailRows(record)),
                    ("EmployeeRoleModels", data.EmployeeRoles.Where(r => r.EmployeeID == employee.EmployeeID)
                        .Select(r => new { r.RolesID, r.RolesName, Selected = false }).ToList()));
            }
        }

        /// <summary>
        /// TimeClock (EmployeeID, RolesID, StoreID, ShiftID, DateTimeIn), Store. Opens a clock
        /// record; refused while the employee is still clocked in.
        /// </summary>
        private static object ClockIn(PosRequest request)
        {
            var data = request.Data;
            var row = request.FirstRow("TimeClock");
            var employeeId = Cell.Int(row, "EmployeeID");
            lock (data.Sync)
            {
                var employee = data.Employees.FirstOrDefault(e => e.EmployeeID == employeeId && e.Enable);
                if (employee == null)
                {
                    return Failure("EMP0006", $"Employee ID {employeeId} is invalid");
                }
                if (data.TimeClocks.Any(t => t.EmployeeID == employee.EmployeeID && t.Out == null))
                {
                    return Failure("TCK0001", $"{employee.FullName} is already clocked in");
                }
                var rolesId = Cell.Int(row, "RolesID") ?? 0;
                var record = new TimeClockRecord
                {
                    TimeClockID = Guid.NewGuid().ToString().ToUpperInvariant(),
                    EmployeeID = employee.EmployeeID,
                    RolesID = rolesId,
                    RolesName = data.EmployeeRoles.FirstOrDefault(r => r.EmployeeID == employee.EmployeeID && r.RolesID == rolesId)?.RolesName,
                    StoreID = Cell.String(row, "StoreID") ?? employee.StoreID,
                    ShiftID = Cell.String(row, "ShiftID"),
                    In = ClockText.Parse(Cell.String(row, "DateTimeIn")) ?? data.Now(),
                };
                data.TimeClocks.Add(record);
                return Reply(("TimeClock", new List<object> { Row(record, data) }), ("TimeClockDetail", new List<object>()));
            }
        }

        /// <summary>
        /// TimeClock (TimeClockID, DateTimeOut), dtEmployeeReport, SessionID, Store. Closes the
        /// record (and a break still open) at DateTimeOut. Reply: the record with the time worked
        /// (breaks excluded) as TimeElapsed, and the employee's rights.
        /// </summary>
        private static object ClockOut(PosRequest request)
        {
            var data = request.Data;
            var row = request.FirstRow("TimeClock");
            lock (data.Sync)
            {
                var record = OpenRecord(data, Cell.String(row, "TimeClockID"));
                if (record == null)
                {
                    return Failure("TCK0002", "This time clock is not open");
                }
                var time = ClockText.Parse(Cell.String(row, "DateTimeOut")) ?? data.Now();
                if (record.OpenBreak != null)
                {
                    record.OpenBreak.End = time;
                }
                record.Out = time;
                var employee = data.Employees.FirstOrDefault(e => e.EmployeeID == record.EmployeeID);
                return Reply(
                    ("TimeClock", new List<object> { Row(record, data) }),
                    ("Rights", employee == null ? new List<SecurityGroupRightDetails>() : data.RightsOf(data.GroupOf(employee))));
            }
        }

        /// <summary>TimeClock (TimeClockID, DateTimeOut, OutType 1 rest / 2 meal), Store: starts a break.</summary>
        private static object StartBreak(PosRequest request)
        {
            var data = request.Data;
            var row = request.FirstRow("TimeClock");
            var outType = Cell.Int(row, "OutType") ?? 0;
            lock (data.Sync)
            {
                var record = OpenRecord(data, Cell.String(row, "TimeClockID"));
                if (record == null)
                {
                    return Failure("TCK0002", "This time clock is not open");
                }
                if (outType != 1 && outType != 2)
                {
                    return Failure("TCK0003", $"Unknown break type {outType}");
                }
                if (record.OpenBreak != null)
                {
                    return Failure("TCK0004", "A break is already open");
                }
                record.Breaks.Add(new BreakRecord
                {
                    TimeClockDetailID = Guid.NewGuid().ToString().ToUpperInvariant(),
                    OutType = outType,
                    Start = ClockText.Parse(Cell.String(row, "DateTimeOut")) ?? data.Now(),
                });
                return Reply(("TimeClockDetail", DetailRows(record)));
            }
        }

        /// <summary>TimeClockDetail (TimeClockID, DateTimeIn), Store: ends the open break.</summary>
        private static object EndBreak(PosRequest request)
        {
            var data = request.Data;
            var row = request.FirstRow("TimeClockDetail");
            lock (data.Sync)
            {
                var record = OpenRecord(data, Cell.String(row, "TimeClockID"));
                var open = record?.OpenBreak;
                if (record == null || open == null)
                {
                    return Failure("TCK0005", "No break is open");
                }
                open.End = ClockText.Parse(Cell.String(row, "DateTimeIn")) ?? data.Now();
                return Reply(("TimeClockDetail", DetailRows(record)));
            }
        }

        /// <summary>
        /// dtEmployeeReport (EmployeeID, EmployeeName, StartDate, EndDate, StoreID), Store. Prints
        /// (console and PrintedTexts) the employee's clock records that began in the range: in,
        /// out, breaks, time worked, and the total.
        /// </summary>
        private static object Report(PosRequest request)
        {
            var data = request.Data;
            var row = request.FirstRow("dtEmployeeReport");
            var employeeId = Cell.Int(row, "EmployeeID");
            var from = ClockText.Parse(Cell.String(row, "StartDate")) ?? DateTime.MinValue;
            var to = ClockText.Parse(Cell.String(row, "EndDate")) ?? DateTime.MaxValue;
            lock (data.Sync)
            {
                var employee = data.Employees.FirstOrDefault(e => e.EmployeeID == employeeId);
                if (employee == null)
                {
                    return Failure("EMP0006", $"Employee ID {employeeId} is invalid");
                }
                var store = data.ResolveStore(request, out _) ?? data.Stores[0];
                var now = data.Now();
                var records = data.TimeClocks.Where(t => t.EmployeeID == employee.EmployeeID && t.In >= from && t.In <= to).ToList();
                var text = new StringBuilder();
                text.AppendLine(store.StoreName);
                text.AppendLine($"TIME CLOCK REPORT  {employee.FullName}  {ClockText.Of(from)} - {ClockText.Of(to)}");
                foreach (var record in records)
                {
                    text.AppendLine($"{record.RolesName ?? "-"}  in {ClockText.Of(record.In)}  out {(record.Out == null ? "(open)" : ClockText.Of(record.Out))}  breaks {ClockText.Span(record.BreakTime)}  worked {ClockText.Span(record.Worked(now))}");
                }
                var total = records.Aggregate(TimeSpan.Zero, (sum, r) => sum + r.Worked(now));
                text.AppendLine($"TOTAL WORKED {ClockText.Span(total)}");
                var output = $"[Printer] Time clock report{Environment.NewLine}{text}";
                data.PrintedTexts.Add(output);
                Console.WriteLine(output);
                return Reply();
            }
        }
    }
}
