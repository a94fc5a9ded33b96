/*
 * Gives access to a connection's provider and connection string, and creates an IFenbetoConnection
 * from a connection string and DataProvider.
 */
using Fenbeto.Connection.Enums;

namespace Fenbeto.Connection.Helpers
{
    public interface IConnectionHelper
    {
        DataProvider ProviderType { get; }

        string ConnectionString { get; }

        IFenbetoConnection FenbetoConnection { get; }

        IFenbetoConnection GetByConnectionStringAndDataProvider(string connectionString, DataProvider dataProvider);
    }
}
