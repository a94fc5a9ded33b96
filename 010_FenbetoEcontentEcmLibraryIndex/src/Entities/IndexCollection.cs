/*
 * Models an indexed document in two shapes, a system record and a field-data record, that share
 * base identifiers for related entities. Each related entity, including the other shape and the
 * field values, loads on first request through a business interface the caller passes, then stays
 * in a private field for later calls. IndexCollection builds either shape from raw values and
 * stores both under the common base type. Field values come back as groups of name and value
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.Entities;

namespace Fenbeto.Econtent.Ecm.Library.Index.Entities
{
    public class IndexCollection : System.Collections.ObjectModel.Collection<AIndexEntity>
    {
        public IList<AIndexEntity> All
        {
            // Each read copies the items into a new list, so sorting or editing it leaves the
            // collection unchanged.
            get { return Items.ToList(); }
        }


        /// <summary>
        /// The fifteen-value overload builds the system shape and returns it typed, so callers can
        /// keep setting its own members.
        /// </summary>
        public IndexSystemEntity Add(int id, int indexTypeId, int queueId, int situationDocumentId, int pendencyId, int documentTypeId, int applicationId, bool deleted, bool usingDoc, string machine, string barCode, int fileCount, string identity, DateTime insertDate, DateTime updateDate)
        {
            var entity = new IndexSystemEntity(id, indexTypeId, queueId, situationDocumentId, pendencyId, documentTypeId, applicationId, deleted, usingDoc, machine, barCode, fileCount, identity, insertDate, updateDate);

            Add(entity);

            return entity;
        }


        /// <summary>
        /// The nine-value overload builds the field-data shape from the base fields only.
        /// </summary>
        public IndexDataEntity Add(int id, int indexTypeId, int queueId, int situationDocumentId, int pendencyId, int documentTypeId, int applicationId, bool deleted, bool usingDoc)
        {
            var entity = new IndexDataEntity(id, indexTypeId, queueId, situationDocumentId, pendencyId, documentTypeId, applicationId, deleted, usingDoc);

            Add(entity);

            return entity;
        }

    }

    /// <summary>
    /// Base of both shapes: integer ids name related entities, and each accessor method turns one
    /// id into its entity on demand.
    /// </summary>
    public abstract class AIndexEntity
    {
        /// <summary>
        /// The filter tag pairs Id with the name indexId and DbType.Int64, matching its long type;
        /// the constructors widen an int id.
        /// </summary>
        [AllowFilter("indexId", System.Data.DbType.Int64)]
        public long Id { get; set; }
        public int IndexTypeId { get; set; }
        public int QueueId { get; set; }
        public int SituationDocumentId { get; set; }
        public int PendencyId { get; set; }
        public int DocumentTypeId { get; set; }
        public int ApplicationId { get; set; }

        public bool Deleted { get; set; }
        public bool UsingDoc { get; set; }


        /// <summary>
        /// Caches for the accessors; null means not loaded, so a null business result is fetched
        /// again on the next call.
        /// </summary>
        private IndexTypeEntity indexType;

        private QueueEntity queue;

        private SituationDocumentEntity situationDocument;

        private PendencyEntity pendency;

        private IndexFileCollection indexFiles;


        private DocumentGroupEntity documentGroup;

        private DocumentTypeEntity documentType;

        private ApplicationEntity application;



        protected AIndexEntity()
        { }


        protected AIndexEntity(int id, int indexTypeId, int queueId, int situationDocumentId, int pendencyId, int documentTypeId, int applicationId, bool deleted, bool usingDoc)
        {
            Id = id;
            IndexTypeId = indexTypeId;
            QueueId = queueId;
            SituationDocumentId = situationDocumentId;
            PendencyId = pendencyId;
            DocumentTypeId = documentTypeId;
            ApplicationId = applicationId;
            Deleted = deleted;
            UsingDoc = usingDoc;
        }

        /// <summary>
        /// Every accessor follows this pattern: the first call loads and caches, and later calls
        /// return the cache and ignore their arguments. For example, Queue(5, biz) then Queue(9,
        /// biz) both give the queue loaded for user 5.
        /// </summary>
        public IndexTypeEntity IndexType(IIndexTypeBiz indexTypeBiz)
        {
            if (indexType == null)
                indexType = indexTypeBiz.Get<IndexTypeEntity>(indexType, IndexTypeId);

            return indexType;
        }


        public QueueEntity Queue(int currentUserId, IQueueBiz queueBiz)
        {
            if (queue == null)
                queue = queueBiz.Get<QueueEntity>(queue, QueueId, currentUserId);

            return queue;
        }


        public SituationDocumentEntity SituationDocument(int currentUserId, ISituationDocumentBiz situationDocumentBiz)
        {
            if (situationDocument == null)
                situationDocument = situationDocumentBiz.Get<SituationDocumentEntity>(situationDocument, SituationDocumentId, null, currentUserId);

            return situationDocument;
        }


        public PendencyEntity Pendency(UserLoggedEntity user, IPendencyBiz pendencyBiz)
        {
            if (pendency == null)
                pendency = pendencyBiz.Get<PendencyEntity>(pendency, PendencyId, null, user);

            return pendency;
        }


        /// <summary>
        /// The cached files reflect the applicationCode and result of the first call only.
        /// </summary>
        public IndexFileCollection IndexFile(string applicationCode, ResultType result, IIndexFileBiz indexFileBiz)
        {
            if (indexFiles == null)
                indexFiles = indexFileBiz.GetByIndex<IndexFileCollection>(indexFiles, Id, ApplicationId, applicationCode, result);

            return indexFiles;
        }


        /// <summary>
        /// Loads or reuses the cached document type first, then the group by its DocumentGroupId,
        /// so one call can fill both caches; a null type makes that read throw.
        /// </summary>
        public DocumentGroupEntity DocumentGroup(IDocumentTypeBiz documentTypeBiz, IDocumentGroupBiz documentGroupBiz)
        {
            if (documentGroup == null)
                documentGroup = documentGroupBiz.Get<DocumentGroupEntity>(DocumentType(documentTypeBiz).DocumentGroupId);

            return documentGroup;
        }


        public DocumentTypeEntity DocumentType(IDocumentTypeBiz documentTypeBiz)
        {
            if (documentType == null)
                documentType = documentTypeBiz.Get<DocumentTypeEntity>(DocumentTypeId);

            return documentType;
        }


        public ApplicationEntity Application(int currentUserId, IApplicationBiz applicationBiz)
        {
            if (application == null)
                application = applicationBiz.Get<ApplicationEntity>(application, ApplicationId, currentUserId, null);

            return application;
        }

    }


    /// <summary>
    /// System shape: adds capture details such as machine, barcode and file count, and reaches its
    /// field-data counterpart by the same Id.
    /// </summary>
    public class IndexSystemEntity : AIndexEntity
    {
        public string Machine { get; set; }
        public string BarCode { get; set; }
        public int FileCount { get; set; }
        public string Identify { get; set; }
        public DateTime InsertDate { get; set; }
        public DateTime UpdateDate { get; set; }

        private IndexDataEntity indexData;


        public IndexSystemEntity()
        { }


        public IndexSystemEntity(int id, int indexTypeId, int queueId, int situationDocumentId, int pendencyId, int documentTypeId, int applicationId, bool deleted, bool usingDoc, string machine, string barCode, int fileCount, string identity, DateTime insertDate, DateTime updateDate)
            : base(id, indexTypeId, queueId, situationDocumentId, pendencyId, documentTypeId, applicationId, deleted, usingDoc)
        {
            Machine = machine;
            BarCode = barCode;
            FileCount = fileCount;
            Identify = identity;
            InsertDate = insertDate;
            UpdateDate = updateDate;
        }


        /// <summary>
        /// Cached like the base accessors, so a later call with another user or application code
        /// returns the first result.
        /// </summary>
        public IndexDataEntity IndexData(string applicationCode, UserLoggedEntity currentUser, IIndexBiz indexBiz)
        {
            if (indexData == null)
                indexData = indexBiz.Get<IndexDataEntity>(indexData, Id, applicationCode, currentUser);

            return indexData;
        }

    }




    /// <summary>
    /// Field-data shape: no stored members beyond the base, only lazy links to its system record
    /// and its field values.
    /// </summary>
    public class IndexDataEntity : AIndexEntity
    {
        private IndexSystemEntity indexSystem;

        private IndexDataCollection indexDataCollection;


        public IndexDataEntity()
        { }


        public IndexDataEntity(int id, int indexTypeId, int queueId, int situationDocumentId, int pendencyId, int documentTypeId, int applicationId, bool deleted, bool usingDoc)
            : base(id, indexTypeId, queueId, situationDocumentId, pendencyId, documentTypeId, applicationId, deleted, usingDoc)
        { }


        /// <summary>
        /// Mirror of IndexData: same Id, loaded once, then cached.
        /// </summary>
        public IndexSystemEntity GetIndexSystem(string applicationCode, UserLoggedEntity currentUser, IIndexBiz indexBiz)
        {
            if (indexSystem == null)
                indexSystem = indexBiz.Get<IndexSystemEntity>(indexSystem, Id, applicationCode, currentUser);

            return indexSystem;
        }


        /// <summary>
        /// Loads this index's field values once using Id, ApplicationId and the flow identifiers;
        /// totalRecords only satisfies the out parameter and is dropped.
        /// </summary>
        public IndexDataCollection GetIndexFieldsData(string applicationCode, UserLoggedEntity currentUser, string codFlowExecuteUid, string codFlowExecute, string codFlowExecuteTaskUid, string codFlowExecuteTask, IIndexBiz indexBiz)
        {
            int totalRecords;

            if (indexDataCollection == null)
                indexDataCollection = indexBiz.GetFieldData<IndexDataCollection>(indexDataCollection, null, Id, ApplicationId, applicationCode, currentUser, string.Empty, true, null, null, null, codFlowExecuteUid, codFlowExecute, codFlowExecuteTaskUid, codFlowExecuteTask, out totalRecords);

            return indexDataCollection;
        }

    }


    /// <summary>
    /// Outer level of field data: each element is one group of name and value entries.
    /// </summary>
    public class IndexDataCollection : System.Collections.ObjectModel.Collection<IndexFieldDataCollection>
    {
        public IList<IndexFieldDataCollection> All
        {
            get { return Items.ToList(); }
        }

    }


    public class IndexFieldDataCollection : System.Collections.ObjectModel.Collection<IndexFieldDataEntity>
    {
        public IList<IndexFieldDataEntity> All
        {
            get { return Items.ToList(); }
        }


        public IndexFieldDataEntity Add(string name, string value)
        {
            var entity = new IndexFieldDataEntity(name, value);

            Add(entity);

            return entity;
        }

        /// <summary>
        /// Gives the same result as the three-value constructor, with Display set by the
        /// initializer.
        /// </summary>
        public IndexFieldDataEntity Add(string name, string value, string display)
        {
            var entity = new IndexFieldDataEntity(name, value){ Display = display };

            Add(entity);

            return entity;
        }

        /// <summary>
        /// Appends in list order; a null list makes foreach throw, while null elements are stored
        /// because Collection&lt;T&gt; accepts them.
        /// </summary>
        public void Add(List<IndexFieldDataEntity> indexFieldDataList)
        {
            foreach (var indexFieldData in indexFieldDataList)
                Add(indexFieldData);
        }
    }

    /// <summary>
    /// The parameterless constructor leaves every member at its default, and no constructor here
    /// sets MultiSelect.
    /// </summary>
    public class IndexFieldDataEntity
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Display { get; set; }
        public bool MultiSelect { get; set; }

        public IndexFieldDataEntity()
        { }


        public IndexFieldDataEntity(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public IndexFieldDataEntity(string name, string value, string display)
        {
            Name = name;
            Value = value;
            Display = display;
        }
    }




  
}
