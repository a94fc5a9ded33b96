/*
 * Lists the stored files of one index as XML for a restore. It queries the injected file data
 * access with the given index, application code and connection, and turns each returned row's
 * alias, child path and size into a file element.
 */
using Fenbeto.Econtent.Ecm.Library.Helper;
using System.Xml.Linq;
using Fenbeto.Connection;
using Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces;

namespace Fenbeto.Econtent.Ecm.Library.Index.Helpers
{
    public class IndexRestoreXmlHelper : IIndexRestoreXmlHelper
    {

        public IndexRestoreXmlHelper(IIndexFileDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        readonly IIndexFileDataAccess _dataAccess = null;

        #region Methods

        /// <summary>
        /// Each row becomes a file element built from IDXIMG_ALIASFILE, IDXIMG_CHILDPATH and
        /// IDXIMG_FILESIZE. The total-row count returned by the query is not used, and
        /// applicationId plays no part in it.
        /// </summary>
        public string GenerateIndexRestoreXml(long indexId, int applicationId, string applicationCode, IFenbetoConnection connection)
        {
            XElement xroot = new XElement("index");

            XElement files = new XElement("files");

            XElement file = null;
            int? totalRows = 0;

            foreach (System.Data.DataRow item in _dataAccess.Get(null, indexId, null, applicationCode, ResultType.Full, true, out totalRows, connection).Rows)
            {
                file = new XElement("file");

                file.SetAttributeValue("aliasFile", item["IDXIMG_ALIASFILE"]);
                file.SetAttributeValue("path", item["IDXIMG_CHILDPATH"]);
                file.SetAttributeValue("fileSize", item["IDXIMG_FILESIZE"]);

                files.Add(file);
            }

            xroot.Add(files);

            return xroot.ToString();
        }
        #endregion
    }
}
