/*
 * Declares reading every frame-ancestor row as a DataTable and inserting one row from a
 * FrameAncestorEntity.
 */
using Fenbeto.Econtent.Ecm.Library.User.Entities;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces
{
    public interface IFrameAncestorDataAccess
    {
        DataTable GetAll();

        void Insert(FrameAncestorEntity frameAncestorEntity);
    }
}
