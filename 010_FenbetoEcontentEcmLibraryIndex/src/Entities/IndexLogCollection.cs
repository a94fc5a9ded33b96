/*
 * Stores an index's log entries under an abstract base type. Add builds the one concrete shape
 * here, which adds a log type description to the base fields such as user, date, type id, url and
 * Xml text, then appends it and returns it typed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Index.Entities
{
    public class IndexLogCollection : System.Collections.ObjectModel.Collection<AIndexLogEntity>
    {
        public IList<AIndexLogEntity> All
        {
            get { return Items.ToList(); }
        }


        /// <summary>
        /// Takes id and indexId as int while the base stores them in long properties, so values
        /// beyond int range cannot come through this path.
        /// </summary>
        public IndexLogEntity Add(int id, int indexId, string userName, int userId, DateTime logDate, int logTypeId,
                               string url, string xml, string assumeUserName, string logTypeDesc)
        {
            var entity = new IndexLogEntity(id, indexId, userName, userId, logDate, logTypeId, url, xml, assumeUserName,
                                            logTypeDesc);

            Add(entity);

            return entity;
        }
    }

    public abstract class AIndexLogEntity
    {
        public long Id { get; set; }
        public long IndexId { get; set; }
        public string UserName { get; set; }
        public int UserId { get; set; }
        public DateTime LogDate { get; set; }
        public int LogTypeId { get; set; }
        public string Url { get; set; }
        public string Xml { get; set; }
        public string AssumeUserName { get; set; }

        /// <summary>
        /// The protected parameterless constructor lets subclasses start empty; IndexLogEntity does
        /// not offer one, so it is always built with all ten values.
        /// </summary>
        protected AIndexLogEntity()
        { }


        protected AIndexLogEntity(int id, int indexId, string userName, int userId, DateTime logDate, int logTypeId,
                               string url, string xml, string assumeUserName)
        {
            Id = id;
            IndexId = indexId;
            UserName = userName;
            UserId = userId;
            LogDate = logDate;
            LogTypeId = logTypeId;
            Url = url;
            Xml = xml;
            AssumeUserName = assumeUserName;
        }
    }

    public class IndexLogEntity : AIndexLogEntity
    {
        public string LogTypeDesc { get; set; }

        /// <summary>
        /// Passes the nine shared values to the base and keeps only the description itself.
        /// </summary>
        public IndexLogEntity(int id, int indexId, string userName, int userId, DateTime logDate, int logTypeId,
                               string url, string xml, string assumeUserName, string logTypeDesc)
            : base(id, indexId, userName, userId, logDate, logTypeId, url, xml, assumeUserName)
        {
            LogTypeDesc = logTypeDesc;
        }
    }
}
