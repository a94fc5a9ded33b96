/*
 * Declares get, save and delete for XML settings, which are keyed by a string and an optional
 * application code. Save returns a long id.
 */
using Fenbeto.Econtent.Ecm.Library.Process.Entities;

namespace Fenbeto.Econtent.Ecm.Library.Process.Business.Interfaces
{
    public interface IXmlSettingBiz
    {
        void Delete(long id);
        XmlSettingEntity Get(string key, string applicationCode = null);
        long Save(long? id, string key, string applicationCode, string value);
    }
}
