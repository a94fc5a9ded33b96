namespace Fenbeto.Econtent.Ecm.Library.Azure.Interfaces
{
    /// <summary>
    /// Tenant information (Azure): the tenant's connection string. Single tenant passes null.
    /// </summary>
    public interface IAzureBiz
    {
        string ConnectionString { get; }
    }
}
