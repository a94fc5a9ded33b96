/*
 * Holds one access group row: identity, owning user login, disabled flag, optional company and
 * audit dates. The AllowFilter attributes pair the searchable properties with a key and a DbType.
 * Only subclasses such as AccessGroupEntity can create it, because its one constructor is
 * protected.
 */
using System;
using System.Data;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.User.Entities
{
    public class AAccessGroupEntity
    {
        [AllowFilter("groupId", DbType.Int32)]
        public int Id { get; set; }
        [AllowFilter("groupName", DbType.String)]
        public string Name { get; set; }
        public string Description { get; set; }
        [AllowFilter("userLogin", DbType.String)]
        public string UserLogin { get; set; }
        [AllowFilter("groupDisabled", DbType.Boolean)]
        public bool Disabled { get; set; }

        /// <summary>
        /// CompanyId is nullable, so a group can exist without a company.
        /// </summary>
        [AllowFilter("compId", DbType.Int32)]
        public int? CompanyId { get; set; }
        [AllowFilter("compAlias", DbType.String)]
        public string CompanyAlias { get; set; }
        public DateTime InsertDate { get; set; }
        public DateTime UpdateDate { get; set; }
        public bool IsIntegration { get; set; }
        public bool IsWeb { get; set; }

        protected AAccessGroupEntity() { }
    }
}
