namespace Fenbeto.Connection
{
    using Helpers;

    /// <inheritdoc />
    /// <summary>
    /// Class of access to tenant database
    /// </summary>
    public class BaseDataAccess : IBaseDataAccess
    {
        /// <summary>
        /// Access for tenant connection information
        /// </summary>
        /// <value>The connection helper.</value>
        public IConnectionHelper ConnectionHelper { get; private set; }

        /// <summary>
        /// Initialize <see cref="ConnectionHelper"/>
        /// </summary>
        /// <param name="connectionHelper">Tenant connection information</param>
        public BaseDataAccess(IConnectionHelper connectionHelper) => this.ConnectionHelper = connectionHelper;
    }
}
