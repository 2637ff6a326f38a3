using System.Collections.Generic;
using SolroNia.Model;
using SolroNia.Model.RootObject;
using SolroNia.Models;

namespace SolroNia.DatasetModels
{
    /// <summary>
    /// Reply of the time-clock calls: the RootResultTimeClock lists plus the error rows and the
    /// employee's rights.
    /// </summary>
    public class TimeClockDatasetModel : RootResultTimeClock
    {
        public List<ERROR_TABLEModel> Error_Tables { get; set; }
        public List<SecurityGroupRightDetails> Rights { get; set; }
    }
}
