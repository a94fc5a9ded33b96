/*
 * One keyed XML setting with an id, value and optional application code, built either from values
 * or from a database row. The row constructor reads the XMLSETTING_ID, XMLSETTING_KEY, APP_CODE
 * and XMLSETTINGS_VALUE columns. It maps only a DBNull APP_CODE to null.
 */
using System;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Process.Entities
{
    public class XmlSettingEntity
    {
        public long Id { get; set; }

        public string Key { get; set; }

        public string ApplicationCode { get; set; }

        public string Value { get; set; }

        public XmlSettingEntity() { }

        public XmlSettingEntity(long id, string key, string applicationCode, string value)
        {
            this.Id = id;
            this.Key = key;
            this.ApplicationCode = applicationCode;
            this.Value = value;
        }

        public XmlSettingEntity(DataRow row)
        {
            this.Id = Convert.ToInt64(row["XMLSETTING_ID"]);
            this.Key = row["XMLSETTING_KEY"].ToString();
            this.ApplicationCode = (row["APP_CODE"] == DBNull.Value) ? null : row["APP_CODE"].ToString();
            this.Value = row["XMLSETTINGS_VALUE"].ToString();
        }
    }
}
