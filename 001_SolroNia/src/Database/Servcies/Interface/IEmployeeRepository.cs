/*
 * Declares disposable CRUD access to Employee records. Unlike most sibling repositories, its get
 * and delete methods take an int ID rather than a string.
 */
using System;
using System.Collections.Generic;
using SolroNia.Model;


namespace SolroNia.Database.Servcies.Interface
{
    public interface IEmployeeRepository:IDisposable
    {
        List<Employee> GetAllEmployeesData();
        Employee GetEmployeeData(int EmployeeID);
        void DeleteAllEmployees();
        void DeleteEmployee(int EmployeeID);
        void InsertEmployee(Employee Employee);
        void UpdateEmployee(Employee Employee);
    }
}
