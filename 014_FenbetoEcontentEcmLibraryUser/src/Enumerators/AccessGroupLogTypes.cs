/*
 * Lists access-group audit event kinds with explicit values from 1 to 7, each carrying a
 * Portuguese Description for display.
 */
using System.ComponentModel;

namespace Fenbeto.Econtent.Ecm.Library.User.Enumerators
{
    public enum AccessGroupLogTypes
    {
        /// <summary>
        /// No member has value 0, so default(AccessGroupLogTypes) matches none of them.
        /// </summary>
        [Description("Criação de grupo")]
        CreaterGroup = 1,
        [Description("Alteração de grupo")]
        AlterGroup = 2,
        [Description("Ativação do grupo")]
        ActiveGroup = 3,
        [Description("Inativação do grupo")]
        InactivateGroup = 4,
        [Description("Associação de usuários para grupo")]
        AssociateUser = 5,
        [Description("Desassociação usuários de grupo")]
        DisassociationUser = 6,
        [Description("Exclusão de grupo")]
        DeleteGroup = 7
    }
}
