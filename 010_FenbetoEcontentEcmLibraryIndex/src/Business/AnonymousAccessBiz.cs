/*
 * Issues and checks anonymous access tokens for one file of an index. Add builds an entity with a
 * fresh Guid key and the current local time as insert date. It hashes the entity's ConcatToEncrypt
 * string with SHA-512 through the Hash helper, stores the upper-case hex digest as the token and
 * inserts the row. Get loads the row by token, binds it with BindEntity, recomputes the digest
 * from the stored fields, and accepts the row only if the digest equals the token and the entry
 * has not expired. GetLastByIndexid returns rows either raw or bound to a collection, chosen by
 * the type of the value passed in.
 */
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.Index.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Index.Entities;
using System;
using System.Data;
using System.Security.Cryptography;
using System.Text;

namespace Fenbeto.Econtent.Ecm.Library.Index.Business
{
    /// <summary>
    /// Class responsible for the AnonymousAccess Business.
    /// </summary>
    public class AnonymousAccessBiz : IAnonymousAccessBiz
    {
        /// <summary>
        /// Data layer used for every read and insert in this class; set once in the constructor.
        /// </summary>
        private readonly IAnonymousAccessData _accessData;

        /// <summary>
        /// Initializes a new instance of the <see cref="AnonymousAccessBiz"/> class.
        /// </summary>
        /// <param name="accessData">The AnonymousAccess dataccess.</param>
        public AnonymousAccessBiz(IAnonymousAccessData accessData)
        {
            _accessData = accessData;
        }

        #region Add

