using System.Collections.Generic;

namespace SolroNia.DatasetModels
{
    /// <summary>
    /// Reply listing the printers the workstation can print to.
    /// </summary>
    public class PrinterDatasetModel
    {
        public List<PrinterModel> Printer { get; set; }
    }

    /// <summary>
    /// One printer of PrinterDatasetModel.Printer.
    /// </summary>
    public class PrinterModel
    {
        public string printerName { get; set; }
    }
}
