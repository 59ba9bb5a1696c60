using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace Telranor.eNet.Workflow.Database
{
    /// <summary>
    /// Registers System.Data.SQLite as Entity Framework's provider for the case store. Entity Framework finds this
    /// class beside CaseDbContext, so the program needs no provider section in its config file.
    /// </summary>
    public class CaseDbConfiguration : DbConfiguration
    {
        public CaseDbConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            SetProviderServices("System.Data.SQLite", (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
            SetProviderFactoryResolver(new ProviderFactoryResolver());
        }

        /// <summary>
        /// Names the factory of a connection directly (Mono's DbProviderFactories does not ask the connection).
        /// </summary>
        private class ProviderFactoryResolver : IDbProviderFactoryResolver
        {
            public DbProviderFactory ResolveProviderFactory(DbConnection connection)
            {
                if (connection is SQLiteConnection)
                    return SQLiteFactory.Instance;
                if (connection is EntityConnection)
                    return EntityProviderFactory.Instance;
                return null;
            }
        }
    }
}
