using System;

namespace Fenbeto.Econtent.Ecm.Library.Index.Enumerators
{
    /// <summary>
    /// Values start at 1. default(IndexSources) is 0 and names no member, so an unset field matches
    /// none of these.
    /// </summary>
    public enum IndexSources
    {
        /// <summary>
        /// fonte de origem do documento é eletrônica com carga importada automaticamente
        /// </summary>
        ImportedCaptureEletronicSource = 1,

        /// <summary>
        /// fonte de origem do documento é novo documento que será enviado para Captura
        /// </summary>
        NewDocument = 2,

        /// <summary>
        /// fonte de origem do documento é importada pelo WebScan
        /// </summary>
        WsConvert = 3, // webscan convert

        /// <summary>
        /// fonte de origem do documento é eletrônica e foi importada pela área de trabalho, No Momento do indece do documento
        /// </summary>
        MyDocumentEletronicSource = 4,

        /// <summary>
        /// fonte de origem do documento é eletrônica com carga importada automaticamente(Importador), No Moimento do indece do documento
        /// </summary>
        ImportedEletronicSource = 5,

        /// <summary>
        /// fonte de origem do documento é eletrônica com carga importada pelo WebScan, No Momento do indece do documento
        /// </summary>
        WebscanEletronicSource = 6,

        /// <summary>
        /// fonte de origem do documento é eletrônica com carga importada pelo Indexador, No Momento do indece do documento
        /// </summary>
        IndexEletronicSource = 7
    }
}
