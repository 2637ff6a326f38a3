/*
 * Values are implicit, starting at 0 in declaration order, so inserting a member anywhere shifts
 * the number of every member after it.
 */
using System;

namespace SolroNia.Utility.Enum
{
    public enum eTable
    {
        SittingAreas,
        Departments,
        Items,
        Tables,
        TaxCodes,
        TaxCodeDetails,
        TaxAuthorities,
        ItemDepartmentModifiers,
        ForceModifierTemplates,
        Configurations,
        Employees,
        /// <summary>
        /// None sits in the middle at 11, not at 0 or the end.
        /// </summary>
        None,
        AutoGetMenuAllTablet,
        SecurityGroupRightDetails,
        EmployeeSecurityGroup,
        TerminalDetails,
        TimeCategories,
        TimeCategoryDetails


    }
}
