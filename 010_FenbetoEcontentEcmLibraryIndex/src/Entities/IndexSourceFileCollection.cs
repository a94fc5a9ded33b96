/*
 * Collects the source files of an index input. Each Add overload builds an IndexSourceFileEntity
 * through the matching constructor, appends it and returns it. The overloads differ in what they
 * set: no storage; no storage with barcodes; a storage id with a signed flag; or a storage id with
 * a previous id.
 */
using Fenbeto.Econtent.Ecm.Library.Helper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Index.Entities
{
    public class IndexSourceFileCollection : AFileHelperCollection
    {
        /// <summary>
        /// Hides the base All and returns a fresh list copied from the items.
        /// </summary>
        public new IList<AFileHelper> All { get { return base.Items.ToList(); } }
        /// <summary>
        /// StorageId ends up null here because the six-argument constructor sets it to null.
        /// </summary>
        public IndexSourceFileEntity Add(string path, string aliasFile, long fileSize, string userName, int sourceId, int? version, bool signed = false)
        {
            var i = new IndexSourceFileEntity(path, aliasFile, fileSize, userName, sourceId, version);
            i.Signed = signed;
            base.Add(i);
            return i;
        }

        /// <summary>
        /// Faz a carga de anexo através de um documento, onde não há storage para referenciar;
        /// </summary>
        public IndexSourceFileEntity Add(string path, string aliasFile, long fileSize, string userName, int sourceId, int? version, string barcodes){
            // Neither this overload nor the oldId overload sets Signed, so both leave it false.
            var i = new IndexSourceFileEntity(path, aliasFile, fileSize, userName, sourceId, version, barcodes);
            base.Add(i);
            return i;
        }

        public IndexSourceFileEntity Add(string path, string aliasFile, long fileSize, string userName, int sourceId, int? version, int storageId, bool signed = false)
        {
            var i = new IndexSourceFileEntity(path, aliasFile, fileSize, userName, sourceId, version, storageId){ Signed = signed};
            base.Add(i);
            return i;
        }

        public IndexSourceFileEntity Add(string path, string aliasFile, long fileSize, string userName, int sourceId, int? version, int storageId, long oldId)
        {
            var i = new IndexSourceFileEntity(path, aliasFile, fileSize, userName, sourceId, version, storageId, oldId);
            base.Add(i);
            return i;
        }
    }
}
