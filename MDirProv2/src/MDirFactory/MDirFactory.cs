/*
 * Provider factory that creates this provider's command, connection, connection string builder and
 * data adapter, each one new and unconfigured. The static constructor makes a single shared
 * instance and publishes it through Instance.
 */
using System.Data.Common;

namespace RENRITIA.MDirProv2
{
    public class MDirFactory: DbProviderFactory
    {
        public override DbCommand CreateCommand()
        {
            return new MDirCommand();
        }

        public override DbConnection CreateConnection()
        {
            return new MDirConnection();
        }

        public override DbConnectionStringBuilder CreateConnectionStringBuilder()
        {
            return new MDirConnectionStringBuilder();
        }

        public override DbDataAdapter CreateDataAdapter()
        {
            return new MDirDataAdapter();
        }

        public static MDirFactory Instance = null;
        static MDirFactory() { Instance = new MDirFactory(); }
    }
}
