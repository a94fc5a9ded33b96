/*
 * Holds the screen structure of a module as an object tree for publishing:
 * ModuleStructureXmlEntity carries the fields, and optionally buttons and events, on top of the
 * module name and user login from StructureXmlEntity. A field may point to a
 * FieldPickListXmlEntity with its pick-list rows, and a button may carry an UpdateFieldCollection.
 * The collections share one pattern: a typed Add builds an entity from its required values,
 * appends it through Collection<T>.Add and returns it so optional properties can be set on it, and
 * All returns a copied list. NewDocumentXmlEntity extends the module structure with document and
 * file quantity and barcode settings.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Process.PublishXmlEntities
{
    public class ModuleStructureXmlEntity : StructureXmlEntity
    {
        /// <summary>
        /// Set only by the constructor; ButtonXmlCollection and EventXmlCollection below stay null
        /// until assigned.
        /// </summary>
        public FieldXmlCollection FieldXmlCollection { get; private set; }
        public ButtonXmlCollection ButtonXmlCollection { get; set; }
        public EventXmlCollection EventXmlCollection { get; set; }

        public ModuleStructureXmlEntity(string moduleName, string userLogin, FieldXmlCollection fieldXmlCollection)
            : base(moduleName, userLogin)
        {
            this.FieldXmlCollection = fieldXmlCollection;
        }
    }

    public class FieldXmlCollection : Collection<FieldXmlEntity>
    {
        public List<FieldXmlEntity> All
        {
            get
            {
                return this.Items.ToList();
            }
        }

        public FieldXmlEntity Add(string name, string dataType, int visible, int enabled, int required)
        {
            FieldXmlEntity fieldXmlEntity = new FieldXmlEntity(name, dataType, visible, enabled, required);
            base.Add(fieldXmlEntity);
            return fieldXmlEntity;
        }

        /// <summary>
        /// The constructor takes no alias, so this overload sets Alias after building the entity
        /// and before adding it; the shorter overload leaves Alias null.
        /// </summary>
        public FieldXmlEntity Add(string name, string alias, string dataType, int visible, int enabled, int required)
        {
            FieldXmlEntity fieldXmlEntity = new FieldXmlEntity(name, dataType, visible, enabled, required);
            fieldXmlEntity.Alias = alias;
            base.Add(fieldXmlEntity);
            return fieldXmlEntity;
        }
    }

    public class FieldXmlEntity
    {
        public string Name { get; private set; }
        public string Alias { get; set; }
        public string DataType { get; private set; }
        /// <summary>
        /// Visible, Enabled and Required are ints fixed at construction; RemoveFromScreen and
        /// IncludeOnTheCover are settable ints that start at 0.
        /// </summary>
        public int Visible { get; private set; }
        public int Enabled { get; private set; }
        public int RemoveFromScreen { get; set; }
        public int IncludeOnTheCover { get; set; }
        /// <summary>
        /// Order and DoubleEntry are nullable, so an unset value stays null and is distinct from 0.
        /// </summary>
        public int? Order { get; set; }
        public int Required { get; private set; }
        public int? DoubleEntry { get; set; }
        public string DefaultValue { get; set; }
        public string Mask { get; set; }
        public string DefaultDescription { get; set; }

        /// <summary>
        /// Null unless a pick list is attached to the field after construction.
        /// </summary>
        public FieldPickListXmlEntity FieldPickListXmlEntity { get; set; }

        public FieldXmlEntity(string name, string dataType, int visible, int enabled, int required)
        {
            this.Name = name;
            this.DataType = dataType;
            this.Visible = visible;
            this.Enabled = enabled;
            this.Required = required;

            // These four are written as null explicitly; Alias, Mask and FieldPickListXmlEntity
            // are also null after construction because they are not assigned.
            this.Order = null;
            this.DoubleEntry = null;
            this.DefaultValue = null;
            this.DefaultDescription = null;
        }
    }

    /// <summary>
    /// Every property is settable and the constructor assigns none, so Id, MultiSelect and
    /// HideOtherOption are 0 and FormType and PickListDataCollection are null until filled in.
    /// </summary>
    public class FieldPickListXmlEntity
    {
        public int Id { get; set; }
        public string FormType { get; set; }
        public int MultiSelect { get; set; }
        public int HideOtherOption { get; set; }
        public PickListDataCollection PickListDataCollection { get; set; }

        public FieldPickListXmlEntity()
        {
        }
    }

    public class PickListDataCollection : Collection<PickListDataEntity>
    {
        public List<PickListDataEntity> All
        {
            get
            {
                return this.Items.ToList();
            }
        }

        /// <summary>
        /// Both the id and the display text are strings, so a numeric key is passed in text form,
        /// for example "3".
        /// </summary>
        public PickListDataEntity Add(string id, string display)
        {
            PickListDataEntity pickListDataEntity = new PickListDataEntity(id, display);
            base.Add(pickListDataEntity);
            return pickListDataEntity;
        }
    }

    public class PickListDataEntity
    {
        public string Id { get; private set; }
        public string Display { get; private set; }

        public PickListDataEntity(string id, string display)
        {
            this.Id = id;
            this.Display = display;
        }
    }

    public class ButtonXmlCollection : Collection<ButtonXmlEntity>
    {
        public List<ButtonXmlEntity> All
        {
            get
            {
                return this.Items.ToList();
            }
        }

        public ButtonXmlEntity Add(string id, string alias, int hotkeyValue, string hotkey, string script, int enabled, int visible)
        {
            // Add and the constructor both take script before enabled and visible; keep that order
            // when calling, because enabled and visible are both ints and a swapped pair would
            // still compile.
            ButtonXmlEntity buttonXmlEntity = new ButtonXmlEntity(id, alias, hotkeyValue, hotkey, script, enabled, visible);
            base.Add(buttonXmlEntity);
            return buttonXmlEntity;
        }
    }

    public class ButtonXmlEntity
    {
        public string Id { get; private set; }
        public string Alias { get; private set; }
        public int HotkeyValue { get; private set; }
        public string Hotkey { get; private set; }
        public int Enabled { get; private set; }
        public int Visible { get; private set; }
        public string Script { get; private set; }
        public string ConfirmationMessage { get; set; }
        /// <summary>
        /// These nullable ints default to null; the constructor nulls LoadNextIndex and
        /// ShowSuccessMessage explicitly and leaves DoNotAsk and DuplicateFile at their default
        /// null.
        /// </summary>
        public int? LoadNextIndex { get; set; }
        public int? DoNotAsk { get; set; }
        public int? DuplicateFile { get; set; }
        public int? ShowSuccessMessage { get; set; }
        public UpdateFieldCollection UpdateFieldCollection { get; set; }

        public ButtonXmlEntity(string id, string alias, int hotkeyValue, string hotkey, string script, int enabled, int visible)
        {
            this.Id = id;
            this.Alias = alias;
            this.HotkeyValue = hotkeyValue;
            this.Hotkey = hotkey;
            this.Script = script;
            this.Enabled = enabled;
            this.Visible = visible;
            this.ConfirmationMessage = null;
            this.LoadNextIndex = null;
            this.ShowSuccessMessage = null;
        }
    }

    public class UpdateFieldCollection : Collection<UpdateFieldEntity>
    {
        /// <summary>
        /// Unlike the other collections here, All is typed as IList, though the value is still a
        /// new List copy.
        /// </summary>
        public IList<UpdateFieldEntity> All
        {
            get
            {
                return this.Items.ToList();
            }
        }

        public UpdateFieldEntity Add(string name)
        {
            UpdateFieldEntity updateFieldEntity = new UpdateFieldEntity(name);
            base.Add(updateFieldEntity);
            return updateFieldEntity;
        }
    }

    public class EventXmlCollection : Collection<EventXmlEntity>
    {
        public List<EventXmlEntity> All
        {
            get
            {
                return this.Items.ToList();
            }
        }

        /// <summary>
        /// Each event ties an object name and an action to a script, all three fixed once built.
        /// </summary>
        public EventXmlEntity Add(string objectName, string action, string script)
        {
            EventXmlEntity eventXmlEntity = new EventXmlEntity(objectName, action, script);
            base.Add(eventXmlEntity);
            return eventXmlEntity;
        }
    }

    public class EventXmlEntity
    {
        public string ObjectName { get; private set; }
        public string Action { get; private set; }
        public string Script { get; private set; }

        public EventXmlEntity(string objectName, string action, string script)
        {
            this.ObjectName = objectName;
            this.Action = action;
            this.Script = script;
        }
    }

    /// <summary>
    /// Same field, button and event shape as its base, plus settings for a new-document screen.
    /// </summary>
    public class NewDocumentXmlEntity : ModuleStructureXmlEntity
    {
        public bool EnableQuantityDocuments { get; set; }
        public bool BlockChangeDocumentQuantity { get; set; }
        /// <summary>
        /// DocumentQuantity and FilesQuantity are strings, unlike the bool switches next to them,
        /// and are stored exactly as given without parsing.
        /// </summary>
        public string DocumentQuantity { get; set; }
        public bool EnableQuantityFiles { get; set; }
        public bool BlockChangeFileQuantity { get; set; }
        public string FilesQuantity { get; set; }
        public bool GenerateBarcode { get; set; }
        public string BarcodeFormat { get; set; }
        /// <summary>
        /// Kept as an XElement passed in by the caller, so the barcode field list is an XML
        /// fragment rather than an entity collection.
        /// </summary>
        public XElement BarcodeFields { get; set; }
        
        public NewDocumentXmlEntity(string moduleName, string userLogin, FieldXmlCollection fieldXmlCollection,
                                    bool generateBarcode, string barcodeFormat, XElement barcodeFields,
                                    ButtonXmlCollection buttons,
                                    bool enableQuantityDocuments,
                                    bool blockChangeDocumentQuantity,
                                    string documentQuantity,
                                    bool enableQuantityFiles,
                                    bool blockChangeFileQuantity,
                                    string filesQuantity)
            : base(moduleName, userLogin, fieldXmlCollection)
        {
            this.EnableQuantityDocuments = enableQuantityDocuments;
            this.BlockChangeDocumentQuantity = blockChangeDocumentQuantity;
            this.DocumentQuantity = documentQuantity;
            this.EnableQuantityFiles = enableQuantityFiles;
            this.BlockChangeFileQuantity = blockChangeFileQuantity;
            this.FilesQuantity = filesQuantity;
            this.GenerateBarcode = generateBarcode;
            this.BarcodeFormat = barcodeFormat;
            this.BarcodeFields = barcodeFields;
            // Buttons arrive as a constructor argument here, while the base constructor only sets
            // fields; EventXmlCollection is still left null.
            this.ButtonXmlCollection = buttons;
        }
    }
}
