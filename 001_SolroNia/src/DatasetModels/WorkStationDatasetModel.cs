using System.Collections.Generic;
using SolroNia.Models;

namespace SolroNia.DatasetModels
{
    /// <summary>
    /// Reply holding the workstation record(s).
    /// </summary>
    public class WorkStationDatasetModel
    {
        public List<WorkstationModel> Workstations { get; set; }
    }
}
