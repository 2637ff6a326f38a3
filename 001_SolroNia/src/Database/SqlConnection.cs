using System;
using System.IO;
using SolroNia.Database;
using SQLite;
using Xamarin.Forms;

[assembly: Dependency(typeof(SqlConnection))]
namespace SolroNia.Database
{
    /// <summary>
    /// Opens the local cache: one SQLite file in the app's data folder, shared by all threads.
    /// </summary>
    public class SqlConnection : ISqlConnection
    {
        public SQLiteConnection GetConnection()
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            Directory.CreateDirectory(folder);
            return new SQLiteConnection(Path.Combine(folder, "SolroNia.db3"));
        }
    }
}
