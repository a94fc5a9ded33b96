/*
 * Turns configuration entities for modules, searches, pick lists, background services, web
 * scanning, new-document screens and watchers into eContent XML documents with LINQ to XML. Each
 * XDocument these methods return is built on CreateStructXml, which makes an eContent root holding
 * a header and an empty structure placeholder. The public builder then either swaps that
 * placeholder for a structure element it builds itself or appends children to it. Private helpers
 * each turn one entity or collection into one element, and they nest top-down, so element order in
 * the output follows the order of the Add calls. Optional values are mostly dropped by passing
 * null to SetAttributeValue, which creates no attribute, and flags come out as true/false or as
 * 1/0 depending on the helper; two helpers pass selected values through TripleDESText keyed by the
 * CriptografyKey app setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Xml.Linq;
using Fenbeto.Econtent.Ecm.Library.Process.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Process.PublishXmlEntities;

namespace Fenbeto.Econtent.Ecm.Library.Process.Business
{
    /// <summary>
    /// Holds no fields, and the key is read from configuration on each use, so one instance can
    /// build any number of documents; every Create method makes fresh elements and shares none
    /// between calls.
    /// </summary>
    public class PublishXmlBiz : IPublishXmlBiz
    {
        #region IPublishXmlBiz Members

        /// <summary>
        /// Builds the shared skeleton: eContent holding a header (module, publication, and optional
        /// application and additionalInformation) followed by an empty structure element. Every
        /// other builder passes its own entity here as a StructureXmlEntity, so the header values
        /// always come from that common part of the entity.
        /// </summary>
        public XDocument CreateStructXml(StructureXmlEntity structure)
        {
            XDocument document = new XDocument();

            XElement econtentElement = new XElement("eContent");
            #region header
            XElement headerElement = new XElement("header");
            XElement moduleElement = new XElement("module");
            // SetAttributeValue creates no attribute for a null value, so a null ModuleName gives
            // a module element that carries only version.
            moduleElement.SetAttributeValue("name", structure.ModuleName);
            // The version is fixed at "1.0" whatever the entity holds.
            moduleElement.SetAttributeValue("version", "1.0");
            headerElement.Add(moduleElement);

            XElement publicationElement = new XElement("publication");
            publicationElement.SetAttributeValue("userLogin", structure.UserLogin);
            // The timestamp is local time at the moment of building. In a custom format string ':'
            // stands for the culture's time separator, so CurrentCulture can change that
            // character; with the invariant separator, 9:05:07 in the evening is written as
            // 21:05:07.
            publicationElement.SetAttributeValue("date",
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture));
            headerElement.Add(publicationElement);

            // Null and empty codes are treated alike, and in both cases no application element is
            // written.
            if (!string.IsNullOrEmpty(structure.ApplicationCode))
            {
                XElement applicationElement = new XElement("application");
                applicationElement.SetAttributeValue("code", structure.ApplicationCode);
                headerElement.Add(applicationElement);
            }
            #region addition information
            if (!string.IsNullOrEmpty(structure.AdditionInformation))
            {
                XElement additionalInformationElement = new XElement("additionalInformation");
                // Setting Value stores the text as an escaped text node, not CDATA, so a character
                // such as < is written as an entity.
                additionalInformationElement.Value = structure.AdditionInformation;
                headerElement.Add(additionalInformationElement);
            }
            #endregion
            econtentElement.Add(headerElement);
            #endregion
            #region structure
            // Placeholder. CreateModuleStructure appends to it, while the other builders find it
            // by the path eContent/structure and replace it, so it must stay a direct child of
            // eContent named structure.
            XElement structureElement = new XElement("structure");
            econtentElement.Add(structureElement);
            #endregion
            document.Add(econtentElement);
            return document;
        }

        /// <summary>
        /// The result holds the header plus a structure with a fields list and, when there are any
        /// scripts, a scripts list. The fields list is written even for an empty collection, while
        /// a null or empty script collection leaves scripts out entirely.
        /// </summary>
        public XDocument CreateGeneralXml(GeneralXmlEntity general)
        {
            XDocument doc = CreateStructXml(general);

            XElement structureElement = new XElement("structure");

            structureElement.Add(CreateGeneralFieldElement(general.FieldGeneralCollection));

            if (general.ScriptGlobalCollection != null && general.ScriptGlobalCollection.Count > 0)
                structureElement.Add(CreateGeneralScriptElement(general.ScriptGlobalCollection));

            // ReplaceWith swaps the empty placeholder from CreateStructXml for the new element;
            // the lookup depends on the exact element names used there.
            doc.Element("eContent").Element("structure").ReplaceWith(structureElement);

            return doc;
        }

        /// <summary>
        /// Writes one field element per entry, in collection order. Precision, escale, width and
        /// operator treat 0 as unset and are left out, so a field with Precision 10 and Escale 0
        /// gets precision="10" and no escale. Name, alias, dataType and size are set without
        /// checks, and a null value for any of them simply leaves that attribute off.
        /// </summary>
        private XElement CreateGeneralFieldElement(FieldGeneralCollection fieldCollection)
        {
            XElement fieldsElement = new XElement("fields");
            XElement fieldElement;

            foreach (FieldGeneralEntity field in fieldCollection)
            {
                fieldElement = new XElement("field");

                fieldElement.SetAttributeValue("name", field.Name);
                fieldElement.SetAttributeValue("alias", field.Alias);
                fieldElement.SetAttributeValue("dataType", field.DataType);
                if (!string.IsNullOrEmpty(field.PickList))
                    fieldElement.SetAttributeValue("pickList", field.PickList);
                // Size is written even when it is 0, unlike the numeric attributes that follow.
                fieldElement.SetAttributeValue("size", field.Size);

                if (field.Precision != 0)
                    fieldElement.SetAttributeValue("precision", field.Precision);

                if (field.Escale != 0)
                    fieldElement.SetAttributeValue("escale", field.Escale);


                // saveMask is written only together with mask, so a field that has SaveMask set
                // but no mask gets neither attribute.
                if (!string.IsNullOrEmpty(field.Mask))
                {
                    fieldElement.SetAttributeValue("mask", field.Mask);
                    fieldElement.SetAttributeValue("saveMask", field.SaveMask);
                }

                if (!string.IsNullOrEmpty(field.Format))
                    fieldElement.SetAttributeValue("format", field.Format);
                
                if(field.width != 0)
                    fieldElement.SetAttributeValue("width", field.width);
                
                if(field.Operator != 0)
                    fieldElement.SetAttributeValue("operator", field.Operator);

                // The nested position element appears only when the field has a position.
                if (field.Position != null)
                    fieldElement.Add(CreateGeneralPositionElement(field.Position));

                fieldsElement.Add(fieldElement);
            }

            return fieldsElement;
        }

        /// <summary>
        /// All four position values are written without checks, so a zero coordinate still shows up
        /// as "0".
        /// </summary>
        private XElement CreateGeneralPositionElement(PositionEntity positionEntity)
        {
            XElement positionElement = new XElement("position");

            positionElement.SetAttributeValue("top", positionEntity.Top);
            positionElement.SetAttributeValue("left", positionEntity.Left);
            positionElement.SetAttributeValue("height", positionEntity.Height);
            positionElement.SetAttributeValue("width", positionEntity.Width);

            return positionElement;
        }

        /// <summary>
        /// Builds one script element per entry with a type attribute, all grouped under scripts in
        /// collection order.
        /// </summary>
        private XElement CreateGeneralScriptElement(ScriptGlobalCollection scriptGlobalCollection)
        {
            XElement scriptsElement = new XElement("scripts");
            XElement scriptElement;

            foreach (ScriptGlobalEntity script in scriptGlobalCollection)
            {
                scriptElement = new XElement("script");
                scriptElement.SetAttributeValue("type", script.Type);
                // Here the script body becomes escaped text, whereas CreateScriptElement and the
                // button and event builders wrap script bodies in CDATA.
                scriptElement.Value = script.Value;

                scriptsElement.Add(scriptElement);
            }

            return scriptsElement;
        }

        /// <summary>
        /// Produces the header plus a structure holding a single pickLists element. That element is
        /// written even when the collection is empty.
        /// </summary>
        public XDocument CreatePickListStructure(PickListStructureXmlEntity picklistStructure)
        {
            XDocument doc = CreateStructXml(picklistStructure);

            XElement structureElement = new XElement("structure");

            structureElement.Add(CreatePickListStructureElement(picklistStructure.PickListXmlCollection));

            doc.Element("eContent").Element("structure").ReplaceWith(structureElement);

            return doc;
        }

        /// <summary>
        /// Each pick list becomes a pickList element with seven attributes. Its queries, if it has
        /// any, are grouped under querys, and each query body is kept in a CDATA section so that
        /// characters such as &lt; and &amp; show up unescaped.
        /// </summary>
        private XElement CreatePickListStructureElement(PickListXmlCollection picklistCollection)
        {
            XElement pickListsElement = new XElement("pickLists");
            XElement pickListElement, queryElement, queryDataElement;

            foreach (PickListXmlEntity pickList in picklistCollection)
            {
                pickListElement = new XElement("pickList");

                pickListElement.SetAttributeValue("id", pickList.Id);
                pickListElement.SetAttributeValue("name", pickList.Name);
                pickListElement.SetAttributeValue("displayField", pickList.DisplayField);
                pickListElement.SetAttributeValue("idField", pickList.IdField);
                pickListElement.SetAttributeValue("formType", pickList.FormType);
                pickListElement.SetAttributeValue("modalType", pickList.ModalType);
                pickListElement.SetAttributeValue("multiSelect", pickList.MultiSelect);

                // The querys wrapper is written only when at least one query exists, so a pick
                // list without queries has no empty querys child.
                if (pickList.Querys != null && pickList.Querys.Count > 0)
                {
                    queryElement = new XElement("querys");

                    foreach (PickListQueryXmlEntity query in pickList.Querys)
                    {
                        queryDataElement = new XElement("query");
                        queryDataElement.SetAttributeValue("id", query.Id);
                        queryDataElement.SetAttributeValue("name", query.Name);
                        queryDataElement.SetAttributeValue("alias", query.Alias);
                        queryDataElement.Add(new XCData(query.Query));

                        queryElement.Add(queryDataElement);
                    }

                    pickListElement.Add(queryElement);
                }

                pickListsElement.Add(pickListElement);
            }
            return pickListsElement;
        }

        /// <summary>
        /// A shorter overload. It passes null for autoEnd, adjustImage and
        /// maximumPageQuantityPDFOCR and turns off double click and OCR, so content gets
        /// enableDoubleClick="false" and enableOCR="0" and none of the three optional attributes.
        /// </summary>
        public XDocument CreateModuleStructure(ModuleStructureXmlEntity moduleStructure, ScriptEntity scriptEntity, int? showBlockMessage)
        {
            return CreateModuleStructure(moduleStructure, scriptEntity, null, null, showBlockMessage, null, false, 0);
        }
        /// <summary>
        /// Unlike most builders, this one keeps the placeholder structure from CreateStructXml and
        /// appends to it: content first, then scripts if a script entity is given.
        /// </summary>
        public XDocument CreateModuleStructure(ModuleStructureXmlEntity moduleStructure, ScriptEntity scriptEntity, int? autoEnd, string adjustImage, int? showBlockMessage, int? maximumPageQuantityPDFOCR, bool enableDoubleClick = false, int enableOCR = 0)
        {
            XDocument doc = CreateStructXml(moduleStructure);

            XElement contentElement = GetModuleStructureXml(moduleStructure, "content", false, autoEnd, adjustImage, showBlockMessage, maximumPageQuantityPDFOCR, enableDoubleClick, enableOCR);
            if (contentElement != null)
            {
                // GetModuleStructureXml sets no type attribute, so content built here ends up with
                // type="basic". CreateSearchStructure sets the type from each search instead.
                if (contentElement.Attribute("type") == null)
                {
                    contentElement.SetAttributeValue("type", "basic");
                }
            }
            doc.Element("eContent").Element("structure").Add(contentElement);

            if (scriptEntity != null)
                doc.Element("eContent").Element("structure").Add(CreateScriptElement(scriptEntity));

            return doc;
        }

        /// <summary>
        /// Shared by the module and search builders. It first writes the behaviour attributes, then
        /// adds children in a fixed order: fields, an empty results placeholder for searches,
        /// buttons and events. Buttons and events are added only when their collections are
        /// non-empty. The caller owns the returned element and adds further attributes to it.
        /// </summary>
        private XElement GetModuleStructureXml(ModuleStructureXmlEntity moduleStructure,
                                                string elementName, bool isSearch, int? autoEnd, string adjustImage, int? showBlockMessage, int? maximumPageQuantityPDFOCR, bool enableDoubleClick = false, int enableOCR = 0)
        {
            XElement elt = new XElement(elementName);

            // showBlockMessage is always written: null or 0 give false, and any other value, for
            // example 3, gives true.
            if (showBlockMessage.HasValue && showBlockMessage != 0)
                elt.SetAttributeValue("showBlockMessage", true);
            else
                elt.SetAttributeValue("showBlockMessage", false);

            // autoEnd is left out only when it is null, so a value of 0 is still written.
            if (autoEnd != null)
                elt.SetAttributeValue("autoEnd", autoEnd);

            if (!string.IsNullOrEmpty(adjustImage))
                elt.SetAttributeValue("adjustImage", adjustImage);

            // enableDoubleClick is always present, as "true" or "false".
            elt.SetAttributeValue("enableDoubleClick", enableDoubleClick);

            // Any nonzero enableOCR, for example 2, collapses to "1". OCR is written as "0"/"1",
            // while enableDoubleClick uses true/false.
            elt.SetAttributeValue("enableOCR", enableOCR == 0 ? "0" : "1");

            // A value of 0 is still written; only a missing value leaves maximumPageQuantityPDFOCR
            // off.
            if (maximumPageQuantityPDFOCR.HasValue)
                elt.SetAttributeValue("maximumPageQuantityPDFOCR", maximumPageQuantityPDFOCR.Value);

            elt.Add(CreateFieldElement(moduleStructure.FieldXmlCollection));
            // The empty results element is a placeholder. CreateSearchStructure finds it by name
            // and replaces it, so without it that lookup would come back null.
            if (isSearch)
                elt.Add(new XElement("results"));

            if (moduleStructure.ButtonXmlCollection != null && moduleStructure.ButtonXmlCollection.Count > 0)
                elt.Add(CreateButtonElement(moduleStructure.ButtonXmlCollection));

            if (moduleStructure.EventXmlCollection != null && moduleStructure.EventXmlCollection.Count > 0)
                elt.Add(CreateEventElement(moduleStructure.EventXmlCollection));

            return elt;
        }

        /// <summary>
        /// Returns null for a null or empty collection. The header comes from the first search
        /// only, each search then adds one content element, and an optional scripts block follows
        /// all of them. For example, two searches A and B give a structure with content(A),
        /// content(B) and then scripts if ScripSearchEntity is set.
        /// </summary>
        public XDocument CreateSearchStructure(SearchXmlCollection searchCollection)
        {
            if (searchCollection == null || searchCollection.Count == 0)
                return null;

            XDocument doc = null;
            XElement structureElement = new XElement("structure");

            foreach (SearchXmlEntity search in searchCollection)
            {
                // The header is built lazily from the first item, so module name, user and
                // application on later searches are ignored.
                if (doc == null)
                    doc = CreateStructXml(search);

                // Search contents get no autoEnd, adjustImage or page limit, use enableDoubleClick
                // false and enableOCR 0, and get the results placeholder because isSearch is true.
                XElement movementElement = GetModuleStructureXml(search, "content", true, null, null, null, null, false, 0);
                movementElement.SetAttributeValue("type", search.Type);
                movementElement.SetAttributeValue("searchadvactive", search.SearchAdvActived);

                // Replacing the placeholder keeps the filled results element in its place between
                // fields and buttons.
                movementElement.Element("results").ReplaceWith(
                    CreateSearchResultElement(search.ColumnSearchCollection, search.ResultsItemsPerPage,
                                                search.ShowDeleted, search.GroupBy, search.OrderBy));

                structureElement.Add(movementElement);
            }

            if (searchCollection.ScripSearchEntity != null)
                structureElement.Add(CreateScriptElement(searchCollection.ScripSearchEntity));

            // doc is set here because the early return guarantees at least one iteration; the
            // built structure replaces the placeholder from the first search's skeleton.
            doc.Element("eContent").Element("structure").ReplaceWith(structureElement);

            return doc;
        }

        /// <summary>
        /// Used by the module, search, web scan and new-document builders. It writes one field per
        /// entry in collection order. Name, dataType, visible, enabled, required, removeFromScreen
        /// and includeOnTheCover are set for every field, and the rest only when they have a value.
        /// An empty collection gives an empty fields element.
        /// </summary>
        private XElement CreateFieldElement(FieldXmlCollection fieldCollection)
        {
            XElement fieldsElement = new XElement("fields");
            XElement fieldElement;

            foreach (FieldXmlEntity field in fieldCollection)
            {
                fieldElement = new XElement("field");

                fieldElement.SetAttributeValue("name", field.Name);
                // Alias is skipped when null or empty here, whereas the general field builder
                // always sets it.
                if (!String.IsNullOrEmpty(field.Alias))
                    fieldElement.SetAttributeValue("alias", field.Alias);

                fieldElement.SetAttributeValue("dataType", field.DataType);
                fieldElement.SetAttributeValue("visible", field.Visible);
                fieldElement.SetAttributeValue("enabled", field.Enabled);

                // Order, DoubleEntry, DefaultValue and DefaultDescription are checked only for
                // null, so an empty string is still written as an empty attribute. Alias and mask
                // also skip empty strings.
                if (field.Order != null)
                    fieldElement.SetAttributeValue("order", field.Order);

                fieldElement.SetAttributeValue("required", field.Required);

                if (field.DoubleEntry != null)
                    fieldElement.SetAttributeValue("doubleEntry", field.DoubleEntry);

                if (field.DefaultValue != null)
                    fieldElement.SetAttributeValue("defaultValue", field.DefaultValue);

                if (!String.IsNullOrEmpty(field.Mask))
                    fieldElement.SetAttributeValue("mask", field.Mask);

                if (field.DefaultDescription != null)
                    fieldElement.SetAttributeValue("defaultDescription", field.DefaultDescription);

                // The pickList child is added before the last two attributes. Attributes and child
                // nodes are kept separately, so this order does not move the child, and the
                // attributes keep the order in which they were set.
                if (field.FieldPickListXmlEntity != null)
                    fieldElement.Add(CreatePickListElement(field.FieldPickListXmlEntity));

                fieldElement.SetAttributeValue("removeFromScreen", field.RemoveFromScreen);

                fieldElement.SetAttributeValue("includeOnTheCover", field.IncludeOnTheCover);

                fieldsElement.Add(fieldElement);
            }
            return fieldsElement;
        }

        /// <summary>
        /// Embeds a pick list's options inline: one data element per option with its id and display
        /// text, under a pickList that carries id, formType, multiSelect and hideOther (from
        /// HideOtherOption). Used by both form fields and search result columns.
        /// </summary>
        private XElement CreatePickListElement(FieldPickListXmlEntity pickListEntity)
        {
            XElement pickListElement = new XElement("pickList");
            pickListElement.SetAttributeValue("id", pickListEntity.Id);
            pickListElement.SetAttributeValue("formType", pickListEntity.FormType);
            pickListElement.SetAttributeValue("multiSelect", pickListEntity.MultiSelect);
            pickListElement.SetAttributeValue("hideOther", pickListEntity.HideOtherOption);

            XElement dataElement;
            foreach (PickListDataEntity pickListItem in pickListEntity.PickListDataCollection)
            {
                dataElement = new XElement("data");
                dataElement.SetAttributeValue("id", pickListItem.Id);
                dataElement.SetAttributeValue("display", pickListItem.Display);

                pickListElement.Add(dataElement);
            }

            return pickListElement;
        }

        /// <summary>
        /// Builds the results element that takes the place of the search placeholder. itemsPerPage
        /// is written as given, showDeleted becomes 1 or 0, and then one column element is added
        /// per entry in collection order.
        /// </summary>
        private XElement CreateSearchResultElement(ColumnSearchCollection columnCollection, int resultsItemsPerPage,
                                                    bool showDeleted, string groupBy, string orderBy)
        {
            XElement resultsElement = new XElement("results");
            resultsElement.SetAttributeValue("itemsPerPage", resultsItemsPerPage);
            resultsElement.SetAttributeValue("showDeleted", showDeleted == true ? 1 : 0);
            // groupBy and orderBy are turned into empty strings because SetAttributeValue with
            // null would leave the attribute out. This way both are always present, so a null
            // groupBy gives groupBy="".
            resultsElement.SetAttributeValue("groupBy", string.IsNullOrEmpty(groupBy) ? string.Empty : groupBy);
            resultsElement.SetAttributeValue("orderBy", string.IsNullOrEmpty(orderBy) ? string.Empty : orderBy);

            XElement columnElement;
            foreach (ColumnSearchEntity column in columnCollection)
            {
                columnElement = new XElement("column");

                // Alias is optional, while sortable, group and visible are set for every column; a
                // column that has a pick list also carries its options inline.
                columnElement.SetAttributeValue("name", column.Name);
                if (!string.IsNullOrEmpty(column.Alias))
                    columnElement.SetAttributeValue("alias", column.Alias);

                columnElement.SetAttributeValue("sortable", column.Sortable);
                columnElement.SetAttributeValue("group", column.Group);
                columnElement.SetAttributeValue("visible", column.Visible);

                if (column.FieldPickListXmlEntity != null)
                    columnElement.Add(CreatePickListElement(column.FieldPickListXmlEntity));

                resultsElement.Add(columnElement);
            }

            return resultsElement;
        }

        /// <summary>
        /// Writes one button per entry under buttons, in collection order. Each button has seven
        /// base attributes, a script child, and optional confirmation, loading, duplicate, ask and
        /// updateTo data.
        /// </summary>
        private XElement CreateButtonElement(ButtonXmlCollection buttonCollection)
        {
            XElement buttonsElement = new XElement("buttons");

            XElement buttonElement;
            foreach (ButtonXmlEntity button in buttonCollection)
            {
                buttonElement = new XElement("button");
                buttonElement.SetAttributeValue("id", button.Id);
                buttonElement.SetAttributeValue("alias", button.Alias);
                // The attribute names differ in case from the properties: HotkeyValue is written
                // as hotKeyValue and Hotkey as hotKey.
                buttonElement.SetAttributeValue("hotKeyValue", button.HotkeyValue);
                buttonElement.SetAttributeValue("hotKey", button.Hotkey);
                buttonElement.SetAttributeValue("enabled", button.Enabled);
                buttonElement.SetAttributeValue("visible", button.Visible);
                buttonElement.SetAttributeValue("showSuccess", button.ShowSuccessMessage);

                // Every button gets a script child; a null script becomes an empty CDATA section,
                // so consumers can count on the element being there.
                buttonElement.Add(
                    new XElement("script", new XCData(button.Script == null ? "" : button.Script)));

                if (!string.IsNullOrEmpty(button.ConfirmationMessage))
                    buttonElement.SetAttributeValue("confirmationMessage", button.ConfirmationMessage);

                // LoadNextIndex, DuplicateFile and DoNotAsk are checked only for null, so false or
                // 0 values are still written.
                if (button.LoadNextIndex != null)
                    buttonElement.SetAttributeValue("loadNextIndex", button.LoadNextIndex);

                if (button.DuplicateFile != null)
                    buttonElement.SetAttributeValue("duplicateFile", button.DuplicateFile);

                if (button.DoNotAsk != null)
                    buttonElement.SetAttributeValue("doNotAsk", button.DoNotAsk);

                // updateTo is added only when there is at least one update field.
                if (button.UpdateFieldCollection != null && button.UpdateFieldCollection.Count > 0)
                {
                    XElement updateToElement = new XElement("updateTo");

                    foreach (UpdateFieldEntity updateField in button.UpdateFieldCollection)
                    {
                        // The XElement constructor ignores null content, so each null or empty
                        // name, value or description simply leaves that attribute off. An update
                        // field with only a name gives an item element with just name, and one
                        // with all three empty gives a bare item.
                        updateToElement.Add(
                            new XElement("item",
                                string.IsNullOrEmpty(updateField.Name) ? null : new XAttribute("name", updateField.Name),
                                string.IsNullOrEmpty(updateField.Value) ? null : new XAttribute("value", updateField.Value),
                                    string.IsNullOrEmpty(updateField.description) ? null : new XAttribute("description", updateField.description))
                                );
                    }
                    buttonElement.Add(updateToElement);
                }

                buttonsElement.Add(buttonElement);
            }

            return buttonsElement;
        }

        /// <summary>
        /// Writes one event per entry with object (from ObjectName) and action attributes, and its
        /// script in a CDATA child, in collection order.
        /// </summary>
        private XElement CreateEventElement(EventXmlCollection eventCollection)
        {
            XElement eventsElement = new XElement("events");
            XElement eventElement;
            foreach (EventXmlEntity event2 in eventCollection)
            {
                eventElement = new XElement("event");
                eventElement.SetAttributeValue("object", event2.ObjectName);
                eventElement.SetAttributeValue("action", event2.Action);
                eventElement.Add(new XElement("script", new XCData(event2.Script)));

                eventsElement.Add(eventElement);
            }
            return eventsElement;
        }

        /// <summary>
        /// Wraps a single script in a scripts container with type and language attributes and the
        /// body as CDATA. Used for module, search, web scan and new-document scripts.
        /// </summary>
        private XElement CreateScriptElement(ScriptEntity scriptSearch)
        {
            XElement scriptsElement = new XElement("scripts");
            XElement scriptElement = new XElement("script");

            scriptElement.SetAttributeValue("type", scriptSearch.Type);
            scriptElement.SetAttributeValue("language", scriptSearch.Language);

            scriptElement.Add(new XCData(scriptSearch.Script));

            scriptsElement.Add(scriptElement);

            return scriptsElement;
        }

        /// <summary>
        /// Builds structure/directory with a path attribute and then, in order, cycle,
        /// authentication, exception, settings and an optional scripts block.
        /// </summary>
        public XDocument CreateServiceImportXml(ServiceImportXmlEntity serviceImport)
        {
            XDocument document = CreateStructXml(serviceImport);

            XElement structureElement = new XElement("structure");

            XElement directoryElement = new XElement("directory");
            // documentsNumber stays null for an unlimited cycle, and SetAttributeValue writes
            // nothing for null, so only limited cycles carry it. For example, CycleIlimited false
            // and DocumentsNumber 50 give ilimited="0" documentsNumber="50".
            object documentsNumber = null;
            directoryElement.SetAttributeValue("path", serviceImport.DirectoryPath);

            XElement cycleElement = new XElement("cycle");
            // Convert.ToInt32 on a bool gives 1 or 0, so flags in the service builders are numeric
            // rather than true/false.
            cycleElement.SetAttributeValue("ilimited", Convert.ToInt32(serviceImport.CycleIlimited));
            if (!serviceImport.CycleIlimited)
                documentsNumber = serviceImport.DocumentsNumber;
            cycleElement.SetAttributeValue("documentsNumber", documentsNumber);
            directoryElement.Add(cycleElement);

            directoryElement.Add(CreateServiceImportAuthenticatonElement(serviceImport.Authentication));

            directoryElement.Add(CreateServiceImportExceptionElement(serviceImport.Exception));

            directoryElement.Add(CreateServiceImportSettingsElement(serviceImport.Settings));

            // CreateServiceImportScriptElement can return null, which Add ignores; the directory
            // then simply has no scripts child.
            directoryElement.Add(CreateServiceImportScriptElement(serviceImport.Script));

            structureElement.Add(directoryElement);

            document.Element("eContent").Element("structure").ReplaceWith(structureElement);

            return document;
        }

        /// <summary>
        /// Always writes authentication with enabled 1 or 0. The logon child exists only when
        /// authentication is enabled, and the credential child only when the logon type equals
        /// "newcredential" ignoring case, so "NewCredential" also qualifies.
        /// </summary>
        private XElement CreateServiceImportAuthenticatonElement(ImportAuthenticatonEntity authenticationEntity)
        {
            XElement authenticationElement = new XElement("authentication");
            XElement logonElement, credentialElement;
            // The encryptor is created on each call with the key read from configuration, even
            // when no password ends up being encrypted.
            Security.Criptography.TripleDESText criptografy = new Security.Criptography.TripleDESText(CriptografyKey);

            authenticationElement.SetAttributeValue("enabled", Convert.ToInt32(authenticationEntity.Enabled));

            if (authenticationEntity.Enabled)
            {
                logonElement = new XElement("logon");
                logonElement.SetAttributeValue("type", authenticationEntity.LogonType);

                if (string.Compare(authenticationEntity.LogonType, "newcredential", true) == 0)
                {
                    credentialElement = new XElement("credential");

                    credentialElement.SetAttributeValue("user", authenticationEntity.User);
                    // Only a password marked as new goes through Encrypt; otherwise the Password
                    // value is written unchanged.
                    if (authenticationEntity.NewPassword)
                        credentialElement.SetAttributeValue("password", criptografy.Encrypt(authenticationEntity.Password));
                    else
                        credentialElement.SetAttributeValue("password", authenticationEntity.Password);

                    credentialElement.SetAttributeValue("domain", authenticationEntity.Domain);
                    credentialElement.SetAttributeValue("provider", authenticationEntity.Provider);

                    logonElement.Add(credentialElement);
                }
                authenticationElement.Add(logonElement);
            }

            return authenticationElement;
        }

        /// <summary>
        /// The exception element carries the exception path and always holds a reprocess child with
        /// enabled 1 or 0. The try child with afterMinutes and attemptsNumber appears only when
        /// reprocessing is enabled.
        /// </summary>
        private XElement CreateServiceImportExceptionElement(ImportExceptionEntity exceptionEntity)
        {
            XElement exceptionElement = new XElement("exception");
            XElement reprocessElement = new XElement("reprocess");

            exceptionElement.SetAttributeValue("path", exceptionEntity.ExceptionPath);

            reprocessElement.SetAttributeValue("enabled", Convert.ToInt32(exceptionEntity.ReprocessEnabled));
            if (exceptionEntity.ReprocessEnabled)
            {
                XElement tryElement = new XElement("try");
                tryElement.SetAttributeValue("afterMinutes", exceptionEntity.afterMinutes);
                tryElement.SetAttributeValue("attemptsNumber", exceptionEntity.attempsNumber);
                reprocessElement.Add(tryElement);
            }

            exceptionElement.Add(reprocessElement);
            return exceptionElement;
        }

        /// <summary>
        /// Writes one setting per entry with type and enabled (1 or 0). Its group elements are
        /// added directly under the setting, with no groups wrapper.
        /// </summary>
        private XElement CreateServiceImportSettingsElement(ImportSettingsCollection settingsCollection)
        {
            XElement settingsElement = new XElement("settings");
            XElement settingElement;
            foreach (ImportSettingsEntity setting in settingsCollection)
            {
                settingElement = new XElement("setting");
                settingElement.SetAttributeValue("type", setting.Type);
                settingElement.SetAttributeValue("enabled", Convert.ToInt32(setting.Enabled));

                settingElement.Add(CreateServiceImportGroupElement(setting.Groups));

                settingsElement.Add(settingElement);
            }
            return settingsElement;
        }

        /// <summary>
        /// Builds group elements inside a temporary groups wrapper and returns that wrapper's
        /// children, so the caller's setting receives group elements directly. Because those
        /// children already have a parent, XContainer.Add copies them into the setting rather than
        /// moving them.
        /// </summary>
        private IEnumerable<XElement> CreateServiceImportGroupElement(ImportSettingsGroupCollection groupCollection)
        {
            XElement groupsElement = new XElement("groups");
            XElement groupElement;
            foreach (ImportSettingsGroupEntity group in groupCollection)
            {
                groupElement = new XElement("group");
                groupElement.SetAttributeValue("name", group.GroupName);

                groupElement.Add(CreateServiceImportItemElement(group.Items));

                groupsElement.Add(groupElement);
            }
            return groupsElement.Elements();
        }

        /// <summary>
        /// Uses the same temporary-wrapper approach as the group helper: each item carries a name
        /// attribute and a value child, and the caller receives only the item elements.
        /// </summary>
        private IEnumerable<XElement> CreateServiceImportItemElement(ImportSettingsItemCollection itemCollection)
        {
            XElement itemsElement = new XElement("items");
            XElement itemElement, valueElement;
            
            foreach (ImportSettingsItemEntity item in itemCollection)
            {
                itemElement = new XElement("item");
                valueElement = new XElement("value");

                itemElement.SetAttributeValue("name", item.ItemName);

                // The value is added as content, so a string becomes escaped text and a null value
                // leaves an empty value element.
                valueElement.Add(item.Value);

                itemElement.Add(valueElement);
                itemsElement.Add(itemElement);
            }
            return itemsElement.Elements();
        }

        /// <summary>
        /// Returns null when Script is null or the literal text "null", and the caller's Add then
        /// skips it. Otherwise it returns a scripts wrapper with one script that has type, language
        /// and a CDATA body.
        /// </summary>
        private XElement CreateServiceImportScriptElement(ImportScriptEntity scriptEntity)
        {
            XElement scriptsElement = new XElement("scripts");
            XElement scriptElement = new XElement("script");

            if (scriptEntity.Script != "null" && scriptEntity.Script != null)
            {
                scriptElement.SetAttributeValue("type", scriptEntity.Type);
                scriptElement.SetAttributeValue("language", scriptEntity.Language);
                XCData data = new XCData(scriptEntity.Script);

                scriptElement.Add(data);
                scriptsElement.Add(scriptElement);
            }
            else
                scriptsElement = null;

            return scriptsElement;
        }

        /// <summary>
        /// Builds structure/delete with afterDays and a cycle child. For a limited cycle the cycle
        /// carries documentsNumber; here that is done with an explicit check rather than by passing
        /// null to SetAttributeValue.
        /// </summary>
        public XDocument CreateServiceDeleteIndexStructure(DeleteIndexXmlEntity delete)
        {
            XDocument doc = CreateStructXml(delete);

            XElement structureElement = new XElement("structure");

            XElement deleteElement = new XElement("delete");
            deleteElement.SetAttributeValue("afterDays", delete.AfterDays);

            XElement cycleElement = new XElement("cycle");
            cycleElement.SetAttributeValue("ilimited", Convert.ToInt32(delete.Cycle.IlimitedCycle));
            if (!delete.Cycle.IlimitedCycle)
                cycleElement.SetAttributeValue("documentsNumber", delete.Cycle.DocumentNumber);
            deleteElement.Add(cycleElement);

            structureElement.Add(deleteElement);

            doc.Element("eContent").Element("structure").ReplaceWith(structureElement);

            return doc;
        }

        /// <summary>
        /// Builds structure/convert with a to attribute and three children in this order: cycle,
        /// document and settings.
        /// </summary>
        public XDocument CreateServiceConvertXml(ServiceConvertXmlEntity serviceConvert)
        {
            XDocument document = CreateStructXml(serviceConvert);

            XElement structureElement = new XElement("structure");

            XElement convertElement = new XElement("convert");

            #region cycle element
            XElement cycleElement = null;
            object documentsNumber = null;

            // Both to and actionFile are written through ToString, so they carry that value's text
            // form.
            convertElement.SetAttributeValue("to", serviceConvert.ConvertTo.ToString());

            cycleElement = new XElement("cycle");
            cycleElement.SetAttributeValue("ilimited", Convert.ToInt32(serviceConvert.CycleIlimited));
            // Same rule as the import cycle: documentsNumber stays null, and is therefore left
            // out, when the cycle is unlimited.
            if (!serviceConvert.CycleIlimited)
                documentsNumber = serviceConvert.DocumentsNumber;
            cycleElement.SetAttributeValue("documentsNumber", documentsNumber);

            convertElement.Add(cycleElement);
            #endregion

            // The cycleElement variable is reused for the document element only after the cycle
            // has been added, so the cycle already in the tree is unaffected.
            cycleElement = new XElement("document");

            cycleElement.SetAttributeValue("actionFile", serviceConvert.ActionFile.ToString());
            // Both ignore flags are written as 1 or 0.
            cycleElement.SetAttributeValue("ignoreUnsupportedFile", Convert.ToInt32(serviceConvert.IgnoreUnsupportedFile));
            cycleElement.SetAttributeValue("ignoreNoFile", Convert.ToInt32(serviceConvert.IgnoreNoFile));

            convertElement.Add(cycleElement);

            convertElement.Add(CreateServiceConvertSettingsElement(serviceConvert.Settings));

            structureElement.Add(convertElement);

            document.Element("eContent").Element("structure").ReplaceWith(structureElement);

            return document;
        }

        /// <summary>
        /// Produces settings with a single setting, whatever the entity holds. The setting carries
        /// its type, then its groups directly as children, then an optional certificate.
        /// </summary>
        private XElement CreateServiceConvertSettingsElement(ConvertSettingsEntity settings)
        {
            XElement settingsElement = new XElement("settings");
            XElement settingElement = new XElement("setting");

            settingElement.SetAttributeValue("type", settings.Type);
            settingElement.Add(CreateServiceConvertGroupElement(settings.Groups));

            // The certificate block is written only when CertificateData has content. Its values
            // go to XAttribute constructors, which reject null, so the alias, file name and
            // password must be set whenever data is present.
            if (!string.IsNullOrEmpty(settings.CertificateData))
            {
                XElement signCertificate = new XElement("certificate");

                signCertificate.Add(new XAttribute("enableSign", settings.EnablePdfSign ? "1" : "0"));
                signCertificate.Add(new XAttribute("fileAlias", settings.CertificateFileAlias));
                // The certificate date records the build time with the pattern dd-MM-yyyy
                // hh:mm:ss:fff, which is a different pattern from the header's publication date.
                signCertificate.Add(new XAttribute("date", System.DateTime.Now.ToString("dd-MM-yyyy hh:mm:ss:fff")));
                signCertificate.Add(new XAttribute("fileName", settings.CertificateFileName));
                signCertificate.Add(new XAttribute("filePass", settings.CertificatePassword));
                signCertificate.Add(new XAttribute("onlySign", settings.OnlySign ? "1" : "0"));
                // The certificate data becomes the element's escaped text content, not CDATA.
                signCertificate.Value = settings.CertificateData;

                settingElement.Add(signCertificate);
            }

            settingsElement.Add(settingElement);

            return settingsElement;
        }

        /// <summary>
        /// Uses the same temporary-wrapper approach as the import groups, so the convert setting
        /// receives group elements directly.
        /// </summary>
        private IEnumerable<XElement> CreateServiceConvertGroupElement(ConvertSettingsGroupCollection groupCollection)
        {
            XElement groupsElement = new XElement("groups");
            XElement groupElement;
            foreach (ConvertSettingsGroupEntity group in groupCollection)
            {
                groupElement = new XElement("group");
                groupElement.SetAttributeValue("name", group.GroupName);

                groupElement.Add(CreateServiceConvertItemElement(group.Items));

                groupsElement.Add(groupElement);
            }
            return groupsElement.Elements();
        }

        /// <summary>
        /// Like the import items, except that a value whose Encrypt flag is set is passed through
        /// TripleDESText first. One encryptor is created per call and shared by all the items.
        /// </summary>
        private IEnumerable<XElement> CreateServiceConvertItemElement(ConvertSettingsItemCollection itemCollection)
        {
            XElement itemsElement = new XElement("items");
            XElement itemElement, valueElement;
            Security.Criptography.TripleDESText criptografy = new Security.Criptography.TripleDESText(CriptografyKey);

            foreach (ConvertSettingsItemEntity item in itemCollection)
            {
                itemElement = new XElement("item");
                valueElement = new XElement("value");

                itemElement.SetAttributeValue("name", item.ItemName);
                if(item.Encrypt)
                    valueElement.Add(criptografy.Encrypt(item.Value));
                else
                    valueElement.Add(item.Value);

                itemElement.Add(valueElement);
                itemsElement.Add(itemElement);
            }
            return itemsElement.Elements();
        }

        /// <summary>
        /// Each cleanup task writes its own element through BuildXml, and the elements are added
        /// under tasks in collection order.
        /// </summary>
        public XDocument CreateServiceCleanupXml(ServiceCleanupXmlEntity serviceCleanup)
        {
            XDocument document = CreateStructXml(serviceCleanup);

            XElement structureElement = new XElement("structure");

            XElement tasksElement = new XElement("tasks");

            foreach (CleanupTaskBase task in serviceCleanup.Tasks)
            {
                tasksElement.Add(task.BuildXml());
            }

            structureElement.Add(tasksElement);

            document.Element("eContent").Element("structure").ReplaceWith(structureElement);

            return document;
        }

        /// <summary>
        /// Builds content with type="basic" and children in a fixed order: optional new, batch
        /// document, input limit, end, existEnd, delete, scanners, import, saveFile, barcode
        /// settings, filters, upload, treeView, fields and optional buttons.
        /// </summary>
        public XDocument CreateWebScanStructure(WebScanXmlEntity webScanEntity, ScriptEntity scriptEntity)
        {
            XDocument doc = CreateStructXml(webScanEntity);

            XElement structureElement = new XElement("structure");

            XElement contentElement = new XElement("content");
            contentElement.SetAttributeValue("type", "basic");

            if (webScanEntity.NewDocument != null)
                contentElement.Add(CreateNewDocumentElement(webScanEntity.NewDocument));

            // BatchDocument, LimitInputFile and BarcodeSettings are added directly from the entity
            // without a helper, and Add ignores any that are null.
            contentElement.Add(webScanEntity.BatchDocument);

            contentElement.Add(webScanEntity.LimitInputFile);

            contentElement.Add(CreateEndDocumentElement(webScanEntity.EndDocument));

            contentElement.Add(CreateExistDocumentElement(webScanEntity.ExistDocument));

            contentElement.Add(CreateDeleteElement(webScanEntity.Delete));

            contentElement.Add(CreateScannerElement(webScanEntity.Scanners));

            contentElement.Add(CreateImportElement(webScanEntity.Import));

            contentElement.Add(CreateSaveFileElement(webScanEntity.SaveFile));

            contentElement.Add(webScanEntity.BarcodeSettings);

            contentElement.Add(CreateFiltersElement(webScanEntity.Filters));

            contentElement.Add(CreateUploadElement(webScanEntity.Upload));

            contentElement.Add(CreateTreeViewElement(webScanEntity.TreeView));

            contentElement.Add(CreateFieldElement(webScanEntity.FieldXmlCollection));

            if (webScanEntity.ButtonXmlCollection != null && webScanEntity.ButtonXmlCollection.Count > 0)
                contentElement.Add(CreateButtonElement(webScanEntity.ButtonXmlCollection));

            structureElement.Add(contentElement);

            // The replacement must come before the script is appended. The Add below targets
            // whatever structure element is in the document at that moment, so swapping the order
            // would attach scripts to the placeholder that ReplaceWith then discards.
            doc.Element("eContent").Element("structure").ReplaceWith(structureElement);

            if (scriptEntity != null)
                doc.Element("eContent").Element("structure").Add(CreateScriptElement(scriptEntity));

            return doc;
        }

        /// <summary>
        /// The new element carries autoAcquire, checkOpenFile and path, followed by identification
        /// and typification children, in that order.
        /// </summary>
        private XElement CreateNewDocumentElement(WebScanNewDocumentEntity newDocument)
        {
            XElement newElement = new XElement("new");

            newElement.SetAttributeValue("autoAcquire", newDocument.AutoAcquire);
            newElement.SetAttributeValue("checkOpenFile", newDocument.CheckOpenFile);
            newElement.SetAttributeValue("path", newDocument.Path);

            newElement.Add(CreateIdentificationElement(newDocument.Identification));
            newElement.Add(CreateTypificationElement(newDocument.Typification));

            return newElement;
        }

        private XElement CreateIdentificationElement(NewDocumentIdentificationEntity identification)
        {
            XElement identificationElement = new XElement("identification");

            // autoCreate and auto are written for every identification.
            identificationElement.SetAttributeValue("autoCreate", identification.AutoCreate);
            identificationElement.SetAttributeValue("auto", identification.Auto);

            if (identification.Auto == 1) // Value not added if auto disabled
                identificationElement.SetAttributeValue("enabled", identification.Enabled); 

            return identificationElement;
        }

        private XElement CreateTypificationElement(NewDocumentTypificationEntity typification)
        {
            XElement typificationElement = new XElement("typification");

            typificationElement.SetAttributeValue("type", typification.Type);

            return typificationElement;
        }

        /// <summary>
        /// The end element carries five attributes, with filePerPage taken from FilesPerPage, and a
        /// preIndex child.
        /// </summary>
        private XElement CreateEndDocumentElement(WebScanEndDocumentEntity endDocument)
        {
            XElement endElement = new XElement("end");

            endElement.SetAttributeValue("showConfirmation", endDocument.ShowConfirmation);
            endElement.SetAttributeValue("path", endDocument.Path);
            endElement.SetAttributeValue("autoEnd", endDocument.AutoEnd);
            endElement.SetAttributeValue("endPerPage", endDocument.EndPerPage);
            endElement.SetAttributeValue("filePerPage", endDocument.FilesPerPage);

            endElement.Add(CreatePreIndexElement(endDocument.PreIndex));

            return endElement;
        }

        private XElement CreatePreIndexElement(EndDocumentPreIndexEntity preIndex)
        {
            XElement preIndexElement = new XElement("preIndex");

            // enabled is always written; with Enabled 0 the element holds only enabled="0".
            preIndexElement.SetAttributeValue("enabled", preIndex.Enabled);

            if (preIndex.Enabled == 1) // Value not added if preIndex disabled
            {
                preIndexElement.SetAttributeValue("queue", preIndex.Queue);
                preIndexElement.SetAttributeValue("situationDoc", preIndex.Situation);
                preIndexElement.SetAttributeValue("pendency", preIndex.Pendency);
            }

            return preIndexElement;
        }

        /// <summary>
        /// The element is named existEnd and carries confirmation, queue, situationDoc (from
        /// Situation) and pendency without checks.
        /// </summary>
        private XElement CreateExistDocumentElement(WebScanExistDocumentEntity existDocument)
        {
            XElement existElement = new XElement("existEnd");

            existElement.SetAttributeValue("showConfirmation", existDocument.ShowConfirmation);
            existElement.SetAttributeValue("queue", existDocument.Queue);
            existElement.SetAttributeValue("situationDoc", existDocument.Situation);
            existElement.SetAttributeValue("pendency", existDocument.Pendency);

            return existElement;
        }

        private XElement CreateDeleteElement(WebScanDeleteEntity delete)
        {
            XElement deleteElement = new XElement("delete");

            // Both delete options are written without checks.
            deleteElement.SetAttributeValue("showConfirmation", delete.ShowConfirmation);
            deleteElement.SetAttributeValue("deleteOpenFileAuto", delete.DeleteOpenFileAuto);

            return deleteElement;
        }

        /// <summary>
        /// Capabilities are included only when UseScannerSettings is 0 or 2; a scanner with 1 gets
        /// no capabilities child.
        /// </summary>
        private XElement CreateScannerElement(WebScanScannerCollection scanners)
        {
            XElement scannerElement = new XElement("scanners");
            XElement scanElement;
            foreach (WebScanScannerEntity scanner in scanners)
            {
                scanElement = new XElement("scanner");

                scanElement.SetAttributeValue("id", scanner.Id);
                scanElement.SetAttributeValue("name", scanner.Name);
                scanElement.SetAttributeValue("useScannerSettings", scanner.UseScannerSettings);
                scanElement.SetAttributeValue("showUserInterface", scanner.ShowUserInterface);
                scanElement.SetAttributeValue("snapShot", scanner.SnapShot);

                if (scanner.UseScannerSettings == 0 || scanner.UseScannerSettings == 2)
                    scanElement.Add(CreateCapabiliesElement(scanner.Capabilities));

                scannerElement.Add(scanElement);
            }
            return scannerElement;
        }

        /// <summary>
        /// Writes one capabilitie element per entry with id, name and value, under capabilities, in
        /// collection order.
        /// </summary>
        private XElement CreateCapabiliesElement(ScannerCapabilitieCollection capabilitiesCollection)
        {
            XElement capabiliesElement = new XElement("capabilities");
            XElement capabilieElement;
            foreach (ScannerCapabilitieEntity capabilitie in capabilitiesCollection)
            {
                capabilieElement = new XElement("capabilitie");

                capabilieElement.SetAttributeValue("id", capabilitie.Id);
                capabilieElement.SetAttributeValue("name", capabilitie.Name);
                capabilieElement.SetAttributeValue("value", capabilitie.Value);

                capabiliesElement.Add(capabilieElement);
            }
            return capabiliesElement;
        }

        private XElement CreateImportElement(WebScanImportEntity import)
        {
            XElement importElement = new XElement("import");

            // The three import options are written without checks.
            importElement.SetAttributeValue("move", import.Move);
            importElement.SetAttributeValue("multi", import.Multi);
            importElement.SetAttributeValue("applyFilter", import.ApplyFilter);

            return importElement;
        }

        /// <summary>
        /// extension comes from Extencion. The additional settings block is added only when its
        /// count is above zero, and AdditionalSettings is read directly, so it must not be null.
        /// </summary>
        private XElement CreateSaveFileElement(WebScanSaveFileEntity saveFile)
        {
            XElement saveFileElement = new XElement("saveFile");

            saveFileElement.SetAttributeValue("format", saveFile.Format);
            saveFileElement.SetAttributeValue("extension", saveFile.Extencion);
            saveFileElement.SetAttributeValue("bitsPixel", saveFile.BitsPixel);
            saveFileElement.SetAttributeValue("dither", saveFile.Dither);
            saveFileElement.SetAttributeValue("palette", saveFile.Palette);

            if (saveFile.AdditionalSettings.Count > 0)
                saveFileElement.Add(CreateAdditionalSettingElement(saveFile.AdditionalSettings));

            return saveFileElement;
        }

        /// <summary>
        /// Writes one filter per entry with id, type and enabled. Like saveFile, a filter gets
        /// additionalSetting only when it has entries, and its AdditionalSettings must be non-null.
        /// </summary>
        private XElement CreateFiltersElement(WebScanFiltersCollection filtersCollection)
        {
            XElement filtersElement = new XElement("filters");
            XElement filterElement;
            foreach (FilterEntity filter in filtersCollection)
            {
                filterElement = new XElement("filter");

                filterElement.SetAttributeValue("id", filter.Id);
                filterElement.SetAttributeValue("type", filter.Type);
                filterElement.SetAttributeValue("enabled", filter.Enabled);

                if (filter.AdditionalSettings.Count > 0)
                    filterElement.Add(CreateAdditionalSettingElement(filter.AdditionalSettings));

                filtersElement.Add(filterElement);
            }
            return filtersElement;
        }

        /// <summary>
        /// Shared by saveFile and filters. It writes each additional setting as an item with name
        /// and value, under additionalSetting.
        /// </summary>
        private XElement CreateAdditionalSettingElement(AdditionalSettingCollection additionalCollection)
        {
            XElement additionalSettingElement = new XElement("additionalSetting");
            XElement additionalElement;
            foreach (AdditionalSettingEntity additional in additionalCollection)
            {
                additionalElement = new XElement("item");

                additionalElement.SetAttributeValue("name", additional.Name);
                additionalElement.SetAttributeValue("value", additional.Value);

                additionalSettingElement.Add(additionalElement);
            }
            return additionalSettingElement;
        }

        /// <summary>
        /// upload holds server then client, and client nests backup, giving server url, client
        /// thread and bytesPerPacket, and backup enabled and path.
        /// </summary>
        private XElement CreateUploadElement(WebScanUploadEntity upload)
        {
            XElement uploadElement = new XElement("upload");

            uploadElement.Add(CreateServerElement(upload.Server));
            uploadElement.Add(CreateClientElement(upload.Client));

            return uploadElement;
        }

        private XElement CreateServerElement(UploadServerEntity server)
        {
            XElement serverElement = new XElement("server");

            serverElement.SetAttributeValue("url", server.Url);

            return serverElement;
        }

        private XElement CreateClientElement(UploadClientEntity client)
        {
            XElement clientElement = new XElement("client");
            clientElement.SetAttributeValue("thread", client.Thread);
            clientElement.SetAttributeValue("bytesPerPacket", client.BytesPerPacket);
            clientElement.Add(CreateClienteBackupElement(client.Backup));

            return clientElement;
        }

        private XElement CreateClienteBackupElement(UploadClientBackupEntity backup)
        {
            XElement backupElement = new XElement("backup");
            backupElement.SetAttributeValue("enabled", backup.Enabled);
            backupElement.SetAttributeValue("path", backup.Path);

            return backupElement;
        }

        /// <summary>
        /// SizeTree is checked first: when it has a value it is written as size, and a size of 0
        /// forces enabled=0 and checked=0 and returns at once. Otherwise enabled comes from the
        /// entity, and checked is written only when enabled is 1. For example, SizeTree 250 with
        /// Enabled 0 gives size="250" enabled="0" and no checked, while SizeTree null with Enabled
        /// 1 and Checked 1 gives enabled="1" checked="1" and no size.
        /// </summary>
        private XElement CreateTreeViewElement(WebScanTreeViewEntity treeView)
        {
            XElement treeViewElement = new XElement("treeView");

            if (treeView.SizeTree != null)
            {
                treeViewElement.SetAttributeValue("size", treeView.SizeTree.Value);

                if (treeView.SizeTree.Value == 0)
                {
                    treeViewElement.SetAttributeValue("enabled", 0);
                    treeViewElement.SetAttributeValue("checked", 0);

                    return treeViewElement;
                }
            }
            treeViewElement.SetAttributeValue("enabled", treeView.Enabled);
            if (treeView.Enabled == 1)
                treeViewElement.SetAttributeValue("checked", treeView.Checked);
                        
            return treeViewElement;
        }

        /// <summary>
        /// Builds content with type="basic" holding validation, barcode, fields and optional
        /// buttons, in that order. Scripts are appended after the placeholder has been replaced,
        /// for the same reason as in the web scan builder.
        /// </summary>
        public XDocument CreateNewDocumentStructure(NewDocumentXmlEntity newDocumentEntity, ScriptEntity scriptEntity)
        {
            XDocument doc = CreateStructXml(newDocumentEntity);

            XElement structureElement = new XElement("structure");

            XElement contentElement = new XElement("content");
            contentElement.SetAttributeValue("type", "basic");

            contentElement.Add(CreateValidationElement(
                newDocumentEntity.EnableQuantityDocuments,
                newDocumentEntity.BlockChangeDocumentQuantity,
                newDocumentEntity.DocumentQuantity,
                newDocumentEntity.EnableQuantityFiles,
                newDocumentEntity.BlockChangeFileQuantity,
                newDocumentEntity.FilesQuantity));

            contentElement.Add(CreateGenerateBarcodeElement(
                newDocumentEntity.GenerateBarcode,
                newDocumentEntity.BarcodeFormat,
                newDocumentEntity.BarcodeFields)
            );

            contentElement.Add(CreateFieldElement(newDocumentEntity.FieldXmlCollection));

            if (newDocumentEntity.ButtonXmlCollection != null && newDocumentEntity.ButtonXmlCollection.Count > 0)
                contentElement.Add(CreateButtonElement(newDocumentEntity.ButtonXmlCollection));

            structureElement.Add(contentElement);

            doc.Element("eContent").Element("structure").ReplaceWith(structureElement);

            if (scriptEntity != null)
                doc.Element("eContent").Element("structure").Add(CreateScriptElement(scriptEntity));

            return doc;
        }

        /// <summary>
        /// The four booleans are written as lower-case "true"/"false" strings, and the two
        /// quantities as given. XAttribute rejects null, so both quantity strings must be non-null.
        /// </summary>
        private XElement CreateValidationElement(bool enableQuantityDocuments, bool blockChangeDocumentQuantity, string documentQuantity, bool enableQuantityFiles, bool blockChangeFileQuantity, string filesQuantity)
        {
            XElement validation = new XElement("validation");

            XElement documentElement = new XElement("document");
            documentElement.Add(new XAttribute("enableQuantityDocuments", enableQuantityDocuments ? "true" : "false"));
            documentElement.Add(new XAttribute("blockChangeDocumentQuantity", blockChangeDocumentQuantity ? "true" : "false"));
            documentElement.Add(new XAttribute("documentQuantity", documentQuantity));

            XElement fileElement = new XElement("file");
            fileElement.Add(new XAttribute("enableQuantityFiles", enableQuantityFiles ? "true" : "false"));
            fileElement.Add(new XAttribute("blockChangeFileQuantity", blockChangeFileQuantity ? "true" : "false"));
            fileElement.Add(new XAttribute("filesQuantity", filesQuantity));

            validation.Add(documentElement);
            validation.Add(fileElement);

            return validation;
        }

        private XElement CreateGenerateBarcodeElement(bool generateBarcode, string barcodeFormat, XElement barcodeFields)
        {
            XElement barcodeElement = new XElement("barcode");
            // bool.ToString gives "True" or "False" with a capital letter, unlike the lower-case
            // values written by CreateValidationElement and by SetAttributeValue for bools.
            barcodeElement.Add(new XAttribute("generate", generateBarcode.ToString()));
            barcodeElement.Add(new XAttribute("format", barcodeFormat));

            // barcodeFields is inserted as it is, and a null value is ignored, leaving barcode
            // with just its two attributes.
            barcodeElement.Add(barcodeFields);

            return barcodeElement;
        }

        /// <summary>
        /// Builds structure/watcher with sleepHours, deleteDocument (from LogicalExclusion), order
        /// and docPerCycle, then rules and notification children in that order.
        /// </summary>
        public XDocument CreateServiceWatcherXml(WatcherXmlEntity serviceWatcher)
        {
            XDocument document = CreateStructXml(serviceWatcher);

            XElement structureElement = new XElement("structure");

            XElement watcherElement = new XElement("watcher");

            watcherElement.SetAttributeValue("sleepHours", serviceWatcher.SleepHours);
            watcherElement.SetAttributeValue("deleteDocument", serviceWatcher.LogicalExclusion);
            watcherElement.SetAttributeValue("order", serviceWatcher.Order);
            // docPerCycle always comes from Cycle.DocumentNumber; unlike the other service cycles,
            // no unlimited flag is written here.
            watcherElement.SetAttributeValue("docPerCycle", serviceWatcher.Cycle.DocumentNumber);

            watcherElement.Add(CreateRulesElement(serviceWatcher));
            watcherElement.Add(CreateNotificationElement(serviceWatcher));
            
            structureElement.Add(watcherElement);

            document.Element("eContent").Element("structure").ReplaceWith(structureElement);

            return document;
        }

        /// <summary>
        /// Public, so the rules block can be built on its own. Under fields it lists each watched
        /// field with name, alias, operator, days and typeDocTemporality (from ByDocType). Under
        /// ignoreQueues it lists queues by id and alias (from Name). Both containers are written
        /// even when they have no entries.
        /// </summary>
        public XElement CreateRulesElement(WatcherXmlEntity serviceWatcher)
        { 
            XElement fieldsElement = new XElement("fields"), fieldElement;
            foreach (WatcherFieldEntity field in serviceWatcher.WatcherField)
            {
                fieldElement = new XElement("field");
                fieldElement.SetAttributeValue("name", field.FieldName);
                fieldElement.SetAttributeValue("alias", field.FieldAlias);
                fieldElement.SetAttributeValue("operator", field.Operator);
                // A null Days becomes an empty string, so the attribute is always present; Days 30
                // gives days="30".
                fieldElement.SetAttributeValue("days", field.Days == null ? string.Empty : field.Days.ToString());
                fieldElement.SetAttributeValue("typeDocTemporality", field.ByDocType);
                fieldsElement.Add(fieldElement);
            }

            XElement ignoreQueuesElement = new XElement("ignoreQueues");            
            foreach (WatcherIgnoreQueuesEntity ignoreQueue in serviceWatcher.IgnoreQueues)
            {
                // The fieldElement variable is reused for queue elements, and each pass still
                // creates a fresh element.
                fieldElement = new XElement("queue");
                fieldElement.SetAttributeValue("id", ignoreQueue.Id);
                fieldElement.SetAttributeValue("alias", ignoreQueue.Name);
                ignoreQueuesElement.Add(fieldElement);
            }
            
            return new XElement("rules",
                fieldsElement,
                ignoreQueuesElement);
        }

        /// <summary>
        /// adhocUser is included only when AdHocUser.Id is nonzero. The mail and webService
        /// children are always added, in that order.
        /// </summary>
        public XElement CreateNotificationElement(WatcherXmlEntity serviceWatcher)
        {
            XElement notificationElement = new XElement("notification");

            if (serviceWatcher.AdHocUser.Id != 0)
            {
                XElement adhocUserElement = new XElement("adhocUser");
                adhocUserElement.SetAttributeValue("userId", serviceWatcher.AdHocUser.Id);
                adhocUserElement.SetAttributeValue("userName", serviceWatcher.AdHocUser.Login);
                adhocUserElement.SetAttributeValue("enabled", serviceWatcher.AdHocUser.Enabled);
                notificationElement.Add(adhocUserElement);
            }

            notificationElement.Add(CreateMailElement(serviceWatcher));
            notificationElement.Add(CreateWebServiceElement(serviceWatcher));

            return notificationElement;
        }
        
        /// <summary>
        /// mail carries subject and enabled, a body in CDATA with a fieldName attribute, and sendTo
        /// listing each user with id and name (from Login).
        /// </summary>
        public XElement CreateMailElement(WatcherXmlEntity serviceWatcher)
        {
            XElement mailElement = new XElement("mail");

            mailElement.SetAttributeValue("subject", serviceWatcher.Mail.Subject);
            mailElement.SetAttributeValue("enabled", serviceWatcher.Mail.Enabled);
            
            XElement bodyElement = new XElement("body", new XCData(serviceWatcher.Mail.Body));
            bodyElement.Add(new XAttribute("fieldName", serviceWatcher.Mail.FieldNameInfo));

            mailElement.Add(bodyElement);
            XElement sendToElement = new XElement("sendTo");
            foreach (WatcherUserEntity user in serviceWatcher.Mail.ToUsers)
            {
                sendToElement.Add(new XElement("user",
                    new XAttribute("id", user.Id),
                    new XAttribute("name", user.Login)));
            }
            
            mailElement.Add(sendToElement);

            return mailElement;
        }

        /// <summary>
        /// webService carries url, name (from ServiceName), method and enabled, a parameters list
        /// with six attributes per parameter, and a return element that names the result field.
        /// </summary>
        public XElement CreateWebServiceElement(WatcherXmlEntity serviceWatcher)
        {
            XElement webService = new XElement("webService");

            webService.SetAttributeValue("url", serviceWatcher.WebService.Url);
            webService.SetAttributeValue("name", serviceWatcher.WebService.ServiceName);
            webService.SetAttributeValue("method", serviceWatcher.WebService.Method);
            webService.SetAttributeValue("enabled", serviceWatcher.WebService.Enabled);

            XElement parametersElement = new XElement("parameters");
            XElement parameterElement;
            foreach (WatcherWebServiceParameterEntity parameter in serviceWatcher.WebService.Parameters)
            {
                parameterElement = new XElement("parameter");
                parameterElement.SetAttributeValue("name", parameter.Name);
                parameterElement.SetAttributeValue("dataType", parameter.DataType);
                parameterElement.SetAttributeValue("value", parameter.Value);
                parameterElement.SetAttributeValue("sendNull", parameter.SendNull);
                parameterElement.SetAttributeValue("fieldNameParameter", parameter.FieldNameParameter);
                parameterElement.SetAttributeValue("xmlFieldParameter", parameter.XmlFieldParameter);

                parametersElement.Add(parameterElement);
            }

            webService.Add(parametersElement);

            // The result field name goes through the XAttribute constructor, which rejects null,
            // so WebService.Result must be set; the parameter attributes above instead drop null
            // values silently.
            XElement returnElement = new XElement("return",
                new XElement("field",
                    new XAttribute("name", serviceWatcher.WebService.Result)));

            webService.Add(returnElement);

            return webService;
        }

        public void UpdateRequiredQueueWatcher(int? queueId, int oldQueueId)
        {
           
        }

        /// <summary>
        /// Read from appSettings on every access, not cached. A missing or empty setting comes back
        /// as an empty string instead of null, and that value is what both encrypting helpers pass
        /// to the TripleDESText constructor.
        /// </summary>
        private string CriptografyKey
        {
            get
            {
                string criptografyKey = System.Configuration.ConfigurationManager.AppSettings["CriptografyKey"];
                return string.IsNullOrEmpty(criptografyKey) ? string.Empty : criptografyKey;
            }
        }

        #endregion
    }
}
