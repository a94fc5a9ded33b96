/*
 * Declares script generation for an application's index and for a watcher procedure. Init takes
 * the application content path, and ScriptFileName exposes only a getter.
 */
using System;
using Fenbeto.Econtent.Ecm.Library.Index.Entities.Index.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Application.Enumerators;
using Fenbeto.Econtent.Ecm.Library.Process.PublishXmlEntities;

namespace Fenbeto.Econtent.Ecm.Library.Index.Helpers
{
    public interface IIndexScriptHelpers
    {
        string ScriptFileName
        {
            get;
        }
        void Init(string applicationContentPath);
        void CreateIndexScript(string applicationCode, string destinyFolderPath, IndexFieldCollection fields, bool forced, bool versionControl, bool fulltext, ApplicationType applicationType, bool hasToUpdateFulltextView);
        /// <summary>
        /// top is a nullable int, so null is a legal argument, and orderBy is passed as a plain
        /// string.
        /// </summary>
        void CreateWatcherProcedureScript(string applicationCode, string destinyFolderPath, WatcherFieldCollection watcherField, int processId, int? top, string orderBy);
    }
}
