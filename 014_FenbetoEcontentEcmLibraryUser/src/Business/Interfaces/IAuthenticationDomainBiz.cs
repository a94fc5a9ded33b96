namespace Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces
{
    /// <summary>
    /// Contract for authentication domains. ActiveDeactive names its flag disable rather than
    /// active. Save takes a nullable id and returns an int. The paged lookup reports its total
    /// through a non-nullable out count, and its other filters are optional.
    /// </summary>
    public interface IAuthenticationDomainBiz
    {
        /// <summary>
        /// Active or deactive the AuthenticationDomain.
        /// </summary>
        void ActiveDeactive(int id, bool disable);

        /// <summary>
        /// Check if the AuthenticationDomain already exists.
        /// </summary>
        bool CheckAuthenticationDomainExists(string domainName);

        /// <summary>
        /// Delete the specified AuthenticationDomain.
        /// </summary>
        void Delete(int id);

        /// <summary>
        /// Get the specific AuthenticationDomain.
        /// </summary>
        TResult GetAuthenticationDomainById<TResult>(TResult result, int authenticationId);

        /// <summary>
        /// Get the AuthenticationDomain by company.
        /// </summary>
        TResult GetAuthenticationDomains<TResult>(TResult result, string name, bool showActive);

        /// <summary>
        /// Get the AuthenticationDomain.
        /// </summary>
        TResult GetAuthenticationDomains<TResult>(TResult result, string findBy, int? compId, out int count, int? startRow, int? endRow, string orderBy, string sortDir, bool? showActive);

        /// <summary>
        /// Save the AuthenticationDomain information.
        /// </summary>
        int Save(int? id, string name, string alias, int? compId);
    }
}
