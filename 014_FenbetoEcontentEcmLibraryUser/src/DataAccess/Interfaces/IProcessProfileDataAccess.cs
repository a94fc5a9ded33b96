/*
 * Declares reading, saving and deleting settings for a process and profile pair. Get accepts
 * either id as null.
 */
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces
{
    public interface IProcessProfileDataAccess
    {
        void Delete(int processId, int profileId);

        DataTable Get(int? profileId, int? processId);

        void Save(int processId, int profileId, string setting, string publishedFile, string userLogin, int xmlHashCode, long userId);
    }
}
