/*
 * Describes the pick lists a module publishes: PickListStructureXmlEntity adds a
 * PickListXmlCollection to the module name and login from StructureXmlEntity. Each
 * PickListXmlEntity fixes at construction its id, names, form and modal types, multi-select flag
 * and its own PickListQueryXmlCollection of queries. Both collections build, store and return
 * entities through their Add overloads, and All hands back a new list copied with ToList, so
 * editing that list does not change the collection.
 */
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Fenbeto.Econtent.Ecm.Library.Process.PublishXmlEntities
{
    public class PickListStructureXmlEntity : StructureXmlEntity
    {
        /// <summary>
        /// Set only by the constructor, with no public setter for replacing it later.
        /// </summary>
        public PickListXmlCollection PickListXmlCollection { get; private set; }

        public PickListStructureXmlEntity(string moduleName, string userLogin, PickListXmlCollection pickListXmlCollection)
            : base(moduleName, userLogin)
        {
            this.PickListXmlCollection = pickListXmlCollection;
        }
    }

    public class PickListXmlCollection : Collection<PickListXmlEntity>
    {
        public List<PickListXmlEntity> All
        {
            get
            {
                return this.Items.ToList();
            }
        }

        /// <summary>
        /// The querys argument is stored as the same collection instance, so queries added to it
        /// later still appear under this pick list.
        /// </summary>
        public PickListXmlEntity Add(int id, string name, string displayField, string idField, string formType, string modalType, int multiSelect, PickListQueryXmlCollection querys)
        {
            PickListXmlEntity pickListXmlEntity = new PickListXmlEntity(id, name, displayField, idField, formType, modalType, multiSelect, querys);
            base.Add(pickListXmlEntity);
            return pickListXmlEntity;
        }
    }

    public class PickListXmlEntity
    {
        public int Id { get; private set; }
        public string Name { get; private set; }
        public string DisplayField { get; private set; }
        public string IdField { get; private set; }
        public string FormType { get; private set; }
        public string ModalType { get; private set; }
        public int MultiSelect { get; private set; }
        /// <summary>
        /// Querys is null if null was passed; nothing here creates an empty collection.
        /// </summary>
        public PickListQueryXmlCollection Querys { get; private set; }

        public PickListXmlEntity(int id, string name, string displayField, string idField, string formType, string modalType, int multiSelect, PickListQueryXmlCollection querys)
        {
            this.Id = id;
            this.Name = name;
            this.DisplayField = displayField;
            this.IdField = idField;
            this.FormType = formType;
            this.ModalType = modalType;
            this.MultiSelect = multiSelect;
            this.Querys = querys;
        }
    }

    public class PickListQueryXmlCollection : Collection<PickListQueryXmlEntity>
    {
        public List<PickListQueryXmlEntity> All
        {
            get
            {
                return this.Items.ToList();
            }
        }

        /// <summary>
        /// The id is nullable, so a query may be added without one; the last parameter, named
        /// querys, becomes the entity's Query.
        /// </summary>
        public PickListQueryXmlEntity Add(int? id, string name, string alias, string querys)
        {
            PickListQueryXmlEntity pickListQueryXmlEntity = new PickListQueryXmlEntity(id, name, alias, querys);
            base.Add(pickListQueryXmlEntity);
            return pickListQueryXmlEntity;
        }
    }

    public class PickListQueryXmlEntity
    {
        public int? Id { get; private set; }
        public string Name { get; private set; }
        public string Alias { get; private set; }
        public string Query { get; private set; }

        public PickListQueryXmlEntity(int? id, string name, string alias, string query)
        {
            this.Id = id;
            this.Name = name;
            this.Alias = alias;
            this.Query = query;
        }
    }
}
