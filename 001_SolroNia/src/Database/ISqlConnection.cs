/*
 * Supplies the SQLite connection that the local database code works through.
 */
using SQLite;

namespace SolroNia.Database
{
    public interface ISqlConnection
    {
        SQLiteConnection GetConnection();
    }
}
