/*
 * Carries table identity, guest count, numeric status and a self-order flag for a sale.
 */
namespace SolroNia.Model.Class.FullService
{
	public class Cls_ParamsForSale
	{
		public string TableID { get; set; }
		public string TableName { get; set; }
		public int NumberOfGuests { get; set; }
		public bool CallFromSelfOrder { get; set; }
		public int TableStatus { get; set; }
	} 
}
