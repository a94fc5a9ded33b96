/*
 * Holds the settings of an import service for publishing: ServiceImportXmlEntity adds a source
 * directory, cycle limits, authentication, exception handling, settings and a script to the module
 * name and login of StructureXmlEntity. The constructor requires the directory path and exception
 * entity and creates an empty ImportSettingsCollection, while Authentication and Script stay null
 * until assigned. Settings form three levels, from typed and enabled settings to named groups to
 * name-value items, and each level creates its child collection when built. Each Add builds,
 * stores and returns the new entity so it can be filled in, and All returns a copied list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Process.PublishXmlEntities
{
    public class ServiceImportXmlEntity : StructureXmlEntity
    {
        public string DirectoryPath { get; set; }
        public bool CycleIlimited { get; set; }
        /// <summary>
        /// CycleIlimited and DocumentsNumber are not constructor arguments, so they start as false
        /// and 0.
        /// </summary>
        public int DocumentsNumber { get; set; }
        public ImportAuthenticatonEntity Authentication { get; set; }
        public ImportExceptionEntity Exception { get; set; }
        public ImportSettingsCollection Settings { get; set; }
        public ImportScriptEntity Script { get; set; }

        public ServiceImportXmlEntity(string moduleName, string userLogin, string directoryPath, ImportExceptionEntity exceptionEntity)
            : base(moduleName, userLogin)
        {
            this.DirectoryPath = directoryPath;
            this.Exception = exceptionEntity;
            // Created here so callers can call Settings.Add at once without a null check;
            // assigning a new collection replaces it.
            this.Settings = new ImportSettingsCollection();
        }
    }

    public class ImportAuthenticatonEntity
    {
        public bool Enabled { get; set; }
        public string LogonType { get; set; }
        /// <summary>
        /// User, Password, Domain and Provider are plain strings with null defaults; only Enabled
        /// is set by the constructor.
        /// </summary>
        public string User { get; set; }
        public string Password { get; set; }
        public bool NewPassword { get; set; }
        public string Domain { get; set; }
        public string Provider { get; set; }

        public ImportAuthenticatonEntity(bool enabled)
        {
            this.Enabled = enabled;
        }
    }

    public class ImportExceptionEntity
    {
        public string ExceptionPath { get; set; }

        /// <summary>
        /// ReprocessEnabled, afterMinutes and attempsNumber start at false, 0 and 0 until set.
        /// </summary>
        public bool ReprocessEnabled { get; set; }
        public int afterMinutes { get; set; }
        public int attempsNumber { get; set; }

        public ImportExceptionEntity(string exceptionPath)
        {
            this.ExceptionPath = exceptionPath;
        }
    }

    public class ImportSettingsCollection : Collection<ImportSettingsEntity>
    {
        public List<ImportSettingsEntity> All
        {
            get
            {
                return this.Items.ToList();
            }
        }

        /// <summary>
        /// Duplicate types are not merged; each call appends a new entry even if one with the same
        /// type exists.
        /// </summary>
        public ImportSettingsEntity Add(string type, bool enabled)
        {
            ImportSettingsEntity importSettingsEntity = new ImportSettingsEntity(type, enabled);
            base.Add(importSettingsEntity);
            return importSettingsEntity;
        }
    }

    public class ImportSettingsEntity
    {
        public string Type { get; set; }
        public bool Enabled { get; set; }
        public ImportSettingsGroupCollection Groups { get; set; }

        public ImportSettingsEntity(string type, bool enabled)
        {
            this.Type = type;
            this.Enabled = enabled;
            this.Groups = new ImportSettingsGroupCollection();
        }
    }

    public class ImportSettingsGroupCollection : Collection<ImportSettingsGroupEntity>
    {
        public List<ImportSettingsGroupEntity> All
        {
            get
            {
                return this.Items.ToList();
            }
        }

        public ImportSettingsGroupEntity Add(string groupName)
        {
            ImportSettingsGroupEntity importSettingsGroupEntity = new ImportSettingsGroupEntity(groupName);
            base.Add(importSettingsGroupEntity);
            return importSettingsGroupEntity;
        }
    }

    public class ImportSettingsGroupEntity
    {
        public string GroupName { get; set; }
        public ImportSettingsItemCollection Items { get; set; }

        public ImportSettingsGroupEntity(string groupName)
        {
            this.GroupName = groupName;
            this.Items = new ImportSettingsItemCollection();
        }
    }

    public class ImportSettingsItemCollection : Collection<ImportSettingsItemEntity>
    {
        public List<ImportSettingsItemEntity> All
        {
            get
            {
                return this.Items.ToList();
            }
        }

        /// <summary>
        /// Values are stored exactly as passed, including null, unlike the conversion items, which
        /// call ToString.
        /// </summary>
        public ImportSettingsItemEntity Add(string itemName, string value)
        {
            ImportSettingsItemEntity importSettingsItemEntity = new ImportSettingsItemEntity(itemName, value);
            base.Add(importSettingsItemEntity);
            return importSettingsItemEntity;
        }
    }

    public class ImportSettingsItemEntity
    {
        public string ItemName { get; set; }
        public string Value { get; set; }

        public ImportSettingsItemEntity(string itemName, string value)
        {
            this.ItemName = itemName;
            this.Value = value;
        }
    }

    public class ImportScriptEntity
    {
        public string Type { get; set; }
        public string Language { get; set; }
        public string Script { get; set; }
        /// <summary>
        /// All three values can also be changed after construction through their setters.
        /// </summary>
        public ImportScriptEntity(string type, string language, string script)
        {
            this.Type = type;
            this.Language = language;
            this.Script = script;
        }
    }
}
