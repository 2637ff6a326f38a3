/*
 * SQLite row for a category. It holds codes and tax links, margin and markup, parent and child
 * links, a kitchen link, button styling, and one nullable flag for each sales channel that decides
 * whether the category shows there. The integer id is the primary key, so each category is keyed
 * by number rather than by code.
 */
using SQLite;

namespace SolroNia.Model
{
    public class Category
    {
        [PrimaryKey]
        public int id { get; set; }

        public string Code { get; set; }

        public string name { get; set; }

        public string TaxCode { get; set; }

        public double Margin { get; set; }

        public double Markup { get; set; }

        public string Description { get; set; }

        public int Level { get; set; }

        public string TaxCodeID { get; set; }

        public int ParentDeptID { get; set; }

        public int ChildDeptID { get; set; }

        public int range { get; set; }
        
        public int KitchenID { get; set; }

        public string BackgroundColor { get; set; }

        public string TextColor { get; set; }

        public string Font { get; set; }

        public int ButtonHeight { get; set; }

        public int ButtonWidth { get; set; }

        /// <summary>
        /// This is an int rather than a bool, unlike the nullable IsShowOn flags below, so callers
        /// compare it with a number.
        /// </summary>
        public int visible { get; set; }

        /// <summary>
        /// Each IsShowOn flag is nullable, so it has three states. Null is a separate state from
        /// false, and every reader has to decide how to treat it.
        /// </summary>
        public bool? IsShowOnPOS { get; set; }

        public bool? IsShowOnSelfOrder { get; set; }

        public bool? IsShowOnQuickService { get; set; }

        public bool? IsShowOnFullService { get; set; }

        public bool? IsShowOnDoorDash { get; set; }

        public bool? IsShowOnGrubHub { get; set; }

        public bool? IsShowOnUberEat { get; set; }

        public bool? IsShowOnDelivery { get; set; }

        public bool? IsShowOnPostmates { get; set; }

        public bool? IsShowOnBento { get; set; }

        public bool? IsShowOnBentocart { get; set; }

        public bool? IsShowOnFuanTuan { get; set; }

        public bool? IsShowOnTock { get; set; }

        public bool? IsShowOnTuango { get; set; }

        public bool? IsShowOnWalkin { get; set; }
    }
}
