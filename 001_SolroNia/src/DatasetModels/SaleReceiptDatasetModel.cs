using System.Collections.Generic;

namespace SolroNia.DatasetModels
{
    /// <summary>
    /// Reply listing receipts, for example the open receipts of a table.
    /// </summary>
    public class SaleReceiptDatasetModel
    {
        public List<SaleReceiptModel> SaleReceipts { get; set; }
    }
}
