/*
 * Holds anonymous access records in an ordered collection and builds each one from its field
 * values through Add.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Index.Entities
{
    public class AnonymousAccessCollection : System.Collections.ObjectModel.Collection<AnonymousAccessEntity>
    {
        public List<AnonymousAccessEntity> All
        {
            // ToList makes a new list on each read, so edits to the returned list never reach the
            // collection.
            get { return Items.ToList(); }
        }

        public AnonymousAccessEntity Add(int id, string token, Guid key, int appId, string appCode, long indexId, long fileId,
            int fileOrder, DateTime? expiresDate, DateTime insertDate, int userId)
        {
            var entity = new AnonymousAccessEntity(id, token, key, appId, appCode, indexId, fileId, fileOrder, expiresDate, insertDate, userId);

            Add(entity);

            return entity;
        }

    }
}
