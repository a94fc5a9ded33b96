using System.Collections.ObjectModel;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Process.Entities
{
  /// <summary>
  ///   Colecao de dados da classe <see cref="ProcessEntity" />
  /// </summary>
  public class ProcessCollection : Collection<AProcessEntity>
  {
    /// <summary>
    ///   Recupera todos os itens da coleção
    /// </summary>
    public System.Collections.Generic.List<AProcessEntity> All
    {
      get { return Items.ToList(); }
    }

    /// <summary>
    /// Filtra os item pelo nome do mesmo
    /// </summary>
    public AProcessEntity this[string name]
    {
      get { return Items.Where(items => items.Name.Equals(name)).FirstOrDefault(); }
    }

    /// <summary>
    /// Cria um item da classe <see cref="ProcessEntity" /> e adicionar a coleção atual
    /// </summary>
    /// <param name="id">Id do processo</param>
    /// <param name="name">Nome do processo</param>
    /// <param name="alias">Apelido do processo</param>
    /// <returns>Retorna objeto do tipo <see cref="ProcessEntity" /></returns>
    public ProcessEntity Add(int id, string name, string alias)
    {
      var result = new ProcessEntity(id, name, alias);
      Add(result);

      return result;
    }

    /// <summary>
    /// Cria um item da classe <see cref="ProcessDetailsEntity" /> e adicionar a coleção atual
    /// </summary>
    /// <returns>Retorna objeto do tipo <see cref="ProcessDetailsEntity" /></returns>
    public ProcessDetailsEntity Add(int id, string name, string alias, string description, short order, bool active, int queueId, int situationDocumentId, int pendencyId, int nextQueueId,
      int nextSituationDocumentId, int nextPendencyId, short priority, int errorQueueId, int errorSituationDocumentId, int errorPendencyId, string setting, int applicationId,
      string applicationCode, int eventId, string eventName, string eventAlias, int documentTypeId, string userLogOn, System.DateTime insertDate, System.DateTime updateDate,
      int windowsServiceId, int groupDocId, string publishedFile, int? hashCode, string winServiceName)
    {
      var result = new ProcessDetailsEntity(id, name, alias, description, order, active, queueId, situationDocumentId, pendencyId, nextQueueId, nextSituationDocumentId, nextPendencyId,
        priority, errorQueueId, errorSituationDocumentId, errorPendencyId, setting, applicationId, applicationCode, eventId, eventName, eventAlias, documentTypeId, userLogOn, insertDate,
        updateDate, windowsServiceId, groupDocId, publishedFile, hashCode, winServiceName);
      Add(result);

      return result;
    }
  }

  /// <summary>
  ///   Classe abstract que representa os dados mapeado da tabela Process
  /// </summary>
  public abstract class AProcessEntity
  {
    /// <summary>
    ///   Id do processo
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    ///   Nome do processo
    /// </summary>
    [Helper.AllowFilter("processName", System.Data.DbType.String)]
    public string Name { get; set; }

    /// <summary>
    ///   Apelido do processo
    /// </summary>
    public string Alias { get; set; }

    #region Construtores

    /// <summary>
    ///   Inicializa uma nova instância da classe <see cref="AProcessEntity" />.
    /// </summary>
    protected AProcessEntity() { }

    /// <summary>
    ///   Inicializa uma nova instância da classe <see cref="AProcessEntity" />.
    /// </summary>
    /// <param name="id">Id do processo</param>
    /// <param name="name">Nome do processo</param>
    /// <param name="alias">Apelido do processo</param>
    protected AProcessEntity(int id, string name, string alias)
    {
      Id = id;
      Name = name;
      Alias = alias;
    }

    #endregion
  }

  /// <summary>
  ///   Classe que representa os dados mapeado da tabela Process.
  /// </summary>
  public class ProcessEntity : AProcessEntity
  {
    #region Construtores

    /// <summary>
    ///   Inicializa uma nova instância da classe <see cref="ProcessEntity" />.
    /// </summary>
    public ProcessEntity() { }

    /// <summary>
    ///   Inicializa uma nova instância da classe <see cref="ProcessEntity" />.
    /// </summary>
    /// <param name="id">Id do processo</param>
    /// <param name="name">Nome do processo</param>
    /// <param name="alias">Apelido do processo</param>
    public ProcessEntity(int id, string name, string alias) :
      base(id, name, alias) { }

    #endregion
  }

  /// <summary>
  ///   Classe que representa os dados completo mapeado da tabela Process
  /// </summary>
  public class ProcessDetailsEntity : AProcessEntity
  {
    #region Propriedades

    /// <summary>
    ///   Descricao do processo
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    ///   Ordem de execução do processo
    /// </summary>
    public short Order { get; set; }

    /// <summary>
    ///   Processo ativo ou não
    /// </summary>
    [Helper.AllowFilter("processActive", System.Data.DbType.Boolean)]
    public bool Active { get; set; }

    /// <summary>
    ///   Fila do processo ao qual entrará no processo
    /// </summary>
    public int QueueId { get; set; }

    /// <summary>
    ///   Situação do documento attu ao qual estará na fila atual
    /// </summary>
    public int SituationDocumentId { get; set; }

    /// <summary>
    ///   Pendencia ao qual estará na fila atual
    /// </summary>
    public int PendencyId { get; set; }

    /// <summary>
    ///   Fila de saida do processo ao qual a execução do processo ira mandar o arquivo
    /// </summary>
    public int NextQueueId { get; set; }

    /// <summary>
    ///   Situação do documento ao qual estará na fila de saida
    /// </summary>
    public int NextSituationDocumentId { get; set; }

    /// <summary>
    ///   Pendencia ao qual estará na fila de saida
    /// </summary>
    public int NextPendencyId { get; set; }

    /// <summary>
    ///   Prioridade que o processo será executado
    /// </summary>
    public short Priority { get; set; }

    /// <summary>
    ///   Fila usada pelo processo caso ocorra algum erro no processamento do objeto
    /// </summary>
    public int ErrorQueueId { get; set; }

    /// <summary>
    ///   Situação do documento atual em caso de erro
    /// </summary>
    public int ErrorSituationDocumentId { get; set; }

    /// <summary>
    ///   Pendencia em caso de erro
    /// </summary>
    public int ErrorPendencyId { get; set; }

    /// <summary>
    ///   Configuração da tela de administração do processo
    /// </summary>
    public string Setting { get; set; }

    /// <summary>
    ///   Aplicação que o processo esta vinculado
    /// </summary>
    public int ApplicationId { get; set; }

    /// <summary>
    ///   Codigo da aplicação no qual o processo esta vinculado.
    /// </summary>
    public string ApplicationCode { get; set; }

    /// <summary>
    ///   Evento que o processo esta atualmente.
    /// </summary>
    [Helper.AllowFilter("eventId", System.Data.DbType.Int32)]
    public int EventId { get; set; }

    /// <summary>
    ///   Nome do evento atual
    /// </summary>
    [Helper.AllowFilter("eventName", System.Data.DbType.String)]
    public string EventName { get; set; }

    /// <summary>
    ///   Apelido do evento atual
    /// </summary>
    public string EventAlias { get; set; }

    /// <summary>
    ///   Id do tipo dos documentos vinculados ao processo
    /// </summary>
    public int DocumentTypeId { get; set; }

    /// <summary>
    ///   Login do usuario utilizado pelo processo para acesso ao Scss
    /// </summary>
    public string UserLogOn { get; set; }

    /// <summary>
    ///   Data de inclusão do processo
    /// </summary>
    public System.DateTime InsertDate { get; set; }

    /// <summary>
    ///   Data de atualizaçãodo processo
    /// </summary>
    public System.DateTime UpdateDate { get; set; }

    /// <summary>
    ///   Id do Serviço windows atual
    /// </summary>
    [Helper.AllowFilter("serverWinServiceId", System.Data.DbType.Int32)]
    public int? ServerWinServiceId { get; set; }

    /// <summary>
    ///   Namespace do serviço windows atual
    /// </summary>
    [Helper.AllowFilter("winServiceNameSpace", System.Data.DbType.String)]
    public string WinServiceNameSpace { get; set; }

    /// <summary>
    /// Nome do servidor do serviço windows vinculado ao processo
    /// </summary>
    [Helper.AllowFilter("serverName", System.Data.DbType.String)]
    public string ServerName { get; set; }

    /// <summary>
    /// Nome do serviço windows
    /// </summary>
    [Helper.AllowFilter("winServiceName", System.Data.DbType.String)]
    public string WinServiceName { get; set; }

    /// <summary>
    ///   Id do Grupo de documento do processo
    /// </summary>
    public int GroupDocId { get; set; }

    /// <summary>
    ///   Nome da DLL carregada atualmente.
    /// </summary>
    public string PublishedFile { get; set; }

    /// <summary>
    ///   Hashcode da dll carregada
    /// </summary>
    public int? HashCode { get; set; }

    #endregion

    #region Construtores

    /// <summary>
    /// Inicializa uma nova instância da classe <see cref="ProcessDetailsEntity" />.
    /// </summary>
    public ProcessDetailsEntity() { }

    /// <summary>
    /// Inicializa uma nova instância da classe <see cref="ProcessDetailsEntity" />.
    /// </summary>
    /// <param name="id">Id do processo</param>
    /// <param name="name">Nome do processo</param>
    /// <param name="alias">Apelido do processo</param>
    /// <param name="description">Descricao do processo</param>
    /// <param name="order">Ordem de execução do processo</param>
    /// <param name="active">Processo ativo ou não</param>
    /// <param name="queueId">Fila do processo ao qual entrará no processo</param>
    /// <param name="situationDocumentId">Situação do documento attu ao qual estará na fila atual</param>
    /// <param name="pendencyId">	Pendencia ao qual estará na fila atual</param>
    /// <param name="nextQueueId">Fila de saida do processo ao qual a execução do processo ira mandar o arquivo</param>
    /// <param name="nextSituationDocumentId">Situação do documento ao qual estará na fila de saida</param>
    /// <param name="nextPendencyId">Pendencia ao qual estará na fila de saida</param>
    /// <param name="priority">Prioridade que o processo será executado</param>
    /// <param name="errorQueueId">Fila usada pelo processo caso ocorra algum erro no processamento do objeto</param>
    /// <param name="errorSituationDocumentId">Situação do documento atual em caso de erro</param>
    /// <param name="errorPendencyId">Pendencia em caso de erro</param>
    /// <param name="setting">Configuração da tela de administração do processo</param>
    /// <param name="applicationId">Aplicação que o processo esta vinculado</param>
    /// <param name="applicationCode">Codigo da aplicação no qual o processo esta vinculado.</param>
    /// <param name="eventId">Evento que o processo esta atualmente.</param>
    /// <param name="eventName">Nome do evento atual</param>
    /// <param name="eventAlias">Apelido do evento atual</param>
    /// <param name="documentTypeId">Id do tipo dos documentos vinculados ao processo</param>
    /// <param name="userLogOn">Login do usuario utilizado pelo processo para acesso ao Scss</param>
    /// <param name="insertDate">Data de inclusão do processo</param>
    /// <param name="updateDate">Data de atualizaçãodo processo</param>
    /// <param name="serverWinServiceId">Id do Serviço windows atual</param>
    /// <param name="groupDocId">Id do Grupo de documento do processo</param>
    /// <param name="publishedFile">Nome da DLL carregada atualmente.</param>
    /// <param name="hashCode">Hashcode da dll carregada</param>
    /// <param name="winServiceName">Nome do serviço windows</param>
    public ProcessDetailsEntity(int id, string name, string alias, string description, short order, bool active, int queueId, int situationDocumentId, int pendencyId, int nextQueueId,
      int nextSituationDocumentId, int nextPendencyId, short priority, int errorQueueId, int errorSituationDocumentId, int errorPendencyId, string setting, int applicationId, string applicationCode,
      int eventId, string eventName, string eventAlias, int documentTypeId, string userLogOn, System.DateTime insertDate, System.DateTime updateDate, int serverWinServiceId, int groupDocId,
      string publishedFile, int? hashCode, string winServiceName):base(id, name, alias)
    {
      Description = description;
      Order = order;
      Active = active;
      QueueId = queueId;
      SituationDocumentId = situationDocumentId;
      PendencyId = pendencyId;
      NextQueueId = nextQueueId;
      NextSituationDocumentId = nextSituationDocumentId;
      NextPendencyId = nextPendencyId;
      Priority = priority;
      ErrorQueueId = errorQueueId;
      ErrorSituationDocumentId = errorSituationDocumentId;
      ErrorPendencyId = errorPendencyId;
      Setting = setting;
      ApplicationId = applicationId;
      ApplicationCode = applicationCode;
      EventId = eventId;
      DocumentTypeId = documentTypeId;
      UserLogOn = userLogOn;
      InsertDate = insertDate;
      UpdateDate = updateDate;
      ServerWinServiceId = serverWinServiceId;
      GroupDocId = groupDocId;
      PublishedFile = publishedFile;
      EventName = eventName;
      EventAlias = eventAlias;
      HashCode = hashCode;
      WinServiceName = winServiceName;
    }

    #endregion
  }
}
