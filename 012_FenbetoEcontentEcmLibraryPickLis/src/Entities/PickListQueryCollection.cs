using System.Collections.ObjectModel;

namespace Fenbeto.Econtent.Ecm.Library.PickList.Entities
{
    /// <summary>
    /// Armazena uma coleção de Consultas Avançadas de PickList.
    /// </summary>
    public class PickListQueryCollection : Collection<PickListQueryEntity>
    {
    }
}
