// Part of the stand-in for the POS back-end (which can't be had here): what the time clock and
// the shifts keep: employees' roles (seed), clock records with their breaks, and the
// workstations' shifts with their opening and closing cash amounts.
using System.Globalization;

namespace PosServer.Data
{
    /// <summary>A role an employee may clock in under (seed "EmployeeRoles"; client EmployeeRoleModel).</summary>
    public sealed class EmployeeRoleSeed
    {
        public int EmployeeID { get; set; }
        public int RolesID { get; set; }
        public string? RolesName { get; set; }
    }

    /// <summary>A break inside a clock record: OutType 1 rest, 2 meal; End null while on it.</summary>
    public sealed class BreakRecord
    {
        public string TimeClockDetailID { get; set; } = string.Empty;
        public int OutType { get; set; }
        public DateTime Start { get; set; }
        public DateTime? End { get; set; }
    }

    /// <summary>One clock-in to clock-out of an employee; Out null while clocked in.</summary>
    public sealed class TimeClockRecord
    {
        public string TimeClockID { get; set; } = string.Empty;
        public int EmployeeID { get; set; }
        public int RolesID { get; set; }
        public string? RolesName { get; set; }
        public string? StoreID { get; set; }
        public string? ShiftID { get; set; }
        public DateTime In { get; set; }
        public DateTime? Out { get; set; }
        public List<BreakRecord> Breaks { get; } = new List<BreakRecord>();

        public BreakRecord? OpenBreak => Breaks.LastOrDefault(b => b.End == null);

        public TimeSpan BreakTime => Breaks.Where(b => b.End != null).Aggregate(TimeSpan.Zero, (sum, b) => sum + (b.End!.Value - b.Start));

        /// <summary>Time worked: in to out (or to the given time while open) less the breaks.</summary>
        public TimeSpan Worked(DateTime now) => (Out ?? now) - In - BreakTime;
    }

    /// <summary>A shift of a workstation: opened with an amount, closed with another.</summary>
    public sealed class ShiftRecord
    {
        public string ShiftID { get; set; } = string.Empty;
        public string WorkstationID { get; set; } = string.Empty;
        public string? StoreID { get; set; }
        public int? EmployeeID { get; set; }
        public decimal OpeningAmount { get; set; }
        public DateTime OpenTime { get; set; }
        public decimal? ClosingAmount { get; set; }
        public DateTime? CloseTime { get; set; }
    }

    /// <summary>The client's time format (TimeClockViewModel asks the server time in it).</summary>
    public static class ClockText
    {
        public const string Format = "MM/dd/yyyy hh:mm tt";

        public static string Of(DateTime? time) => time?.ToString(Format, CultureInfo.InvariantCulture) ?? string.Empty;

        public static string Span(TimeSpan span) => $"{(int)span.TotalHours:00}:{span.Minutes:00}:{span.Seconds:00}";

        public static DateTime? Parse(string? text)
        {
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var time) ? time : null;
        }
    }
}
