/*
 * Exposes the connection helper a data-access class works through.
 */
using Fenbeto.Connection.Helpers;

namespace Fenbeto.Connection
{
    public interface IBaseDataAccess
    {
        IConnectionHelper ConnectionHelper { get; }
    }
}
