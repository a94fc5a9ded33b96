/*
 * Lists substitute audit event kinds (add, edit and remove), numbered 1 to 3 with Portuguese
 * descriptions.
 */
using System.ComponentModel;

namespace Fenbeto.Econtent.Ecm.Library.User.Enumerators
{
    public enum UserSubstituteLogTypes
    {
        [Description("Adicionar substituto")]
        AddUserSubstitute = 1,
        [Description("Editar substituto")]
        UpdserSubstitute = 2,
        [Description("Remover substituto")]
        DltUserSubstitute = 3,
    }
}
