namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    using System;
    using System.Data;
    using Business.Interfaces;
    using Library.Helper;

    /// <summary> 
    /// Classe para armazenar informações de uma Aplicação.
    /// </summary>
    public abstract class AApplicationEntity
    {
        #region Propriedades
        /// <summary>
        /// Código numérico da Aplicação.
        /// </summary>
        [AllowFilter("applicationId", DbType.Int32)]
        public int Id { get; set; }

        /// <summary>
        /// Código da Aplicação.
        /// </summary>
        [AllowFilter("applicationCode", DbType.String)]
        public string Code { get; set; }

        /// <summary>
        /// Nome da Aplicação.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Apelido da Aplicação.
        /// </summary>
        public string Alias { get; set; }

        /// <summary>
        /// Indica se a Aplicação está ativa ou não.
        /// </summary>
        [AllowFilter("active", DbType.Boolean)]
        public bool Active { get; set; }

        /// <summary>
        /// Indica se a Aplicação tem controle de versão ou não.
        /// </summary>
        public bool VersionControl { get; set; }

        /// <summary>
        /// Código do tipo de Aplicação. É uma indicação para criar os campos.
        /// Valores: 1 - Documento, 2 - Arquivo.
        /// </summary>
        public int ApplicationTypeId { get; set; }
        
        /// <summary>
        /// Número Globalmente Único - Uso no MarketPlace.
        /// </summary>
        public Guid Uid { get; }

        /// <summary>
        /// Código de Índice para tabela Owners.
        /// Responsável por controlar a empresa que a Aplicação pertence.
        /// </summary>
        [AllowFilter("ownerId", DbType.String)]
        public int? OwnerId { get; set; }
        #endregion

        #region Construtores
        /// <summary>
        /// Construtor de AplicationEntity;
        /// </summary>
        protected AApplicationEntity()
        {

        }

        /// <summary>
        /// Construtor de AplicationEntity;
        /// </summary>
        protected AApplicationEntity(int id, string code, string name, string alias, int ownerId, bool active, bool versionControl, int applicationTypeId, Guid uid)
        {
            // Every argument is copied to a property. Because ownerId is a plain int, entities
            // built here always have OwnerId set; only the parameterless constructor leaves it
            // null.
            Id = id;
            Code = code;
            Active = active;
            Name = name;
            OwnerId = ownerId;
            Alias = alias;
            VersionControl = versionControl;
            ApplicationTypeId = applicationTypeId;
            // Uid has no setter, so this constructor is the only place it gets a value. Instances
            // built with the parameterless constructor keep the default Guid.
            Uid = uid;
        }
        #endregion

        #region Métodos

        /// <summary>
        /// Lazy caches for the related objects below. Each one is filled on the first call that
        /// returns non-null and reused afterwards. Later calls therefore ignore their arguments
        /// (user id, business object) and do not see changes made after loading.
        /// </summary>
        private OwnerEntity owner;
        private StorageCollection storages;
        private FieldCollection fields;
        private DocumentGroupCollection documentGroups;
        private QueueCollection queues;
        private SituationDocumentCollection situationDocuments;
        private PendencyCollection pendencies;

        /// <summary>
        /// Retorna a Empresa proprietária da Aplicação.
        /// </summary>
        /// <returns></returns>
        public OwnerEntity Owner(int currentUserId, IOwnerBiz ownerBiz)
        {
            // A null result from the business call is not cached, so the lookup runs again on the
            // next call.
            if (owner == null)
            {
                // Without OwnerId there is nothing to look up, so ownerBiz is not called and null
                // is returned.
                if (OwnerId.HasValue)
                {
                    owner = ownerBiz.Get(new OwnerEntity(), OwnerId, currentUserId, null, null, default(ResultType));
                }
            }
            return owner;
        }

        /// <summary>
        /// Retorna os Storages associados a Aplicação.
        /// </summary>
        /// <returns></returns>
        public StorageCollection Storages(IStorageBiz storageBiz)
        {
            // pageCount only satisfies the out parameter and is never read. The whole result is
            // cached.
            int? pageCount = 0;
            if (storages == null)
            {
                storages = storageBiz.GetByApplication(new StorageCollection(), Id, null, out pageCount);
            }
            return storages;
        }

        /// <summary>
        /// Retorna os Campos associados a Aplicação.
        /// </summary>
        /// <returns></returns>
        public FieldCollection Fields(IFieldBiz fieldBiz)
        {
            if (fields == null)
            {
                fields = fieldBiz.GetByApplication(new FieldCollection(), Id, null);
            }
            return fields;
        }

        /// <summary>
        /// Retorna os Grupos de Tipos de Documentos da Aplicação relacionados.
        /// </summary>
        /// <returns></returns>
        public DocumentGroupCollection DocumentGroups(IDocumentGroupBiz documentGroupBiz)
        {
            if (documentGroups == null)
            {
                // Only Id, ResultType.Simple and a true flag are supplied; every other criterion
                // is null. The result therefore depends only on the application.
                documentGroups = documentGroupBiz.Get(new DocumentGroupCollection(), null, null, null, null, null, null, Id, null, ResultType.Simple, null, null, true, null, null);
            }
            return documentGroups;
        }

        /// <summary>
        /// Retorna as Filas da Aplicação relacionadas.
        /// </summary>
        /// <returns></returns>
        public QueueCollection Queues(int currentUserId, IQueueBiz queueBiz)
        {
            int? pageCount = 0;
            if (queues == null)
            {
                // The user id is passed on, but the cache is shared. The list loaded for the first
                // caller is returned to every later caller on this instance, whatever user id they
                // pass.
                queues = queueBiz.GetByApplication(new QueueCollection(), Id, null, null, new Filter(true), out pageCount, currentUserId, null, null, ResultType.Simple);
            }
            return queues;
        }

        /// <summary>
        /// Retorna as Situações para Documentos das aplicação relacionados.
        /// </summary>
        /// <returns></returns>
        public SituationDocumentCollection SituationDocuments(int currentUserId, ISituationDocumentBiz situationDocumentBiz)
        {
            int? pageCount = 0;
            if (situationDocuments == null)
            {
                situationDocuments = situationDocumentBiz.GetByApplication(new SituationDocumentCollection(), Id, currentUserId, null, null,
                    new Filter(true), out pageCount, null, null, ResultType.Simple);
            }
            return situationDocuments;
        }

        /// <summary>
        /// Retorna as Pendencias da Aplicação relacionadas.
        /// </summary>
        /// <returns></returns>
        public PendencyCollection Pendencies(IPendencyBiz pendencyBiz)
        {
            int? pageCount = 0;
            if (pendencies == null)
            {
                // Loaded with ResultType.Basic, while queues and situations use ResultType.Simple.
                pendencies = pendencyBiz.GetByApplication(new PendencyCollection(), Id, null, null, null, new Filter(true), out pageCount, null, null, ResultType.Basic);
            }
            return pendencies;
        }

        #endregion
    }
}
