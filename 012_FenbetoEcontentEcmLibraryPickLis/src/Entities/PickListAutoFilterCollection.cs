using System.Collections.ObjectModel;

namespace Fenbeto.Econtent.Ecm.Library.PickList.Entities
{
    /// <summary>
    /// Armazena uma coleção de Filtros Automáticos de PickList.
    /// </summary>
    public class PickListAutoFilterCollection : Collection<PickListAutoFilterEntity>
    {
    }
}
