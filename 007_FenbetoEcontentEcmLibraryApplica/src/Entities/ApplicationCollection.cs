using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Armazena uma coleção de Aplicações.
    /// </summary>
    public class ApplicationCollection : Collection<AApplicationEntity>
    {
        /// <summary>
        /// Separa cada aplicação de cada item.
        /// </summary>
        public List<AApplicationEntity> All
        {
            // Returns a new list on every read. Adding to or removing from it does not change this
            // collection.
            get { return this.Items.ToList(); }
        }

        /// <summary>
        /// Propriedade para buscar na coleção uma Aplicação com determinada Code e retorna o primeiro que encontrar.
        /// Essa propriedade não efetua uma busca no Banco de Dados.
        /// </summary>
        /// <param name="code">Código para busca.</param>
        /// <returns></returns>
        public AApplicationEntity this[string code] 
        { 
            // Ordinal, case-sensitive match on Code. Returns null when nothing matches and the
            // first item when codes repeat.
            get { return this.Items.Where(items => items.Code.Equals(code)).FirstOrDefault(); } 
        }

        /// <summary>
        /// Adiciona uma nova Aplicação.
        /// </summary>
        public ApplicationEntity Add(int id, string code, string name, string alias, int ownerId, bool active,
                bool versionControl, int applicationTypeId, System.Guid uid)
        {
            // Builds an ApplicationEntity, appends it and returns that same instance. No check is
            // made for an existing Id or Code.
            var newApplication = new ApplicationEntity(id, code, name, alias, ownerId, active, versionControl,
                    applicationTypeId, uid); 
            Add(newApplication);
            return newApplication;
        }
    }
}
