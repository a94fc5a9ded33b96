namespace Fenbeto.Econtent.Ecm.Library.Process.Entities
{
  using System;

  /// <summary>
  ///   Classe abstract que representa os dados mapeado da tabela Config
  /// </summary>
  public abstract class AProcessConfigurationLogEntity
  {
    #region Propriedades

    /// <summary>
    ///   Id do Log
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    ///   Id do processo
    /// </summary>
    public int ProcessId { get; set; }

    /// <summary>
    ///   Mensagem do Log
    /// </summary>
    public string Message { get; set; }

    /// <summary>
    ///   Log ativo ou não.
    /// </summary>
    public bool Active { get; set; }

    /// <summary>
    ///   Data de inclusão da log.
    /// </summary>
    public DateTime InsertDate { get; set; }

    /// <summary>
    ///   Data da última atualização da log
    /// </summary>
    public DateTime UpdateDate { get; set; }

    #endregion

    #region Construtores

    /// <summary>
    ///   Inicializa uma nova instância da classe <see cref="AProcessConfigurationLogEntity" />.
    /// </summary>
    public AProcessConfigurationLogEntity() { }

    /// <summary>
    /// Inicializa uma nova instância da classe <see cref="AProcessConfigurationLogEntity" />.
    /// </summary>
    /// <param name="id">Id do Log</param>
    /// <param name="processId">Id do processo</param>
    /// <param name="message">Mensagem do log</param>
    /// <param name="active">Log ativo ou não</param>
    /// <param name="insertDate">Data de inclusão da log</param>
    /// <param name="updateDate">Data da última atualização da log</param>
    public AProcessConfigurationLogEntity(int id, int processId, string message, bool active, DateTime insertDate, DateTime updateDate)
    {
      Id = id;
      ProcessId = processId;
      Message = message;
      Active = active;
      InsertDate = insertDate;
      UpdateDate = updateDate;
    }

    #endregion
  }

  /// <summary>
  ///   Classe que representa os dados completo mapeado da tabela Config
  /// </summary>
  public class ProcessConfigurationLogEntity : AProcessConfigurationLogEntity
  {
    #region Construtores

    /// <summary>
    ///   Inicializa uma nova instância da classe <see cref="ProcessConfigurationLogEntity" />.
    /// </summary>
    public ProcessConfigurationLogEntity() { }

    /// <summary>
    /// Inicializa uma nova instância da classe <see cref="ProcessConfigurationLogEntity" />.
    /// </summary>
    /// <param name="id">Id do Log</param>
    /// <param name="processId">Id do processo</param>
    /// <param name="message">Mensagem do log</param>
    /// <param name="active">Log ativo ou não</param>
    /// <param name="insertDate">Data de inclusão da log</param>
    /// <param name="updateDate">Data da última atualização da log</param>
    public ProcessConfigurationLogEntity(int id, int processId, string message, bool active, DateTime insertDate, DateTime updateDate) :
      base(id, processId, message, active, insertDate, updateDate) { }

    #endregion
  }
}
