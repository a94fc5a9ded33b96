/*
 * A plain list of XmlSettingEntity items with no behaviour of its own.
 */
using System.Collections.Generic;

namespace Fenbeto.Econtent.Ecm.Library.Process.Entities
{
    public class XmlSettingCollection : List<XmlSettingEntity>
    {
        public XmlSettingCollection() : base() { }
    }
}
