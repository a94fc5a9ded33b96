/*
 * Base for permission rows: identity, display fields, five scope flags and the group the
 * permission belongs to. Id, Name and GroupId are paired through AllowFilter with a filter key and
 * a DbType. The abstract class is filled either property by property or through the protected
 * constructor that PermissionEntity and PermissionGroupEntity call.
 */
using System;
using System.Data;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.User.Entities
{
    public abstract class APermissionEntity
    {
        [AllowFilter("permissionId", DbType.Int32)]
        public int Id { get; set; }
        [AllowFilter("permissionName", DbType.String)]
        public string Name { get; set; }
        public string Alias { get; set; }
        public string Group { get; set; }
        public int Position { get; set; }
        public string Description { get; set; }
        public DateTime InsertDate { get; set; }

        /// <summary>
        /// Global, Company, Owner, App and AppPool are independent flags, and nothing here keeps
        /// them exclusive, so several can be true at once.
        /// </summary>
        public bool Global { get; set; }
        public bool Company { get; set; }
        public bool Owner { get; set; }
        public bool App { get; set; }
        public bool AppPool { get; set; }

        [AllowFilter("groupId", DbType.Int32)]
        public int GroupId { get; set; }
        public int Order { get; set; }

        protected APermissionEntity() { }

        /// <summary>
        /// appPool comes last in the parameter list, although its property sits with the other
        /// flags, so positional callers pass it after order.
        /// </summary>
        protected APermissionEntity(int id, string name, string alias, string group, int position, string description, DateTime insertDate,
         bool global, bool company, bool owner, bool app, int groupId, int order, bool appPool)
        {
            Id = id;
            Name = name;
            Alias = alias;
            Group = group;
            Position = position;
            Description = description;
            InsertDate = insertDate;
            Global = global;
            Company = company;
            Owner = owner;
            App = app;
            GroupId = groupId;
            Order = order;
            AppPool = appPool;
        }
    }
}
