/*
 * Records allowed frame ancestors, each a URL with an insert date and an optional JwtAudienceId.
 * The collection's Add builds an entry, appends it and returns it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.User.Entities
{
    public class FrameAncestorEntity
    {
        public FrameAncestorEntity() { }
        public FrameAncestorEntity(int id, string url, DateTime insertDate, int? jwtAudienceId)
        {
            Id = id;
            Url = url;
            InsertDate = insertDate;
            JwtAudienceId = jwtAudienceId;
        }

        public int Id { get; set; }
        public string Url { get; set; }
        public DateTime InsertDate { get; set; }
        public int? JwtAudienceId { get; set; }
    }

    public class FrameAncestorCollection : Collection<FrameAncestorEntity>
    {
        /// <summary>
        /// All returns a copy, so adding to it leaves the collection unchanged.
        /// </summary>
        public List<FrameAncestorEntity> All => Items.ToList();
        /// <summary>
        /// Entries are appended in call order, with no check for a repeated id or URL.
        /// </summary>
        public FrameAncestorEntity Add (int id, string url, DateTime insertDate, int? jwtAudienceId)
        {
            var item = new FrameAncestorEntity(id, url, insertDate, jwtAudienceId);
            Add(item);
            return item;
        }
    }
}
