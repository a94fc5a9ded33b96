using System.Collections.ObjectModel;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Process.Entities
{
  /// <summary>
  ///   Colecao de dados da classe <see cref="EventEntity" />
  /// </summary>
  public class EventCollection : Collection<AEventEntity>
  {
    /// <summary>
    ///   Recupera todos os itens da coleção
    /// </summary>
    public System.Collections.Generic.List<AEventEntity> All
    {
      get { return Items.ToList(); }
    }

    /// <summary>
    /// Cria um item da classe <see cref="EventEntity" /> e adicionar a coleção atual
    /// </summary>
    /// <param name="id">Id do Evento</param>
    /// <param name="name">Nome do evento</param>
    /// <param name="alias">Apelido do evento</param>
    /// <returns>Retorna objeto do tipo <see cref="EventEntity" /></returns>
    public EventEntity Add(int id, string name, string alias)
    {
      var result = new EventEntity(id, name, alias);
      Add(result);

      return result;
    }
  }

  /// <summary>
  ///   Classe abstract que representa os dados mapeado da tabela Event
  /// </summary>
  public abstract class AEventEntity
  {
    /// <summary>
    ///   Id do Evento
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    ///   Nome do evento
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    ///   Apelido do evento
    /// </summary>
    public string Alias { get; set; }

    #region Construtores

    /// <summary>
    ///   Inicializa uma nova instância da classe <see cref="AEventEntity" />.
    /// </summary>
    protected AEventEntity() { }

    /// <summary>
    ///   Inicializa uma nova instância da classe <see cref="AEventEntity" />.
    /// </summary>
    /// <param name="id">Id do Evento</param>
    /// <param name="name">Nome do evento</param>
    /// <param name="alias">Apelido do evento</param>
    protected AEventEntity(int id, string name, string alias)
    {
      Id = id;
      Name = name;
      Alias = alias;
    }

    #endregion
  }

  /// <summary>
  ///   Classe que representa os dados mapeado da tabela Event.
  /// </summary>
  public class EventEntity : AEventEntity
  {
    #region Construtores

    /// <summary>
    ///   Inicializa uma nova instância da classe <see cref="EventEntity" />.
    /// </summary>
    public EventEntity() { }

    /// <summary>
    ///   Inicializa uma nova instância da classe <see cref="EventEntity" />.
    /// </summary>
    /// <param name="id">Id do Evento</param>
    /// <param name="name">Nome do evento</param>
    /// <param name="alias">Apelido do evento</param>
    public EventEntity(int id, string name, string alias) : base(id, name, alias) { }

    #endregion
  }

  /// <summary>
  ///   Classe que representa os dados completo mapeado da tabela Event
  /// </summary>
  public class EventDetailsEntity : AEventEntity
  {
    #region Propriedades

    /// <summary>
    ///   Descricao do evento
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    ///   Data cadastro do evento
    /// </summary>
    public System.DateTime InsertDate { get; set; }

    /// <summary>
    ///   Data alteração do evento
    /// </summary>
    public System.DateTime UpdateDate { get; set; }

    /// <summary>
    ///   Login do usuario que cadastrou ou alterou o evento
    /// </summary>
    public string UserLogin { get; set; }

    #endregion

    #region Construtores

    /// <summary>
    ///   Inicializa uma nova instância da classe <see cref="EventDetailsEntity" />.
    /// </summary>
    public EventDetailsEntity() { }

    /// <summary>
    ///   Inicializa uma nova instância da classe <see cref="EventDetailsEntity" />.
    /// </summary>
    /// <param name="id">Id do Evento</param>
    /// <param name="name">Nome do evento</param>
    /// <param name="alias">Apelido do evento</param>
    /// <param name="description">Descricao do evento</param>
    /// <param name="insertDate">Data cadastro do evento</param>
    /// <param name="updateDate">Data alteração do evento</param>
    /// <param name="userLogin">Login do usuario que cadastrou ou alterou o evento</param>
    public EventDetailsEntity(int id, string name, string alias, string description, System.DateTime insertDate, System.DateTime updateDate, string userLogin) :
      base(id, name, alias)
    {
      Description = description;
      InsertDate = insertDate;
      UpdateDate = updateDate;
      UserLogin = userLogin;
    }

    #endregion
  }
}
