using System.Collections.ObjectModel;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Process.Entities
{
  /// <summary>
  ///   Colecao de dados da classe <see cref="ServerEntity" />
  /// </summary>
  public class ServerCollection : Collection<AServerEntity>
  {
    /// <summary>
    ///   Recupera todos os itens da coleção
    /// </summary>
    public System.Collections.Generic.List<AServerEntity> All
    {
      get { return Items.ToList(); }
    }

    /// <summary>
    /// Filtra os item pelo nome do mesmo
    /// </summary>
    public AServerEntity this[string name]
    {
      get { return Items.Where(items => items.Name.Equals(name)).FirstOrDefault(); }
    }

    /// <summary>
    /// Cria um item da classe <see cref="ServerEntity" /> e adicionar a coleção atual
    /// </summary>
    /// <param name="id">Id do servidor</param>
    /// <param name="name">Nome do servidor</param>
    /// <param name="logPath">Caminho do log</param>
    /// <param name="tempPath">Caminho temporário</param>
    /// <param name="completeLog">True para ativar log completo, False para log com falhas</param>
    /// <returns>Retorna objeto do tipo <see cref="ServerEntity" /></returns>
    public ServerEntity Add(int id, string name, string logPath, string tempPath, bool completeLog)
    {
      var result = new ServerEntity(id, name, logPath, tempPath, completeLog);
      Add(result);

      return result;
    }

    /// <summary>
    /// Cria um item da classe <see cref="ServerDetailsEntity" /> e adicionar a coleção atual
    /// </summary>
    /// <param name="id">Id do servidor</param>
    /// <param name="name">Nome do servidor</param>
    /// <param name="logPath">Caminho do log</param>
    /// <param name="tempPath">Caminho temporário</param>
    /// <param name="completeLog">True para ativar log completo, False para log com falhas</param>
    /// <param name="description">Descrição do servidor</param>
    /// <param name="insertDate">Data de inclusão do registro</param>
    /// <param name="updateDate">Data da última atualização</param>
    /// <param name="userLogin">Login do usuário</param>
    /// <returns>Retorna objeto do tipo <see cref="ServerDetailsEntity" /></returns>
    public ServerDetailsEntity Add(int id, string name, string logPath, string tempPath, bool completeLog, string description, System.DateTime insertDate, System.DateTime updateDate,
      string userLogin)
    {
      var result = new ServerDetailsEntity(id, name, logPath, tempPath, completeLog, description, insertDate, updateDate, userLogin);
      Add(result);

      return result;
    }
  }

  /// <summary>
  ///   Classe abstract que representa os dados mapeado da tabela Server
  /// </summary>
  public abstract class AServerEntity
  {
    /// <summary>
    ///   Id do servidor
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    ///   Nome do servidor
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    ///   Caminho do Log
    /// </summary>
    public string LogPath { get; set; }

    /// <summary>
    ///   Caminho temporário
    /// </summary>
    public string TempPath { get; set; }

    /// <summary>
    ///   True para ativar log completo, False para log com falhas
    /// </summary>
    public bool CompleteLog { get; set; }

    /// <summary>
    /// Objeto de Windows Service vinculado ao servidor
    /// </summary>
    public WindowsServiceSettingsEntity WindowsService { get; set; }

    #region Construtores

    /// <summary>
    ///   Inicializa uma nova instância da classe <see cref="AServerEntity" />.
    /// </summary>
    protected AServerEntity() { }

    /// <summary>
    ///   Inicializa uma nova instância da classe <see cref="AServerEntity" />.
    /// </summary>
    /// <param name="id">Id do servidor</param>
    /// <param name="name">Nome do servidor</param>
    /// <param name="logPath">Caminho do log</param>
    /// <param name="tempPath">Caminho temporário</param>
    /// <param name="completeLog">True para ativar log completo, False para log com falhas</param>
    protected AServerEntity(int id, string name, string logPath, string tempPath, bool completeLog)
    {
      Id = id;
      Name = name;
      LogPath = logPath;
      TempPath = tempPath;
      CompleteLog = completeLog;
    }

    #endregion
  }

  /// <summary>
  ///   Classe que representa os dados mapeado da tabela Server.
  /// </summary>
  public class ServerEntity : AServerEntity
  {
    #region Construtores

    /// <summary>
    ///   Inicializa uma nova instância da classe <see cref="ServerEntity" />.
    /// </summary>
    public ServerEntity() { }

    /// <summary>
    ///   Inicializa uma nova instância da classe <see cref="ServerEntity" />.
    /// </summary>
    /// <param name="id">Id do servidor</param>
    /// <param name="name">Nome do servidor</param>
    /// <param name="logPath">Caminho do log</param>
    /// <param name="tempPath">Caminho temporário</param>
    /// <param name="completeLog">True para ativar log completo, False para log com falhas</param>
    public ServerEntity(int id, string name, string logPath, string tempPath, bool completeLog) :
      base(id, name, logPath, tempPath, completeLog) { }

    #endregion
  }

  /// <summary>
  ///   Classe que representa os dados completo mapeado da tabela Server
  /// </summary>
  public class ServerDetailsEntity : AServerEntity
  {
    #region Propriedades

    /// <summary>
    ///   Descricao do servidor
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    ///   Data de inclusão do registro
    /// </summary>
    public System.DateTime InsertDate { get; set; }

    /// <summary>
    ///   Data da última atualização
    /// </summary>
    public System.DateTime UpdateDate { get; set; }

    /// <summary>
    ///   Login do usuário
    /// </summary>
    public string UserLogin { get; set; }

    #endregion

    #region Construtores

    /// <summary>
    ///   Inicializa uma nova instância da classe <see cref="ServerDetailsEntity" />.
    /// </summary>
    public ServerDetailsEntity() { }

    /// <summary>
    /// Inicializa uma nova instância da classe <see cref="ServerDetailsEntity" />.
    /// </summary>
    /// <param name="id">Id do servidor</param>
    /// <param name="name">Nome do servidor</param>
    /// <param name="logPath">Caminho do log</param>
    /// <param name="tempPath">Caminho temporário</param>
    /// <param name="completeLog">True para ativar log completo, False para log com falhas</param>
    /// <param name="description">Descrição do servidor</param>
    /// <param name="insertDate">Data de inclusão do registro</param>
    /// <param name="updateDate">Data da última atualização</param>
    /// <param name="userLogin">Login do usuário</param>
    public ServerDetailsEntity(int id, string name, string logPath, string tempPath, bool completeLog, string description, System.DateTime insertDate, System.DateTime updateDate,
      string userLogin) : base(id, name, logPath, tempPath, completeLog)
    {
      Description = description;
      InsertDate = insertDate;
      UpdateDate = updateDate;
      UserLogin = userLogin;
    }

    #endregion
  }
}
