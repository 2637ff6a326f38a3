/*
 * Declares disposable CRUD access to Configuration records: one read by string ID, a read of all
 * rows, single and bulk delete, insert and update.
 */
using System;
using System.Collections.Generic;
using SolroNia.Model;


namespace SolroNia.Database.Servcies.Interface
{
    public interface IConfigurationRepository:IDisposable
    {
        List<Configuration> GetAllConfigurationsData();
        Configuration GetConfigurationData(string ConfigurationID);
        void DeleteAllConfigurations();
        void DeleteConfiguration(string ConfigurationID);
        void InsertConfiguration(Configuration Configuration);
        void UpdateConfiguration(Configuration Configuration);
    }
}
