/*
 * Links an item to a department, with an isEnable flag for that pairing.
 */
namespace SolroNia.Model
{
    public class ItemDepartmentModifiers
    {
        public string ItemDepartmentModifierID { get; set; }

        public string ItemID { get; set; }

        public int DepartmentID { get; set; }

        public bool isEnable { get; set; }

    }
}
