/*
 * Carries one receipt detail, its forced-modifier sub item and the full detail list together as
 * one object.
 */
using System.Collections.Generic;

namespace SolroNia.Model.CustomObject
{
    public class EditForceMoidifierModel
    {
        public ItemViewModel SalesReceiptDetail { get; set; }
        public SubItemViewModel SubForceModifier { get; set; }
        public List<ItemViewModel> ListSalesReceiptDetails { get; set; }
    }
}
