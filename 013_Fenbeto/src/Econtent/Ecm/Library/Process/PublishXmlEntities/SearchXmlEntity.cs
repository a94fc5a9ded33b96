/*
 * Models search screens for publishing: a SearchXmlCollection groups SearchXmlEntity definitions
 * and carries one ScriptEntity for the whole set. Each SearchXmlEntity is a
 * ModuleStructureXmlEntity with its own fields plus a ColumnSearchCollection for result columns,
 * along with paging, deleted-record display and grouping and ordering strings. Add on each
 * collection creates, stores and returns the entity, and All returns a copied list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Process.PublishXmlEntities
{
    public class SearchXmlCollection : Collection<SearchXmlEntity>
    {
        /// <summary>
        /// Set only through the constructor; there is no parameterless constructor, so a script
        /// entity, possibly null, is supplied whenever the collection is created.
        /// </summary>
        public ScriptEntity ScripSearchEntity { get; private set; }

        public SearchXmlCollection(ScriptEntity scripEntity)
        {
            this.ScripSearchEntity = scripEntity;
        }

        public List<SearchXmlEntity> All
        {
            get
            {
                return this.Items.ToList();
            }
        }

        /// <summary>
        /// Each call builds a full SearchXmlEntity, so module name and user login are given per
        /// entry rather than taken from the collection.
        /// </summary>
        public SearchXmlEntity Add(string moduleName, string userLogin, FieldXmlCollection fieldXmlCollection, ColumnSearchCollection columnSearchCollection, int resultsItemsPerPage, bool showDeleted, string groupBy, string orderBy)
        {
            SearchXmlEntity structure = new SearchXmlEntity(moduleName, userLogin, fieldXmlCollection, columnSearchCollection, resultsItemsPerPage, showDeleted, groupBy, orderBy);
            base.Add(structure);
            return structure;
        }
    }

    public class SearchXmlEntity : ModuleStructureXmlEntity
    {
        /// <summary>
        /// Type and SearchAdvActived are not constructor arguments; they stay null and false until
        /// set on the returned entity.
        /// </summary>
        public string Type { get; set; }
        public bool SearchAdvActived { get; set; }
        /// <summary>
        /// ResultsItemsPerPage is stored as given; zero or negative values are not rejected here.
        /// </summary>
        public int ResultsItemsPerPage { get; private set; }
        public bool ShowDeleted { get; private set; }
        public string GroupBy { get; private set; }
        public string OrderBy { get; private set; }
        public ColumnSearchCollection ColumnSearchCollection { get; private set; }

        public SearchXmlEntity(string moduleName, string userLogin, FieldXmlCollection fieldXmlCollection, ColumnSearchCollection columnSearchCollection, int resultsItemsPerPage, bool showDeleted, string groupBy, string orderBy)
            : base(moduleName, userLogin, fieldXmlCollection)
        {
            this.ColumnSearchCollection = columnSearchCollection;
            this.ResultsItemsPerPage = resultsItemsPerPage;
            this.ShowDeleted = showDeleted;
            this.GroupBy = groupBy;
            this.OrderBy = orderBy;
        }
    }

    public class ColumnSearchCollection : Collection<ColumnSearchEntity>
    {
        public List<ColumnSearchEntity> All
        {
            get
            {
                return this.Items.ToList();
            }
        }

        public ColumnSearchEntity Add(string name, int sortable, int group, int visible)
        {
            ColumnSearchEntity columnSearchEntity = new ColumnSearchEntity(name, sortable, group, visible);
            base.Add(columnSearchEntity);
            return columnSearchEntity;
        }

        /// <summary>
        /// The alias is set after construction here even though ColumnSearchEntity has a
        /// five-argument constructor that takes it; the outcome is the same entity with Alias
        /// filled.
        /// </summary>
        public ColumnSearchEntity Add(string name, string alias, int sortable, int group, int visible)
        {
            ColumnSearchEntity columnSearchEntity = new ColumnSearchEntity(name, sortable, group, visible);
            columnSearchEntity.Alias = alias;
            base.Add(columnSearchEntity);
            return columnSearchEntity;
        }
    }

    public class ColumnSearchEntity
    {
        public string Name { get; private set; }
        public string Alias { get; set; }
        public int Sortable { get; private set; }
        public int Visible { get; private set; }
        public int Group { get; private set; }

        public FieldPickListXmlEntity FieldPickListXmlEntity { get; set; }

        /// <summary>
        /// Chains to the five-argument constructor with a null alias, so both forms set every field
        /// in one place.
        /// </summary>
        public ColumnSearchEntity(string name, int sortable, int group, int visible) : this(name, null, sortable, group, visible) { }

        public ColumnSearchEntity(string name, string alias, int sortable, int group, int visible)
        {
            this.Name = name;
            this.Alias = alias;
            this.Sortable = sortable;
            this.Visible = visible;
            this.Group = group;
        }
    }
}
