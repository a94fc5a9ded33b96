/*
 * Application kinds, whose Description attributes hold Portuguese display labels for each value.
 */
using System.ComponentModel;

namespace Fenbeto.Econtent.Ecm.Library.Application.Enumerators
{
    public enum ApplicationType
    {
        [Description("Padrão")]
        Default = 1,
        [Description("Meus Documentos (Pool)")]
        Pool = 2,
        [Description("Obsoleto")]
        Obsolete = 3
    }
}
