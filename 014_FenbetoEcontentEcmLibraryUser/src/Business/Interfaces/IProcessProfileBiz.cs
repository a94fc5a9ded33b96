namespace Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces
{
    /// <summary>
    /// Settings are addressed by a process and profile pair. Delete and save both need both ids,
    /// and Get accepts either id alone.
    /// </summary>
    public interface IProcessProfileBiz
    {
        /// <summary>
        /// Delete the publish of a process and profile.
        /// </summary>
        void Delete(int processId, int profileId);

        /// <summary>
        /// Get a settings of a process.
        /// </summary>
        TResult Get<TResult>(TResult result, int? profileId, int? processId);

        /// <summary>
        /// Save the settings of the process.
        /// </summary>
        void save(int processId, int profileId, string setting, string publishedFile, string userLogin, int xmlHashCode, long userId);
    }
}
