/*
 * Concrete access group, needed because the base constructor is protected. Its full constructor
 * copies every column value into the inherited properties, with compId and compAlias mapped to
 * CompanyId and CompanyAlias.
 */
using System;

namespace Fenbeto.Econtent.Ecm.Library.User.Entities
{
    public class AccessGroupEntity : AAccessGroupEntity
    {
        public AccessGroupEntity() { }
        public AccessGroupEntity(int id, string name, string description, string userLogin, bool disabled, int? compId, string compAlias, DateTime insertDate, DateTime updateDate, bool isIntegration, bool isWeb)
        {
            Id = id;
            Name = name;
            Description = description;
            UserLogin = userLogin;
            Disabled = disabled;
            InsertDate = insertDate;
            UpdateDate = updateDate;
            CompanyId = compId;
            CompanyAlias = compAlias;
            IsIntegration = isIntegration;
            IsWeb = isWeb;

        }
    }
}
