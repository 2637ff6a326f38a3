/*
 * SQLite row holding one named configuration value for a workstation, with a level and an enable
 * switch, keyed by ConfigurationID.
 */
using SQLite;

namespace SolroNia.Model
{
    public class Configuration
    {
        [PrimaryKey]
        public string ConfigurationID { get; set; }
        public string ConfigurationName { get; set; }
        public string ConfigurationValue { get; set; }
        public string WorkstationID { get; set; }
        public int ConfigurationLevel { get; set; }
        public bool Enable { get; set; }
    }
}
