using System.Collections.ObjectModel;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Process.Entities
{
  /// <summary>
  ///   Colecao de dados da classe <see cref="WindowsServiceEntity" />
  /// </summary>
  public class WindowsServiceCollection : Collection<AWindowsServiceEntity>
  {
    /// <summary>
    ///   Recupera todos os itens da coleção
    /// </summary>
    public System.Collections.Generic.List<AWindowsServiceEntity> All
    {
      get { return Items.ToList(); }
    }

    /// <summary>
    /// Filtra os item pelo nome do mesmo
    /// </summary>
    public AWindowsServiceEntity this[string name]
    {
      get { return Items.Where(items => items.Name.Equals(name)).FirstOrDefault(); }
    }

    /// <summary>
    /// Cria um item da classe <see cref="WindowsServiceEntity" /> e adicionar a coleção atual
    /// </summary>
    /// <param name="id">Id do Serviço</param>
    /// <param name="name">Nome do Serviço</param>
    /// <param name="alias">Apelido do Serviço</param>
    /// <param name="serviceNamespace">Caminho namespace do Serviço</param>
    /// <returns>Retorna objeto do tipo <see cref="WindowsServiceEntity" /></returns>
    public WindowsServiceEntity Add(int id, string name, string alias, string serviceNamespace)
    {
      var result = new WindowsServiceEntity(id, name, alias, serviceNamespace);
      Add(result);

      return result;
    }

    /// <summary>
    /// Cria um item da classe <see cref="WindowsServiceDetailsEntity" /> e adicionar a coleção atual
    /// </summary>
    /// <param name="id">Id do Serviço</param>
    /// <param name="name">Nome do Serviço</param>
    /// <param name="alias">Apelido do Serviço</param>
    /// <param name="serviceNamespace">Caminho namespace do Serviço</param>
    /// <param name="description">Descrição do Serviço</param>
    /// <param name="insertDate">Data de inclusão</param>
    /// <param name="updateDate">Data de atualização</param>
    /// <param name="appSuported">Indica se é uma aplicação ou não.</param>
    /// <param name="userLogin">Login do usuário</param>
    /// <returns>Retorna objeto do tipo <see cref="WindowsServiceDetailsEntity" /></returns>
    public WindowsServiceDetailsEntity Add(int id, string name, string alias, string serviceNamespace, string description, System.DateTime insertDate, System.DateTime updateDate,
      bool appSuported, string userLogin)
    {
      var result = new WindowsServiceDetailsEntity(id, name, alias, serviceNamespace, description, insertDate, updateDate, appSuported, userLogin);
      Add(result);

      return result;
    }
  }

  /// <summary>
  ///   Classe abstract que representa os dados mapeado da tabela WindowsService
  /// </summary>
  public abstract class AWindowsServiceEntity
  {
    /// <summary>
    /// Id do windows service
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Nome do Serviço
    /// </summary>
    [Helper.AllowFilter("winServiceName", System.Data.DbType.String)]
    public string Name { get; set; }

    /// <summary>
    /// Apelido do Serviço
    /// </summary>
    [Helper.AllowFilter("winServiceAlias", System.Data.DbType.String)]
    public string Alias { get; set; }

    /// <summary>
    /// Caminho namespace do Serviço
    /// </summary>
    [Helper.AllowFilter("winServiceNameSpace", System.Data.DbType.String)]
    public string Namespace { get; set; }

    #region Construtores

    /// <summary>
    /// Inicializa uma nova instância da classe <see cref="AWindowsServiceEntity" />.
    /// </summary>
    protected AWindowsServiceEntity() { }

    /// <summary>
    /// Inicializa uma nova instância da classe <see cref="AWindowsServiceEntity" />.
    /// </summary>
    /// <param name="id">Id do Serviço</param>
    /// <param name="name">Nome do Serviço</param>
    /// <param name="alias">Apelido do Serviço</param>
    /// <param name="serviceNamespace">Caminho namespace do Serviço</param>
    protected AWindowsServiceEntity(int id, string name, string alias, string serviceNamespace)
    {
      Id = id;
      Name = name;
      Alias = alias;
      Namespace = serviceNamespace;
    }

    #endregion
  }

  /// <summary>
  /// Classe que representa os dados mapeado da tabela WindowsService.
  /// </summary>
  public class WindowsServiceEntity : AWindowsServiceEntity
  {
    #region Construtores

    /// <summary>
    ///   Inicializa uma nova instância da classe <see cref="WindowsServiceEntity" />.
    /// </summary>
    public WindowsServiceEntity() { }

    /// <summary>
    ///   Inicializa uma nova instância da classe <see cref="WindowsServiceEntity" />.
    /// </summary>
    /// <param name="id">Id do Serviço</param>
    /// <param name="name">Nome do Serviço</param>
    /// <param name="alias">Apelido do Serviço</param>
    /// <param name="serviceNamespace">Caminho namespace do Serviço</param>
    public WindowsServiceEntity(int id, string name, string alias, string serviceNamespace) :
      base(id, name, alias, serviceNamespace) { }

    #endregion
  }

  /// <summary>
  ///   Classe que representa os dados completo mapeado da tabela WindowsService
  /// </summary>
  public class WindowsServiceDetailsEntity : AWindowsServiceEntity
  {
    #region Propriedades

    /// <summary>
    ///   Descrição do Serviço
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Data de inclusão
    /// </summary>
    public System.DateTime InsertDate { get; set; }

    /// <summary>
    /// Data de atualização
    /// </summary>
    public System.DateTime UpdateDate { get; set; }

    /// <summary>
    /// Indica se é uma aplicação ou não.
    /// </summary>
    public bool AppSupported { get; set; }

    /// <summary>
    ///   Login do usuário
    /// </summary>
    public string UserLogin { get; set; }

    #endregion

    #region Construtores

    /// <summary>
    ///   Inicializa uma nova instância da classe <see cref="WindowsServiceDetailsEntity" />.
    /// </summary>
    public WindowsServiceDetailsEntity() { }

    /// <summary>
    ///   Inicializa uma nova instância da classe <see cref="WindowsServiceDetailsEntity" />.
    /// </summary>
    /// <param name="id">Id do Serviço</param>
    /// <param name="name">Nome do Serviço</param>
    /// <param name="alias">Apelido do Serviço</param>
    /// <param name="serviceNamespace">Caminho namespace do Serviço</param>
    /// <param name="description">Descrição do Serviço</param>
    /// <param name="insertDate">Data de inclusão</param>
    /// <param name="updateDate">Data de atualização</param>
    /// <param name="appSuported">Indica se é uma aplicação ou não.</param>
    /// <param name="userLogin">Login do usuário</param>
    public WindowsServiceDetailsEntity(int id, string name, string alias, string serviceNamespace, string description, System.DateTime insertDate, System.DateTime updateDate, bool appSuported,
      string userLogin): base(id, name, alias, serviceNamespace)
    {
      Description = description;
      InsertDate = insertDate;
      UpdateDate = updateDate;
      AppSupported = appSuported;
      UserLogin = userLogin;
    }

    #endregion
  }
}
