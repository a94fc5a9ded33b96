using System.Collections.ObjectModel;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Process.Entities
{
  /// <summary>
  /// Colecao de dados da classe <see cref="TaskEntity" />
  /// </summary>
  public class TaskCollection : Collection<ATaskEntity>
  {
    /// <summary>
    /// Recupera todos os itens da coleção
    /// </summary>
    public System.Collections.Generic.List<ATaskEntity> All
    {
      get { return Items.ToList(); }
    }

    /// <summary>
    /// Cria um item da classe <see cref="TaskEntity" /> e adicionar a coleção atual
    /// </summary>
    /// <param name="id">Id da task</param>
    /// <param name="description">Descrição da task</param>
    /// <param name="component">Nome do componente</param>
    /// <returns>Retorna objeto do tipo <see cref="TaskEntity" /></returns>
    public TaskEntity Add(short id, string description, string component)
    {
      var result = new TaskEntity(id, description, component);
      Add(result);

      return result;
    }
  }

  /// <summary>
  /// Classe abstract que representa os dados mapeado da tabela Task
  /// </summary>
  public abstract class ATaskEntity
  {
    /// <summary>
    /// Id da task
    /// </summary>
    public short Id { get; set; }

    /// <summary>
    /// Descrição da task
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Nome do componente
    /// </summary>
    public string Component { get; set; }

    #region Construtores

    /// <summary>
    /// Inicializa uma nova instância da classe <see cref="ATaskEntity" />.
    /// </summary>
    protected ATaskEntity() { }

    /// <summary>
    /// Inicializa uma nova instância da classe <see cref="ATaskEntity" />.
    /// </summary>
    /// <param name="id">Id da task</param>
    /// <param name="description">Descrição da task</param>
    /// <param name="component">Nome do componente</param>
    protected ATaskEntity(short id, string description, string component)
    {
      Id = id;
      Description = description;
      Component = component;
    }

    #endregion
  }

  /// <summary>
  /// Classe que representa os dados mapeado da tabela Task.
  /// </summary>
  public class TaskEntity : ATaskEntity
  {
    #region Construtores

    /// <summary>
    /// Inicializa uma nova instância da classe <see cref="TaskEntity" />.
    /// </summary>
    public TaskEntity() { }

    /// <summary>
    /// Inicializa uma nova instância da classe <see cref="TaskEntity" />.
    /// </summary>
    /// <param name="id">Id da task</param>
    /// <param name="description">Descrição da task</param>
    /// <param name="component">Nome do componente</param>
    public TaskEntity(short id, string description, string component) :
      base(id, description, component) { }

    #endregion
  }
}
