/*
 * Declares disposable CRUD access to SecurityGroupRightDetails records keyed by a string ID. The
 * plural members add s to the type name, giving GetAllSecurityGroupRightDetailssData and
 * DeleteAllSecurityGroupRightDetailss, which callers must use as spelled.
 */
using System;
using System.Collections.Generic;
using SolroNia.Model;


namespace SolroNia.Database.Servcies.Interface
{
    public interface ISecurityGroupRightDetailsRepository:IDisposable
    {
        List<SecurityGroupRightDetails> GetAllSecurityGroupRightDetailssData();
        SecurityGroupRightDetails GetSecurityGroupRightDetailsData(string SecurityGroupRightDetailsID);
        void DeleteAllSecurityGroupRightDetailss();
        void DeleteSecurityGroupRightDetails(string SecurityGroupRightDetailsID);
        void InsertSecurityGroupRightDetails(SecurityGroupRightDetails SecurityGroupRightDetails);
        void UpdateSecurityGroupRightDetails(SecurityGroupRightDetails SecurityGroupRightDetails);
    }
}
