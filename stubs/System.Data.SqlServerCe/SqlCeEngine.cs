// Stand-in for SQL Server Compact 4.0's engine (System.Data.SqlServerCe), which no registry
// serves. It holds only the members WXLog calls; on Windows, WXLog.csproj references the installed
// engine instead.
namespace System.Data.SqlServerCe
{
    public class SqlCeEngine
    {
        public SqlCeEngine(string connectionString)
        {
        }

        public void Compact(string destinationConnectionString)
        {
            throw new NotSupportedException("SQL Server Compact 4.0 is not installed.");
        }
    }
}
