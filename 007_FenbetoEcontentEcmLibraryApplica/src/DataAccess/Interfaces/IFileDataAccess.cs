/*
 * Contract for reading a file record by id, saving one and getting back an int, and fetching a
 * user's profile-image string.
 */
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces
{
    public interface IFileDataAccess
    {
        DataTable Get(int id);
        int Save(int? id, string name, string fileName, string alias, string rawData, string userLogin);
        string GetUserImageProfile(int userId);
    }
}
