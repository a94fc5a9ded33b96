namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    using System;


    /// <summary> 
    /// Classe para armazenar informações de uma Aplicação.
    /// </summary>
    public class ApplicationEntity : AApplicationEntity
    {
        #region Construtores
        /// <summary>
        /// Construtor de AplicationEntity;
        /// </summary>
        public ApplicationEntity()
        {
            
        }

        /// <summary>
        /// Construtor de AplicationEntity;
        /// </summary>
        public ApplicationEntity(int id, string code, string name, string alias, int ownerId, bool active, bool versionControl, int applicationTypeId, Guid uid) : base(id, code, name, alias, ownerId, active, versionControl, applicationTypeId, uid) 
        {
        }
        #endregion
    }
}
