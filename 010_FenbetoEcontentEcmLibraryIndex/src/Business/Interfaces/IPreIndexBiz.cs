using System.Xml.Linq;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using Fenbeto.Econtent.Ecm.Library.Index.Enumerators;
using Fenbeto.Econtent.Ecm.Library.User.Entities;

namespace Fenbeto.Econtent.Ecm.Library.Index.Business.Interfaces
{
    /// <summary>
    /// Pré indexação
    /// </summary>
    public interface IPreIndexBiz
    {
        #region Add

        /// <summary>
        /// Takes an existing idxImgId instead of a source file path. It returns nothing, and it
        /// takes no CommonLogInformation, unlike the overload below.
        /// </summary>
        void AddFileCover(long indexId, long idxImgId, int applicationId, string applicationCode, UserLoggedEntity user, LogTypes logType, XElement coverXml);

        /// <summary>
        /// version is nullable, so a cover can be added without one. coverXml travels with the
        /// file.
        /// </summary>
        long AddFileCover(long indexId, string sourceFilePath, string aliasFile, long fileSize, int sourceId, int? version, string userName, int applicationId, string applicationCode, UserLoggedEntity user, LogTypes logType, string position, XElement coverXml, CommonLogInformation commonLogInformation);
        #endregion

        #region Update
        /// <summary>
        /// Atualiza como utilizado uma capa pré indexada
        /// </summary>
        /// <param name="coverId"></param>
        /// <param name="imgIdxId"></param>
        /// <param name="isUsed"></param>
        /// <param name="reusable"></param>
        void FileCoverUpdate(long coverId, long imgIdxId, bool isUsed, bool reusable, XElement xml, string applicationCode);

        /// <summary>
        /// Atualiza os links de index id
        /// </summary>
        /// <param name="applicationCode"></param>
        /// <param name="indexId"></param>
        void FileCoverUpdateUse(string applicationCode, long indexId);
        #endregion

        #region Delete
        /// <summary>
        /// permanent chooses between the two delete modes, as in IIndexFileBiz.Delete. logType is
        /// required here.
        /// </summary>
        void Delete(long indexId, string applicationCode, int applicationId, bool permanent, LogTypes logType, UserLoggedEntity user, CommonLogInformation commonLogInformation);

        /// <summary>
        /// Remove as informaçoes de um arquivo pré indexado
        /// </summary>
        /// <param name="coverId"></param>
        /// <param name="applicationCode"></param>
        void PhysicalDelete(long coverId, string applicationCode);
        #endregion

        #region Get
        /// <summary>
        /// Retorna se um arquivo foi usado pré indexação
        /// </summary>
        /// <param name="coverId"></param>
        /// <param name="idxImgId"></param>
        /// <param name="indId"></param>
        /// <param name="applicationCode"></param>
        /// <returns></returns>
        TResult Get<TResult>(TResult result, long? coverId, long? idxImgId, long? indId, string applicationCode);
        #endregion
    }
}
