using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.PickList.Entities
{
    /// <summary>
    /// Filtro Automático pronto para a execução do PickList: nome do dado, tipo e valor.
    /// </summary>
    public class PickListAutoFilterEntityExec
    {
        /// <summary>
        /// Nome do dado na base do PickList (coluna ou parâmetro).
        /// </summary>
        public string DataName { get; set; }

        /// <summary>
        /// Tipo do dado.
        /// </summary>
        public DbType Type { get; set; }

        /// <summary>
        /// Valor do filtro.
        /// </summary>
        public object Value { get; set; }
    }
}
