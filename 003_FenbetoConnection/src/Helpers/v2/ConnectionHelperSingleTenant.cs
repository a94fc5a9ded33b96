/*
 * A helper built with no IAzureBiz, so its connection settings always come from the configuration
 * file.
 */
namespace Fenbeto.Connection.Helpers.v2
{
    public class ConnectionHelperSingleTenant : ConnectionHelper, IConnectionHelper
    {
        public ConnectionHelperSingleTenant() : base(null)
        {
        }
    }
}
