/*
 * Passes file-content requests through to the index-content data layer: listing files, reading an
 * index's stored content by an optional row range, marking a file as indexed and inserting
 * content. Each call adds only error handling, which rethrows a FenbetoCustomException with the
 * code NotSpecified.
 */
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Index.Business
{
    public class IndexContentBiz : IIndexContentBiz
    {
        #region [ Fields, Properties and Indexers ]

        private readonly IIndexContentData _indexContentData;
        
        #endregion

        #region [ Constructors ]
        
        public IndexContentBiz(IIndexContentData indexContentData)
        {
            _indexContentData = indexContentData;
        }

        #endregion

        #region [ Methods ]

        /// <summary>
        /// topRow is forwarded unchanged; this method does not check it.
        /// </summary>
        public DataTable GetFile(string appCode, int topRow)
        {
            DataTable resultDs = null;

            try
            {
                resultDs = _indexContentData.GetFile(appCode, topRow);
            }
            catch (FenbetoCustomException customEx)
            {
                // The new message is the full ToString of the caught exception, including its type
                // name and stack trace, with appCode appended directly. For appCode "ABC" the text
                // ends in "ABC" with no separator.
                throw new FenbetoCustomException("NotSpecified", customEx.ToString() + appCode);
            }

            return resultDs;
        }

        /// <summary>
        /// Both row bounds are optional and are passed through exactly as given.
        /// </summary>
        public DataTable GetFileContent(string appCode, long indexId, int? startRow, int? endRow)
        {
            DataTable resultDs = null;

            try
            {
                resultDs = _indexContentData.GetFileIndexContent(appCode, indexId, startRow, endRow);
            }
            catch (FenbetoCustomException customEx)
            {
                throw new FenbetoCustomException("NotSpecified", customEx.ToString() + appCode);
            }

            return resultDs;
        }

        public void UpdateFileToIndexed(string appCode, long fileId)
        {
            try
            {
                _indexContentData.UpdateFileToIndexed(appCode, fileId);
            }
            catch (FenbetoCustomException customEx)
            {
                throw new FenbetoCustomException("NotSpecified", customEx.ToString() + appCode);
            }
        }

        public void InsertFileContent(string appCode, long indexId, long fileId, string content)
        {
            try
            {
                _indexContentData.InsertFileContent(appCode, indexId, fileId, content);
            }
            catch (FenbetoCustomException customEx)
            {
                throw new FenbetoCustomException("NotSpecified", customEx.ToString() + appCode);
            }
        }

        #endregion
    }
}
