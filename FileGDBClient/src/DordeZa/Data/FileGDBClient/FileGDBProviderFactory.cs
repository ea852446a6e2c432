/*
 * Supplies the FileGDB implementations of the ADO.NET base types through DbProviderFactory, so
 * generic data code can build connections, commands, command builders and adapters without naming
 * FileGDB classes. Each Create method returns a new, unconfigured object on every call and keeps
 * no state.
 */
using System.Data.SqlClient;
using System.Data.SqlTypes;
using DordeZa.Data.GeoDataClient;
using System.Data.Common;


namespace DordeZa.Data.FileGDBClient
{
    /// <summary>
    /// A provider factory
    /// </summary>
    public class FileGDBProviderFactory : DbProviderFactory
    {
        private static FileGDBProviderFactory FACTORY_INSTANCE;

        /// <summary>
        ///     Creates a new provider factory.
        /// </summary>
        public FileGDBProviderFactory()
        {
            

        }

        /// <summary>
        ///     Returns a new FileGDBCommand object.
        /// </summary>
        /// <returns>A new FileGDBCommand object.</returns>
        public override DbCommand CreateCommand()
        {
            return new FileGDBCommand();
        }


        public override DbCommandBuilder CreateCommandBuilder()
        {
            return new FileGDBCommandBuilder();
        }

        public override DbConnection CreateConnection()
        {
            return new FileGDBConnection();
        }

        public override DbDataAdapter CreateDataAdapter()
        {
            return new FileGDBDataAdapter();
        }

        public override DbParameter CreateParameter()
        {
            // Parameters come from the shared GeoDataClient namespace rather than a
            // FileGDB-specific class, so callers receive a GeoDataParameter.
            return new GeoDataParameter();
        }
    }
}
