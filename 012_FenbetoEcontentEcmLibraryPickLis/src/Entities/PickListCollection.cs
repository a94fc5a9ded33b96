using System.Collections.ObjectModel;

namespace Fenbeto.Econtent.Ecm.Library.PickList.Entities
{
    /// <summary>
    /// Armazena uma coleção de PickLists.
    /// </summary>
    public class PickListCollection : Collection<APickListEntity>
    {
    }
}
