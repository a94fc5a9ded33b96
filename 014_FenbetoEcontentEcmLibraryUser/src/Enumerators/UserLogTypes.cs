/*
 * Lists user audit event kinds with explicit values from 1 to 10, each with a Portuguese
 * Description readable through System.ComponentModel.
 */
using System.ComponentModel;

namespace Fenbeto.Econtent.Ecm.Library.User.Enumerators
{
    public enum UserLogTypes
    {
        /// <summary>
        /// No member is 0, so an unset value matches none. The log interfaces take UserLogTypes?,
        /// so null is also possible.
        /// </summary>
        [Description("Criação de usuário")]
        CreaterUser = 1,
        [Description("Alteração de usuário")]
        AlterUser = 2,
        [Description("Ativação do usuário")]
        ActiveUser = 3,
        [Description("Inativação do usuário")]
        InactivateUser = 4,
        [Description("Associação de grupos para usuário")]
        AssociateGroup = 5,
        [Description("Desassociação grupos do usuário")]
        DisassociationGroup = 6,
        [Description("Troca de senha")]
        ChangePassword = 7,
        [Description("Criação de Aplicação")]
        CreateApplication = 8,
        [Description("Exclusão de Aplicação")]
        DeleteApplication = 9,
        [Description("Geranciamento de Perfis")]
        ManagerProfile = 10
    }
}
