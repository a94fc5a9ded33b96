/*
 * Contract for looking up owner types by a nullable id, a name and an alias.
 */
using System.Data;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;

namespace Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces
{
    public interface IOwnerTypeDataAccess
    {
        DataTable Get(int? id, string name, string alias);
    }
}
