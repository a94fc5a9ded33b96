using System.Collections.ObjectModel;

namespace Fenbeto.Econtent.Ecm.Library.Helper
{
    /// <summary>
    /// Coleção de arquivos de origem.
    /// </summary>
    public class AFileHelperCollection : Collection<AFileHelper>
    {
    }
}
