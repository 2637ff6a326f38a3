/*
 * Declares clock-in, clock-out and time-clock login calls. Each one takes its input as a DataSet
 * and returns a string.
 */
using System.Data;

namespace SolroNia.Contracts.Data
{
    public interface ITimeClockService
    {
        string ClockIn(DataSet dataSet);
        string ClockOut(DataSet dataSet);
        string LoginForTimeClock(DataSet dataSet);
        string ClockOutForTimeClockDetail(DataSet dataSet);
        string ClockInForTimeClockDetail(DataSet dataSet);
    }
}
