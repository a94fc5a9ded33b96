/*
 * Passes XML setting saves, deletes and lookups straight to IXmlSettingDataAccess with no
 * validation or exception wrapping; Save returns the Int64 the data layer gives back.
 */
using System;
using Fenbeto.Econtent.Ecm.Library.Process.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Process.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Process.Entities;

namespace Fenbeto.Econtent.Ecm.Library.Process.Business
{
    public class XmlSettingBiz : IXmlSettingBiz
    {
        private IXmlSettingDataAccess _dataAccess;

        public XmlSettingBiz(IXmlSettingDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        public Int64 Save(Int64? id, String key, String applicationCode, String value)
        {
            return this._dataAccess.Save(id, key, applicationCode, value);
        }

        public void Delete(Int64 id)
        {
            this._dataAccess.Delete(id);
        }

        /// <summary>
        /// applicationCode defaults to null and is passed on as given. A null row from the data
        /// layer yields null; otherwise the row is wrapped in a new XmlSettingEntity.
        /// </summary>
        public XmlSettingEntity Get(string key, string applicationCode = null)
        {
            var dataRow = this._dataAccess.Get(key, applicationCode);

            return dataRow == null ? null : new XmlSettingEntity(dataRow);
        }
    }
}
