namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Classe para armazenar informações de Fila.
    /// </summary>
    public class QueueEntity : AQueueEntity
    {
        #region Construtores
        /// <summary>
        /// Construtor de QueueEntity;
        /// </summary>
        public QueueEntity()
        {
        }

        /// <summary>
        /// Construtor de QueueEntity;
        /// </summary>
        public QueueEntity(int id, string name, string alias) : base(id, name, alias)
        {
        }
        #endregion
    }
}
