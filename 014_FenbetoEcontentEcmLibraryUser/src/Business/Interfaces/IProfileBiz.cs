namespace Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces
{
    /// <summary>
    /// Contract for profiles. The Save overload that takes an id returns nothing, while the
    /// overload without an id returns an int. The paged Get and GetByPermission return the total
    /// through an out count. GetByPermission requires a non-nullable currentUserId and permission
    /// name, and the other filters are optional.
    /// </summary>
    public interface IProfileBiz
    {
        /// <summary>
        /// Delete the specified profile.
        /// </summary>
        void Delete(int id);

        /// <summary>
        /// Disable the profile by id.
        /// </summary>
        void Disabled(int id, bool disabled, string userLogin);

        /// <summary>
        /// Get the profile by the specified profile id.
        /// </summary>
        TResult Get<TResult>(TResult result, int id);

        /// <summary>
        /// Get the profile by the specified parameters.
        /// </summary>
        TResult Get<TResult>(TResult result, int? id, string name, string companyAlias, bool? disabled, int? companyId, int? currentUserId, int? startRow, int? endRow, out int? count);

        /// <summary>
        /// Get the profile by the specified parameters.
        /// </summary>
        TResult GetByPermission<TResult>(TResult result, string name, string companyAlias, int? companyId, int currentUserId, string permissionName, int? startRow, int? endRow, out int? count, string orderBy, string sortDir);

        /// <summary>
        /// Get the profile by process and load the screen modules
        /// </summary>
        System.Data.DataTable GetByProcess(int processId, int currentUserId, string permissionName, int? companyId);

        /// <summary>
        /// Save the specified profile.
        /// </summary>
        void Save(int id, string name, string description, int? companyId, string userLogin);

        /// <summary>
        /// Save the specified profile.
        /// </summary>
        int Save(string name, string description, int? companyId, string userLogin);
    }
}
