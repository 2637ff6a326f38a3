/*
 * SQLite row that keeps one long version number per table name.
 */
using System;
using SQLite;

namespace SolroNia.Model
{
    public class AutoSendMesssage
    {
        /// <summary>
        /// The table name is the key, so each table has at most one version row.
        /// </summary>
        [PrimaryKey]
        public string TableName { get; set; }
        public long Version { get; set; }
    }
}
