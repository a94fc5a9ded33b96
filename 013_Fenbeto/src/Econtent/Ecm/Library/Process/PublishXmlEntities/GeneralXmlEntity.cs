/*
 * Models a module's general publish data as plain objects: GeneralXmlEntity adds a required
 * FieldGeneralCollection and an optional ScriptGlobalCollection to the module name and login from
 * StructureXmlEntity. Each collection extends Collection<T> with an Add overload that builds the
 * entity from raw values, stores it and returns it, so the caller can fill the settable properties
 * afterwards. The All property on each collection returns a new List built by ToList. Adding to or
 * removing from that list leaves the collection unchanged, though the entities in it are the same
 * instances. These types only hold values and do no serialization.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Process.PublishXmlEntities
{
    public class GeneralXmlEntity : StructureXmlEntity
    {
        public FieldGeneralCollection FieldGeneralCollection { get; private set; }
        /// <summary>
        /// Unlike the field collection, this is not set by the constructor and stays null until
        /// assigned.
        /// </summary>
        public ScriptGlobalCollection ScriptGlobalCollection { get; set; }

        public GeneralXmlEntity(string moduleName, string userLogin, FieldGeneralCollection fieldGeneralCollection)
            : base(moduleName, userLogin)
        {
            this.FieldGeneralCollection = fieldGeneralCollection;
        }
    }

    public class FieldGeneralCollection : Collection<FieldGeneralEntity>
    {
        public List<FieldGeneralEntity> All
        {
            get
            {
                return this.Items.ToList();
            }
        }

        /// <summary>
        /// Only name, alias, data type and size are required; PickList, Precision, Escale, Format,
        /// Mask, SaveMask, width, Operator and Position start at their defaults and are set on the
        /// returned entity.
        /// </summary>
        public FieldGeneralEntity Add(string name, string alias, string dataType, int size)
        {
            FieldGeneralEntity fieldGeneralEntity = new FieldGeneralEntity(name, alias, dataType, size);
            base.Add(fieldGeneralEntity);
            return fieldGeneralEntity;
        }
    }

    public class FieldGeneralEntity
    {
        public string Name { get; private set; }
        public string Alias { get; private set; }
        public string DataType { get; private set; }
        public string PickList { get; set; }
        public int Size { get; private set; }
        public int Precision { get; set; }
        public int Escale { get; set; }
        public string Format { get; set; }
        public string Mask { get; set; }
        public bool SaveMask { get; set; }
        /// <summary>
        /// This lower-case width is a separate property from Position.Width; nothing here keeps the
        /// two in step.
        /// </summary>
        public int width { get; set; }
        public int Operator { get; set; }
        /// <summary>
        /// Null until assigned; PositionEntity has no public setters, so changing the layout means
        /// assigning a new instance.
        /// </summary>
        public PositionEntity Position { get; set; }

        public FieldGeneralEntity(string name, string alias, string dataType, int size)
        {
            this.Name = name;
            this.Alias = alias;
            this.DataType = dataType;
            this.Size = size;
        }
    }

    public class PositionEntity
    {
        public int Top { get; private set; }
        public int Left { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }

        public PositionEntity(int top, int left, int width, int height)
        {
            this.Top = top;
            this.Left = left;
            this.Width = width;
            this.Height = height;
        }
    }

    public class ScriptGlobalCollection : Collection<ScriptGlobalEntity>
    {
        public List<ScriptGlobalEntity> All
        {
            get
            {
                return this.Items.ToList();
            }
        }

        public ScriptGlobalEntity Add(string type, string value)
        {
            ScriptGlobalEntity scriptGlobalEntity = new ScriptGlobalEntity(type, value);
            base.Add(scriptGlobalEntity);
            return scriptGlobalEntity;
        }
    }

    public class ScriptGlobalEntity
    {
        public string Type { get; private set; }
        public string Value { get; private set; }

        public ScriptGlobalEntity(string type, string value)
        {
            this.Type = type;
            this.Value = value;
        }
    }

    public class ScriptEntity
    {
        public string Type { get; private set; }
        public string Script { get; private set; }
        public string Language { get; private set; }

        public ScriptEntity(string type, string script, string language)
        {
            this.Type = type;
            this.Script = script;
            this.Language = language;
        }
    }
}
