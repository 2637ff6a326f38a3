using SolroNia.Model;

namespace SolroNia.DatasetModels
{
    /// <summary>
    /// A receipt header of SaleReceiptDatasetModel: the SaleReceipts columns plus the name of the
    /// receipt's table.
    /// </summary>
    public class SaleReceiptModel : SaleReceipts
    {
        public string TableName { get; set; }
    }
}
