/*
 * Declares how publish-time entities are turned into LINQ to XML output. Most members build a
 * whole XDocument from one entity, and several also take a ScriptEntity. One member updates a
 * queue reference instead of producing XML.
 */
using Fenbeto.Econtent.Ecm.Library.Process.PublishXmlEntities;
using System.Xml.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Process.Business.Interfaces
{
    public interface IPublishXmlBiz
    {
        XDocument CreateGeneralXml(GeneralXmlEntity general);
        /// <summary>
        /// Returns an element rather than a document. The notification, rules and web-service
        /// members do the same, and all four take the same WatcherXmlEntity.
        /// </summary>
        XElement CreateMailElement(WatcherXmlEntity serviceWatcher);
        XDocument CreateModuleStructure(ModuleStructureXmlEntity moduleStructure, ScriptEntity scriptEntity, int? showBlockMessage);
        /// <summary>
        /// This overload adds more options. If callers leave off the last two, double-click is
        /// disabled and OCR is set to 0.
        /// </summary>
        XDocument CreateModuleStructure(ModuleStructureXmlEntity moduleStructure, ScriptEntity scriptEntity, int? autoEnd, string adjustImage, int? showBlockMessage, int? maximumPageQuantityPDFOCR, bool enableDoubleClick = false, int enableOCR = 0);
        XDocument CreateNewDocumentStructure(NewDocumentXmlEntity newDocumentEntity, ScriptEntity scriptEntity);
        XElement CreateNotificationElement(WatcherXmlEntity serviceWatcher);
        XDocument CreatePickListStructure(PickListStructureXmlEntity picklistStructure);
        XElement CreateRulesElement(WatcherXmlEntity serviceWatcher);
        XDocument CreateSearchStructure(SearchXmlCollection searchCollection);
        XDocument CreateServiceCleanupXml(ServiceCleanupXmlEntity serviceCleanup);
        XDocument CreateServiceConvertXml(ServiceConvertXmlEntity serviceConvert);
        XDocument CreateServiceDeleteIndexStructure(DeleteIndexXmlEntity delete);
        XDocument CreateServiceImportXml(ServiceImportXmlEntity serviceImport);
        XDocument CreateServiceWatcherXml(WatcherXmlEntity serviceWatcher);
        XDocument CreateStructXml(StructureXmlEntity structure);
        XDocument CreateWebScanStructure(WebScanXmlEntity webScanEntity, ScriptEntity scriptEntity);
        XElement CreateWebServiceElement(WatcherXmlEntity serviceWatcher);
        /// <summary>
        /// The only member with no return value; it takes a nullable new queue id and a required
        /// old one.
        /// </summary>
        void UpdateRequiredQueueWatcher(int? queueId, int oldQueueId);
    }
}