        /// <summary>
        /// Insert a new access.
        /// </summary>
        /// <param name="appId">The app identifier.</param>
        /// <param name="appCode">The app code.</param>
        /// <param name="indexId">The index identifier.</param>
        /// <param name="fileId">The file identifier.</param>
        /// <param name="fileOrder">The file order.</param>
        /// <param name="expiresDate">The expires date.</param>
        /// <param name="userId">The user identifier.</param>
        /// <returns></returns>
        public string Add(int appId, string appCode, long indexId, int fileId, int fileOrder, DateTime? expiresDate, int userId)
        {
            AnonymousAccessEntity access;
            Hash hash;
            string token = string.Empty;

            try
            {
                // Key is a new Guid on each call and InsertDate is the local time, so each call
                // creates a separate record even with identical arguments.
                access = new AnonymousAccessEntity()
                {
                    Key = Guid.NewGuid(),
                    AppId = appId,
                    AppCode = appCode,
                    IndexId = indexId,
                    FileId = fileId,
                    FileOrder = fileOrder,
                    ExpiresDate = expiresDate,
                    InsertDate = DateTime.Now,
                    UserId = userId
                };

                // The token is computed before Insert so that it is stored with the row. Get later
                // recomputes it from the bound row with the same algorithm, so every field that
                // feeds ConcatToEncrypt must come back unchanged through the database and
                // BindEntity.
                hash = new Hash(SHA512.Create());
                access.Token = hash.GetEncryptedToken(access.ConcatToEncrypt());

                _accessData.Insert(access);

                token = access.Token;
            }
            catch (FenbetoCustomException ex)
            {
                // Only FenbetoCustomException is rewrapped, keeping just its message under the
                // NotSpecified code; other exception types propagate unchanged.
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
            finally
            {
                access = null;
                hash = null;
            }

            return token;
        }

        #endregion

        #region Get

        /// <summary>
        /// Gets the specified token.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <returns></returns>
        public AnonymousAccessEntity Get(string token)
        {
            AnonymousAccessEntity accessEntity = null;
            AnonymousAccessEntity access;

            try
            {
                // The empty entity argument only selects the AnonymousAccessEntity branch of the
                // private Get<TResult>; its value is replaced by the bound result.
                access = Get(new AnonymousAccessEntity(), token);

                // A missing row comes back from BindEntity as an entity with no Id assigned rather
                // than null. Every path assigns accessEntity, so callers get an empty entity, not
                // null, for unknown, mismatched or expired tokens.
                if (access == null || access.Id == 0)
                {
                    accessEntity = new AnonymousAccessEntity();
                }
                else
                {
                    Hash hash = new Hash(SHA512.Create());
                    var encryptedToken = hash.GetEncryptedToken(access.ConcatToEncrypt());

                    // Valid only when the recomputed digest equals the token exactly, which is a
                    // case-sensitive comparison against upper-case hex, and ExpiresDate is either
                    // null (no expiry) or not earlier than the current local time. Example: an
                    // entry expiring at 10:00 is still returned at 10:00 and rejected at 10:01.
                    if (token == encryptedToken && (access.ExpiresDate == null || access.ExpiresDate >= DateTime.Now))
                        accessEntity = access;
                    else
                        accessEntity = new AnonymousAccessEntity();
                }
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }
            finally
            {
                access = null;
            }

            return accessEntity;
        }

        /// <summary>
        /// Dispatches on the simple type name of TResult and handles only AnonymousAccessEntity.
        /// The exception thrown in the default branch is caught by this method's own catch and
        /// resurfaces with code NotSpecified, keeping its message.
        /// </summary>
        private TResult Get<TResult>(TResult result, string token)
        {
            object bindResult;

            try
            {
                switch (typeof(TResult).Name)
                {
                    case "AnonymousAccessEntity":
                        bindResult = BindEntity(_accessData.Get(token));
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported",
                            "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }

            // This is a cast from object. It succeeds for the one supported case because
            // BindEntity returns that type.
            result = (TResult)bindResult;

            return result;
        }

        /// <summary>
        /// Gets the last anonymoussaccess by indexid.
        /// </summary>
        /// <typeparam name="TResult">The <see cref="AnonymousAccessCollection"/> or <see cref="DataTable"/> </typeparam>
        /// <param name="result">The result.</param>
        /// <param name="appId">The app identifier.</param>
        /// <param name="indexIds">The index ids.</param>
        /// <returns></returns>
        public TResult GetLastByIndexid<TResult>(TResult result, int appId, string indexIds)
        {
            object bindResult = null;

            try
            {
                // Matching is by simple Name only. The DataTable branch returns the data layer's
                // table without binding it.
                switch (typeof(TResult).Name)
                {
                    case "AnonymousAccessCollection":
                        // indexIds is passed to the data layer unchanged; this method does not
                        // parse it.
                        bindResult = BindCollection(_accessData.GetLastByIndexid(appId, indexIds));
                        break;
                    case "DataTable":
                        bindResult = _accessData.GetLastByIndexid(appId, indexIds);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported",
                            "Return type '" + typeof(TResult).ToString() + "' is not supported.");
                }
            }
            catch (FenbetoCustomException ex)
            {
                throw new FenbetoCustomException("NotSpecified", ex.Message);
            }

            result = (TResult)bindResult;

            return result;
        }

        #endregion

        #region Bind
        /// <summary>
        /// Maps only the first row, and an empty table yields a new entity with no Id assigned.
        /// Guid.Parse throws FormatException on a malformed ANAC_KEY; that is not the custom
        /// exception type, so it passes through the callers' catch blocks.
        /// </summary>
        private AnonymousAccessEntity BindEntity(DataTable dataTable)
        {
            if (dataTable.Rows.Count == 0)
                return new AnonymousAccessEntity();

            var row = dataTable.Rows[0];

            // A DBNull expiry maps to null, which Get treats as never expiring.
            return new AnonymousAccessEntity()
            {
                Id = ExtendsHelper.ToInt(row["ANAC_ID"].ToString()),
                Token = row["ANAC_TOKEN"].ToString(),
                Key = Guid.Parse(row["ANAC_KEY"].ToString()),
                AppId = ExtendsHelper.ToInt(row["APP_ID"].ToString()),
                AppCode = row["APP_CODE"].ToString(),
                IndexId = ExtendsHelper.ToLong(row["IND_ID"].ToString()),
                FileId = ExtendsHelper.ToInt(row["IDXIMG_ID"].ToString()),
                FileOrder = ExtendsHelper.ToInt(row["IDXIMG_ORDER"].ToString()),
                ExpiresDate = row["ANAC_EXPIRESDATE"] == DBNull.Value ? null : (DateTime?)ExtendsHelper.ToDateTime(row["ANAC_EXPIRESDATE"].ToString()),
                InsertDate = ExtendsHelper.ToDateTime(row["ANAC_INSERTDATE"].ToString()),
                UserId = ExtendsHelper.ToInt(row["USER_ID"].ToString())
            };
        }

        /// <summary>
        /// Adds one collection entry per row, in table order, using the same column mapping as
        /// BindEntity; an empty table gives an empty collection.
        /// </summary>
        private AnonymousAccessCollection BindCollection(DataTable dataTable)
        {
            var entities = new AnonymousAccessCollection();

            if (dataTable.Rows.Count > 0)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    entities.Add(ExtendsHelper.ToInt(row["ANAC_ID"].ToString()),
                                                        row["ANAC_TOKEN"].ToString(),
                                                        Guid.Parse(row["ANAC_KEY"].ToString()),
                                                        ExtendsHelper.ToInt(row["APP_ID"].ToString()),
                                                        row["APP_CODE"].ToString(),
                                                        ExtendsHelper.ToLong(row["IND_ID"].ToString()),
                                                        ExtendsHelper.ToInt(row["IDXIMG_ID"].ToString()),
                                                        ExtendsHelper.ToInt(row["IDXIMG_ORDER"].ToString()),
                                                        (row["ANAC_EXPIRESDATE"] == DBNull.Value ? null : (DateTime?)ExtendsHelper.ToDateTime(row["ANAC_EXPIRESDATE"].ToString())),
                                                        ExtendsHelper.ToDateTime(row["ANAC_INSERTDATE"].ToString()),
                                                        ExtendsHelper.ToInt(row["USER_ID"].ToString()));
                }
            }

            return entities;
        }

        #endregion
    }
}

namespace Fenbeto.Econtent.Ecm.Library.Index.Business
{
    /// <summary>
    /// Hex-encodes a digest of a string's UTF-8 bytes, using whatever algorithm is injected.
    /// </summary>
    internal class Hash
    {
        private HashAlgorithm _algorithm = null;

        public Hash(HashAlgorithm algorithm)
        {
            _algorithm = algorithm;
        }

        /// <summary>
        /// Each digest byte becomes two upper-case hex digits via X2, so a 64-byte SHA-512 digest
        /// gives a 128-character token; for example, byte 0x0A becomes "0A".
        /// </summary>
        public string GetEncryptedToken(string token)
        {
            // A null input makes Encoding.GetBytes throw ArgumentNullException.
            var bytes = Encoding.UTF8.GetBytes(token);
            var hash = _algorithm.ComputeHash(bytes);

            var stringBuilder = new StringBuilder();

            foreach (byte b in hash)
            {
                stringBuilder.Append(b.ToString("X2"));
            }

            return stringBuilder.ToString();
        }
    }
}
