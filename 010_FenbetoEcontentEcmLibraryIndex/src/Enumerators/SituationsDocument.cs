using System;
namespace Fenbeto.Econtent.Ecm.Library.Index.Enumerators
{
    /// <summary>
    /// Values 4 and 6 are unused and there is no 0, so default(SituationsDocument) names no member.
    /// </summary>
    public enum SituationsDocument
    {
        /// <summary>
        /// Documento em processo - Em processamento
        /// </summary>
        IN_PROCESS = 1,

        /// <summary>
        /// Documento finalizado e fora de processo
        /// </summary>
        OUT_PROCESS = 2,

        /// <summary>
        /// Documento bloqueado de alguma forma
        /// </summary>
        LOCKED_ROBO = 3,

        /// <summary>
        /// Documento indexado e arquivado
        /// </summary>
        INDEXED = 5,

        /// <summary>
        /// Preindice pendente
        /// </summary>
        PENDENCY = 7,

        /// <summary>
        /// Pendente de preindice por conta de usuario
        /// </summary>
        LOCKED_USER = 8,

        /// <summary>
        /// Documento descartado (Pode retornar para indice pendente)
        /// </summary>
        DISCARDED = 9,

        /// <summary>
        /// Documento temporario (Pode retornar para indice pendente)
        /// </summary>
        TEMP = 10
    }
}
