/*
 * Pairs an integer identifier with a display name for one discount.
 */
namespace SolroNia.Model.Class.Discount
{
    public class ClsDiscount
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
