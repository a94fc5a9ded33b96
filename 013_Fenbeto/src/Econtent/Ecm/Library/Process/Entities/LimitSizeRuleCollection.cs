using System.Collections.ObjectModel;

namespace Fenbeto.Econtent.Ecm.Library.Process.Entities
{
    /// <summary>
    ///   Regras de limite de tamanho de arquivo (por extensão e bits por pixel) lidas de &lt;limitRules&gt;
    /// </summary>
    public class LimitSizeRuleCollection : Collection<LimitSizeRuleEntity>
    {
        /// <summary>
        ///   Somente as extensões listadas são aceitas
        /// </summary>
        public bool AllowOnlyListedExtensions { get; set; }

        public LimitSizeRuleEntity Add(string extension, int? bits, long sizeLimit)
        {
            var result = new LimitSizeRuleEntity { Extension = extension, Bits = bits, SizeLimit = sizeLimit };
            Add(result);

            return result;
        }
    }

    public class LimitSizeRuleEntity
    {
        public string Extension { get; set; }

        public int? Bits { get; set; }

        public long SizeLimit { get; set; }
    }
}
