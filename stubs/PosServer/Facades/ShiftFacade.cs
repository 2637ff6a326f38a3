// Part of the stand-in for the POS back-end (which can't be had here): the "Security" facade,
// shift part (Services/Data/Start_EndShiftService.cs, SecurityService.InitializeWorkstation and
// CheckOpenShift): a workstation's shift is opened with the cash in the drawer and closed with it.
using PosServer.Data;
using PosServer.Wire;

namespace PosServer.Facades
{
    public static class ShiftFacade
    {
        public const string Name = "Security";

        public static void Register(Dispatcher dispatcher)
        {
            dispatcher.Add(Name, "InitializeWorkstation", InitializeWorkstation);
            dispatcher.Add(Name, "openAmount", OpenAmount);
            dispatcher.Add(Name, "closeAmount", CloseAmount);
            dispatcher.Add(Name, "CheckOpenShift", CheckOpenShift);
        }

        private static Dictionary<string, object?> Result(PosStore data, string? workstationId, ShiftRecord? shift)
        {
            return new Dictionary<string, object?>
            {
                ["ERROR_TABLE"] = new List<ErrorRow>(),
                ["Result"] = new[] { new { IsOpenShift = workstationId != null && data.OpenShiftWorkstations.Contains(workstationId) } },
                ["Shift"] = shift == null ? new List<ShiftRecord>() : new List<ShiftRecord> { shift },
            };
        }

        private static WorkstationModel? Workstation(PosStore data, string? workstationId)
        {
            return data.Workstations.FirstOrDefault(w => PosStore.SameId(w.WorkstationID, workstationId));
        }

        private static ShiftRecord? OpenShift(PosStore data, string? workstationId)
        {
            return data.Shifts.LastOrDefault(s => s.CloseTime == null && PosStore.SameId(s.WorkstationID, workstationId));
        }

        /// <summary>Workstation (WorkstationID, RunningMode), Store: the workstation must be known.</summary>
        private static object InitializeWorkstation(PosRequest request)
        {
            var data = request.Data;
            var workstationId = Cell.String(request.FirstRow("Workstation"), "WorkstationID");
            lock (data.Sync)
            {
                var workstation = Workstation(data, workstationId);
                if (workstation == null)
                {
                    return Replies.Error("WKS0001", $"Workstation '{workstationId}' is not known to this server");
                }
                return Result(data, workstation.WorkstationID, OpenShift(data, workstation.WorkstationID));
            }
        }

        /// <summary>
        /// SessionID, Workstation, OpeningAmount (OpeningAmount, WorkstationID, StoreID): opens a
        /// shift of the workstation with that amount; refused while one is open.
        /// </summary>
        private static object OpenAmount(PosRequest request)
        {
            var data = request.Data;
            var row = request.FirstRow("OpeningAmount");
            var workstationId = Cell.String(row, "WorkstationID") ?? Cell.String(request.FirstRow("Workstation"), "WorkstationID");
            var sessionId = Cell.String(request.FirstRow("SessionID"), "SessionID");
            lock (data.Sync)
            {
                var workstation = Workstation(data, workstationId);
                if (workstation == null)
                {
                    return Replies.Error("WKS0001", $"Workstation '{workstationId}' is not known to this server");
                }
                if (OpenShift(data, workstation.WorkstationID) != null)
                {
                    return Replies.Error("SHF0001", $"A shift is already open on {workstation.WorkstationName}");
                }
                data.Sessions.TryGetValue(sessionId ?? string.Empty, out var session);
                var shift = new ShiftRecord
                {
                    ShiftID = Guid.NewGuid().ToString().ToUpperInvariant(),
                    WorkstationID = workstation.WorkstationID,
                    StoreID = Cell.String(row, "StoreID") ?? workstation.StoreID,
                    EmployeeID = session?.EmployeeID,
                    OpeningAmount = Cell.Decimal(row, "OpeningAmount") ?? 0,
                    OpenTime = data.Now(),
                };
                data.Shifts.Add(shift);
                data.OpenShiftWorkstations.Add(workstation.WorkstationID);
                return Result(data, workstation.WorkstationID, shift);
            }
        }

        /// <summary>
        /// SessionID, Workstation, ClosingAmount (ClosingAmount, WorkstationID, StoreID): closes
        /// the workstation's open shift with that amount.
        /// </summary>
        private static object CloseAmount(PosRequest request)
        {
            var data = request.Data;
            var row = request.FirstRow("ClosingAmount");
            var workstationId = Cell.String(row, "WorkstationID") ?? Cell.String(request.FirstRow("Workstation"), "WorkstationID");
            lock (data.Sync)
            {
                var shift = OpenShift(data, workstationId);
                if (shift == null)
                {
                    return Replies.Error("SHF0002", $"No shift is open on workstation '{workstationId}'");
                }
                shift.ClosingAmount = Cell.Decimal(row, "ClosingAmount") ?? 0;
                shift.CloseTime = data.Now();
                data.OpenShiftWorkstations.Remove(shift.WorkstationID);
                return Result(data, shift.WorkstationID, shift);
            }
        }

        /// <summary>Params (WorkstationID, StoreID), Store. Reply: {"Result":[{"IsOpenShift":…}]}.</summary>
        private static object CheckOpenShift(PosRequest request)
        {
            var data = request.Data;
            var workstationId = Cell.String(request.FirstRow("Params"), "WorkstationID");
            lock (data.Sync)
            {
                return Result(data, workstationId, OpenShift(data, workstationId));
            }
        }
    }
}
