/*
 * Holds the settings of a conversion service for publishing: ServiceConvertXmlEntity adds the
 * target conversion type, cycle limits, file action and ignore flags to the module name and login
 * of StructureXmlEntity. Its optional Settings tree goes from ConvertSettingsEntity to named
 * groups to name-value items. Each level creates its child collection in its constructor, so a new
 * settings object or group starts empty rather than null. Items keep their value as a string and
 * carry an Encrypt flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Fenbeto.Econtent.Ecm.Library.Process.Enumerators;

namespace Fenbeto.Econtent.Ecm.Library.Process.PublishXmlEntities
{
    public class ServiceConvertXmlEntity : StructureXmlEntity
    {
        public ConvertTypes ConvertTo { get; set; }
        public bool CycleIlimited { get; set; }
        public int DocumentsNumber { get; set; }
        public ActionFileTypes ActionFile { get; set; }
        public bool IgnoreUnsupportedFile { get; set; }
        public bool IgnoreNoFile { get; set; }
        /// <summary>
        /// Null until assigned; only ConvertTo is set by the constructor.
        /// </summary>
        public ConvertSettingsEntity Settings { get; set; }

        public ServiceConvertXmlEntity(string moduleName, string userLogin, ConvertTypes convertTo)
            : base(moduleName, userLogin)
        {
            this.ConvertTo = convertTo;
        }
    }

    public class ConvertSettingsEntity
    {
        public string Type { get; set; }
        public ConvertSettingsGroupCollection Groups { get; set; }
        public bool EnablePdfSign { get; set; }
        public string CertificateFileName { get; set; }
        public string CertificateFileAlias { get; set; }
        public string CertificatePassword { get; set; }
        public string CertificateData { get; set; }
        /// <summary>
        /// The signing fields are plain settable strings and flags that start at null and false.
        /// </summary>
        public bool OnlySign { get; set; }

        public ConvertSettingsEntity(string type)
        {
            this.Type = type;
            this.Groups = new ConvertSettingsGroupCollection();
        }
    }

    public class ConvertSettingsGroupCollection : Collection<ConvertSettingsGroupEntity>
    {
        public List<ConvertSettingsGroupEntity> All
        {
            get
            {
                return this.Items.ToList();
            }
        }

        public ConvertSettingsGroupEntity Add(string groupName)
        {
            ConvertSettingsGroupEntity convertSettingsGroupEntity = new ConvertSettingsGroupEntity(groupName);
            base.Add(convertSettingsGroupEntity);
            return convertSettingsGroupEntity;
        }
    }

    public class ConvertSettingsGroupEntity
    {
        public string GroupName { get; set; }
        public ConvertSettingsItemCollection Items { get; set; }

        public ConvertSettingsGroupEntity(string groupName)
        {
            this.GroupName = groupName;
            this.Items = new ConvertSettingsItemCollection();
        }
    }

    public class ConvertSettingsItemCollection : Collection<ConvertSettingsItemEntity>
    {
        public List<ConvertSettingsItemEntity> All
        {
            get
            {
                return this.Items.ToList();
            }
        }

        /// <summary>
        /// Calls the constructor without encrypt, so every item added here has Encrypt false; set
        /// it on the returned item when needed.
        /// </summary>
        public ConvertSettingsItemEntity Add(string itemName, string value)
        {
            ConvertSettingsItemEntity convertSettingsItemEntity = new ConvertSettingsItemEntity(itemName, value);
            base.Add(convertSettingsItemEntity);
            return convertSettingsItemEntity;
        }
    }

    public class ConvertSettingsItemEntity
    {
        public string ItemName { get; set; }
        public string Value { get; set; }
        public bool Encrypt { get; set; }

        public ConvertSettingsItemEntity(string itemName, object value)
        {
            this.ItemName = itemName;
            // The value is turned into text with ToString, so 5 becomes "5" and true becomes
            // "True"; a null value throws NullReferenceException here.
            this.Value = value.ToString();
            this.Encrypt = false;
        }

        /// <summary>
        /// Same conversion as above, but takes the Encrypt flag directly.
        /// </summary>
        public ConvertSettingsItemEntity(string itemName, object value, bool encrypt)
        {
            this.ItemName = itemName;
            this.Value = value.ToString();
            this.Encrypt = encrypt;
        }
    }
}
