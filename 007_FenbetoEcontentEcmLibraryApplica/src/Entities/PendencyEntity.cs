namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Classe para armazenar informações de Pendência.
    /// </summary>
    public class PendencyEntity : APendencyEntity
    {
        #region Construtores
        /// <summary>
        /// Construtor de PendencyEntity;
        /// </summary>
        public PendencyEntity()
        {
        }

        /// <summary>
        /// Construtor de PendencyEntity;
        /// </summary>
        public PendencyEntity(int id, string name, string alias) : base(id, name, alias)
        {
        }
        #endregion
    }
}
