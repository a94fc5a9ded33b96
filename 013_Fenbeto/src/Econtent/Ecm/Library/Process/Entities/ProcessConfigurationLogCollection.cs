using System.Collections.ObjectModel;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Process.Entities
{
  /// <summary>
  ///   Colecao de dados da classe <see cref="ProcessConfigurationLogEntity" />
  /// </summary>
  public class ProcessConfigurationLogCollection : Collection<AProcessConfigurationLogEntity>
  {
    /// <summary>
    ///   Recupera todos os itens da coleção
    /// </summary>
    public System.Collections.Generic.List<AProcessConfigurationLogEntity> All
    {
      get { return Items.ToList(); }
    }

    /// <summary>
    /// Cria um item da classe <see cref="ProcessConfigurationLogEntity" /> e adicionar a coleção atual
    /// </summary>
    /// <param name="id">Id do Log</param>
    /// <param name="processId">Id do processo</param>
    /// <param name="message">Mensagem do log</param>
    /// <param name="active">Log ativo ou não</param>
    /// <param name="insertDate">Data de inclusão da log</param>
    /// <param name="updateDate">Data da última atualização da log</param>
    /// <returns>Retorna objeto do tipo <see cref="ProcessConfigurationLogEntity" /></returns>
    public ProcessConfigurationLogEntity Add(int id, int processId, string message, bool active, System.DateTime insertDate, System.DateTime updateDate)
    {
      var result = new ProcessConfigurationLogEntity(id, processId, message, active, insertDate, updateDate);
      Add(result);

      return result;
    }
  }
}
