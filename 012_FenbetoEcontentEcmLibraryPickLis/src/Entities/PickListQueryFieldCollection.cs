using System.Collections.ObjectModel;

namespace Fenbeto.Econtent.Ecm.Library.PickList.Entities
{
    /// <summary>
    /// Armazena uma coleção de Campos de Consulta Avançada de PickList.
    /// </summary>
    public class PickListQueryFieldCollection : Collection<PickListQueryFieldEntity>
    {
    }
}
