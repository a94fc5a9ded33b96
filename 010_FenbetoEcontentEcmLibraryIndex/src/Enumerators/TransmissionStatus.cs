/*
 * Lists transmission states with fixed ids 1 through 8, each with a Portuguese display label in a
 * Description attribute. Because every value is explicit, reordering or inserting members leaves
 * existing numbers unchanged.
 */
using System;
using System.ComponentModel;

namespace Fenbeto.Econtent.Ecm.Library.Index.Enumerators
{
    public enum TransmissionStatus
    {
        [Description("Disponível para transmissão")]
        AvailableForTransmission = 1,

        [Description("Em transmissão")]
        InTransmission = 2,

        [Description("Concluído com sucesso")]
        FinishedSuccessfully = 3,

        [Description("Concluído com falha")]
        CompletedWithFault = 4,

        [Description("Não transmitido")]
        NotTransmitted = 5,

        [Description("Retransmitir")]
        Retransmit = 6,

        [Description("Excluir")]
        Exclude = 7,

        [Description("Excluído com sucesso")]
        ExcludedSuccessfully = 8
    }
}
