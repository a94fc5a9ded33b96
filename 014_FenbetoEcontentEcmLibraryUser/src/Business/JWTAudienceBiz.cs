/*
 * Business layer for JWT audience keys and token replay checks. Get chooses a source from
 * configuration. When the AzureTableEndpoint app setting is empty, it reads the key row from the
 * database by audience UId. Otherwise it reads a record from Azure Table Storage by system code
 * and resolves its secret and encryption key from Azure Key Vault. IsValidAudienceTokenAndRegister
 * accepts a token id only if no log row exists for it, and it records accepted ids so a later call
 * with the same id is refused.
 */
using System;
using System.Configuration;

using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.Entities;

using Zeev.Cloud.Azure.KeyVault.Interfaces;
using Zeev.Cloud.Azure.StorageAccount.Interfaces;

namespace Fenbeto.Econtent.Ecm.Library.User.Business
{

    /// <summary>
    /// JWT Audience Business.
    /// </summary>
    public class JWTAudienceBiz : IJWTAudienceBiz
    {
        private readonly IJWTAudienceDataAccess _dataAccess;

        private IAzKeyVaultService _azKeyVaultService;

        private IAzTableService _azTableService;

        /// <summary>
        /// Read once per instance when it is constructed; its presence, not its value, switches Get
        /// between the database and Azure.
        /// </summary>
        private string _azureTableEndpoint = ConfigurationManager.AppSettings["AzureTableEndpoint"];
        
        /// <summary>
        /// Initializes a new instance of the <see cref="JWTAudienceBiz"/> class.
        /// </summary>
        /// <param name="dataAccess">The data access.</param>
        public JWTAudienceBiz(IJWTAudienceDataAccess dataAccess, IAzKeyVaultService azKeyVaultService, IAzTableService azTableService) {

            _dataAccess = dataAccess;

            _azKeyVaultService = azKeyVaultService;

            _azTableService = azTableService;
        }

        /// <summary>
        /// Gets the specified JWT.
        /// </summary>
        /// <param name="uId">The U id.</param>
        /// <returns>JWT Key</returns>
        public Jwt Get(Guid uId, int codSystem)
        {
            try
            {
                var azure = !string.IsNullOrEmpty(_azureTableEndpoint);

                if (azure)
                {

                    // In Azure mode, system codes 0 and 5 are refused with a plain Exception. The
                    // catch below handles only FenbetoCustomException, so this one reaches the
                    // caller unwrapped.
                    if (codSystem == 0 || codSystem == 5)
                    {
                        throw new Exception($"O ambiente está configurado usar o Azure Storage Table, mas o codSystem recebido não é valido");
                    }

                }

                // In database mode only uId is used and codSystem is ignored; in Azure mode only
                // codSystem is used and uId is ignored.
                return !azure ? GetFromDB(uId) : GetFromAzure(codSystem);
            }

            catch (FenbetoCustomException error)
            {
                throw new FenbetoCustomException("NotSpecified", error.Message);
            }
        }

        private Jwt GetFromDB(Guid uId)
        {
            var data = _dataAccess.Get(uId);

            // A table with no rows gives a null Jwt, which the caller must handle.
            if (data?.Rows.Count == 0)
            {
                return null;
            }

     
            // The audience id is taken from the COMP_ID column, and all values are read from the
            // first row only.
            return new Jwt 
            {
                CodJwtUId = uId,
                DsSecret = data.Rows[0]["JWT_SECRET"].ToString(),
                DsEncryptionKey = data.Rows[0]["JWT_ENCRYPTION_KEY"].ToString(),
                DsAudienceId = data.Rows[0]["COMP_ID"].ToString(),
                DsName = data.Rows[0]["JWT_NAME"].ToString()
            };
        }

        private Jwt GetFromAzure(int codSystem)
        {
            // Takes the first table entity whose CodSystem equals the given code and whose DsName
            // is the fixed text 'BPMS->ECM'; for example, codSystem 3 gives the filter "CodSystem
            // eq 3 and DsName eq 'BPMS->ECM'".
            var jwt = _azTableService.GetFirst<Jwt>($"CodSystem eq {codSystem} and DsName eq 'BPMS->ECM'");
            // The table stores only the Key Vault secret names; these two calls replace them with
            // the actual key and secret values before the Jwt is returned.
            jwt.DsEncryptionKey = _azKeyVaultService.GetSecretValue(jwt.DsEncryptionKeySecretName);
            jwt.DsSecret = _azKeyVaultService.GetSecretValue(jwt.DsSecretName);

            return jwt;
        }

        /// <summary>
        /// Gets the first audience active.
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable GetFirstAudienceActive()
        {
            System.Data.DataTable result = null;
            try
            {
                result = _dataAccess.GetFirstAudienceActive();
            }

            catch (FenbetoCustomException error)
            {
                throw new FenbetoCustomException("NotSpecified", error.Message);
            }
            return result;
        }
        /// <summary>
        /// Determines whether [is valid audience token and register] [the specified jti].
        /// </summary>
        /// <param name="jti">The jti.</param>
        /// <param name="token">The token.</param>
        /// <returns>
        ///   <c>true</c> if [is valid audience token and register] [the specified jti]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsValidAudienceTokenAndRegister(string jti, string token)
        {
            bool isValid = false;
            try
            {
                var dataTable = _dataAccess.GetAudienceTokenLog(jti);
                // A jti counts as already used when the log returns at least one row whose first
                // column is non-empty; a null table, no rows or an empty first value counts as
                // unused.
                if (dataTable != null && dataTable.Rows.Count > 0 && !String.IsNullOrEmpty(dataTable.Rows[0][0].ToString()))
                {
                    isValid = false;
                }
                else
                {
                    // The jti and token are recorded only on this accepting path, so the first
                    // call for a jti returns true and later calls return false.
                    isValid = true;
                    InsertAudienceTokenLog(jti, token);
                }
            }
            catch (FenbetoCustomException error)
            {
                throw new FenbetoCustomException("NotSpecified", error.Message);
            }
            return isValid;
        }
        /// <summary>
        /// Inserts the audience token log.
        /// </summary>
        /// <param name="jti">The jti.</param>
        /// <param name="token">The token.</param>
        private void InsertAudienceTokenLog(string jti, string token)
        {
            try
            {
                _dataAccess.InsertAudienceTokenLog(jti, token);
            }
            catch (FenbetoCustomException error)
            {
                // The insert error is rewrapped here and then again by the caller's catch, so the
                // final message is the NotSpecified text built from the original.
                throw new FenbetoCustomException("NotSpecified", error.Message);
            }

        }
    }
}
