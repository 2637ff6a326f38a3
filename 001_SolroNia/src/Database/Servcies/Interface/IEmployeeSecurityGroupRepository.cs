/*
 * Declares disposable CRUD access to EmployeeSecurityGroup records keyed by a string ID. Callers
 * can fetch one or all records, insert, update, delete one, or remove every row through
 * DeleteAllEmployeeSecurityGroups.
 */
using System;
using System.Collections.Generic;
using SolroNia.Model;


namespace SolroNia.Database.Servcies.Interface
{
    public interface IEmployeeSecurityGroupRepository:IDisposable
    {
        List<EmployeeSecurityGroup> GetAllEmployeeSecurityGroupsData();
        EmployeeSecurityGroup GetEmployeeSecurityGroupData(string EmployeeSecurityGroupID);
        void DeleteAllEmployeeSecurityGroups();
        void DeleteEmployeeSecurityGroup(string  EmployeeSecurityGroupID);
        void InsertEmployeeSecurityGroup(EmployeeSecurityGroup EmployeeSecurityGroup);
        void UpdateEmployeeSecurityGroup(EmployeeSecurityGroup EmployeeSecurityGroup);
    }
}
