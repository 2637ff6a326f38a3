/*
 * Holds the reference data lists as one object: categories, items, areas, staff, tables, tax
 * setup, modifiers, stores and security rights. Each list property stays null until assigned, so
 * code that reads a list it has not filled must check for null first.
 */
using SolroNia.Models;
using System.Collections.Generic;

namespace SolroNia.Model.RootObject
{
    public class RootModel
    {
        public List<Category> Category { get; set; }
        public List<Item> Items { get; set; }
        public List<Area> Areas { get; set; }
        public List<Employee> Employees { get; set; }
        public List<Table> Tables { get; set; }
        public List<ForcedModifier> ForcedModifiers { get; set; }
        public List<TaxCode> TaxCodes { get; set; }
        public List<TaxCodeDetail> TaxCodeDetails { get; set; }
        public List<TaxAuthority> TaxAuthorities { get; set; }
        public List<ItemDepartmentModifiers> ItemDepartmentModifiers { get; set; }
        public List<StoreModel> Stores { get; set; }
        public List<ForceModifierTemplates> ForceModifierTemplateTable { get; set; }
        public List<AutoSendMesssage> AutoSendMesssage { get; set; }
        public List<EmployeeSecurityGroup> EmployeeSecurityGroups { get; set; }
        public List<SecurityGroupRightDetails> SecurityGroupRightDetails { get; set; }
    }
}
