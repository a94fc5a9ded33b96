/*
 * Creates and checks password-reset tokens. Add fills an entity with a new GUID key, the user id
 * and the current local time, and hashes the entity's concatenated fields with SHA-512 through
 * Hash. It then stores the entity and returns the hash as the token. Get(string) loads the row
 * stored under a token and recomputes the hash from the stored fields. It returns that entity only
 * when the recomputed hash equals the token and the row is younger than the configured expiry;
 * otherwise it returns an entity from the parameterless constructor. The private generic Get and
 * BindEntity turn the data-access table into that entity.
 */
using System;
using System.Configuration;
using System.Data;
using System.Security.Cryptography;
using Fenbeto.Econtent.Ecm.Library.Helper;
using Fenbeto.Econtent.Ecm.Library.User.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.User.Entities;

namespace Fenbeto.Econtent.Ecm.Library.User.Business
{
    /// <summary>
    /// UserPasswordReset business.
    /// </summary>
    public class UserPasswordResetBiz : IUserPasswordResetBiz
    {
        #region Private Fields

        /// <summary>
        /// Stores new reset entries and looks them up by token.
        /// </summary>
        private readonly IUserPasswordResetDataAccess _dataAccess;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UserPasswordResetBiz"/> class.
        /// </summary>
        /// <param name="dataAccess">The data access.</param>
        public UserPasswordResetBiz(IUserPasswordResetDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Adds the specified user identifier.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <returns>System.String.</returns>
        /// <exception cref="CustomException.FenbetoCustomException"></exception>
        public string Add(int userId)
        {
            UserPasswordResetEntity newEntity;
            Hash encryptHash;
            var token = string.Empty;
            try
            {
                newEntity = new UserPasswordResetEntity
                {
                    Key = Guid.NewGuid(),
                    UserId = userId,
                    InsertDate = DateTime.Now,
                    Token = token
                };
                // The hash is taken from the fully populated entity. Get later recomputes it from
                // the loaded row, so whatever ConcatToEncrypt combines must come back identical
                // after the save-and-load round trip, or every token will fail validation.
                encryptHash = new Hash(SHA512.Create());
                newEntity.Token = encryptHash.GetEncryptedToken(newEntity.ConcatToEncrypt());

                // Insert runs after Token is assigned, so the stored row carries the hash that the
                // caller receives.
                _dataAccess.Insert(newEntity);
                token = newEntity.Token;
            }
            catch (CustomException.FenbetoCustomException ex)
            {
                // Only FenbetoCustomException is rewrapped with code NotSpecified. Exceptions of
                // other types, such as those from hashing or the database driver, propagate as
                // thrown.
                throw new CustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }
            finally
            {
                newEntity = null;
                encryptHash = null;
            }

            return token;
        }

        /// <summary>
        /// Gets the specified token.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <returns>UserPasswordResetEntity.</returns>
        /// <exception cref="CustomException.FenbetoCustomException"></exception>
        public UserPasswordResetEntity Get(string token)
        {
            UserPasswordResetEntity result = null;
            UserPasswordResetEntity pwdResetEntity;
            var expire = 0;

            try
            {
                // If no row matches the token, the private overload returns an entity from the
                // parameterless constructor rather than null.
                pwdResetEntity = Get<UserPasswordResetEntity>(new UserPasswordResetEntity(), token);

                if (pwdResetEntity == null || pwdResetEntity.Id == 0)
                {
                    result = new UserPasswordResetEntity();
                }

                var encryptHash = new Hash(SHA512.Create());
                var tokenCompare = encryptHash.GetEncryptedToken(pwdResetEntity.ConcatToEncrypt());
                // The expiry is read in minutes from app settings. A missing, non-numeric or zero
                // value leaves expire at 0, which the next step replaces with 15.
                int.TryParse(ConfigurationManager.AppSettings["ResetPasswordExpireMinutes"], out expire);

                if (expire == 0)
                {
                    expire = 15;
                }

                // Example: a token inserted at 10:00 under the default 15 minutes is accepted
                // until 10:15 and rejected afterwards. A recomputed hash that differs from the
                // supplied token is rejected as well. Both checks use local time, the same clock
                // Add used for InsertDate.
                if (token != tokenCompare || pwdResetEntity.InsertDate.AddMinutes(expire) < DateTime.Now)
                {
                    result = new UserPasswordResetEntity();
                }
                else
                {
                    result = pwdResetEntity;
                }
            }
            catch (CustomException.FenbetoCustomException ex)
            {
                throw new CustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }
            finally
            {
                pwdResetEntity = null;
            }

            return result;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Gets the specified result.
        /// </summary>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="result">The result.</param>
        /// <param name="token">The token.</param>
        /// <returns>The result.</returns>
        /// <exception cref="CustomException.FenbetoCustomException"></exception>
        private TResult Get<TResult>(TResult result, string token)
        {
            object objResult;
            try
            {
                // Only the simple type name UserPasswordResetEntity is accepted; any other TResult
                // ends up as NotSpecified through the catch below.
                switch (typeof(TResult).Name)
                {
                    case "UserPasswordResetEntity":
                        objResult = BindEntity(_dataAccess.Get(token));
                        break;

                    default:
                        throw new CustomException.FenbetoCustomException("ReturnTypeNotSupported", "Return type '" + typeof(TResult) + "' is not supported.");
                }
            }
            catch (CustomException.FenbetoCustomException ex)
            {
                throw new CustomException.FenbetoCustomException("NotSpecified", ex.Message);
            }

            result = (TResult)objResult;
            return result;
        }

        /// <summary>
        /// Binds the entity.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        /// <returns>UserPasswordResetEntity.</returns>
        private UserPasswordResetEntity BindEntity(DataTable dataTable)
        {
            // No matching row gives a parameterless entity instead of null, so callers can read
            // its members without a null check.
            if (dataTable.Rows.Count == 0)
            {
                return new UserPasswordResetEntity();
            }

            var row = dataTable.Rows[0];

            // Only the first row is used. Guid.Parse throws FormatException when the stored key is
            // not a GUID string, and the callers' catch blocks do not handle that type.
            return new UserPasswordResetEntity
            {
                Id = row["USERPWRST_ID"].ToString().ToInt(),
                Token = row["USERPWRST_TOKEN"].ToString(),
                Key = Guid.Parse(row["USERPWRST_KEY"].ToString()),
                UserId = row["USER_ID"].ToString().ToInt(),
                InsertDate = row["USERPWRST_INSERTDATE"].ToString().ToDateTime()
            };
        }

        /// <summary>
        /// Binds the collection.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        /// <returns>UserPasswordResetCollection.</returns>
        private UserPasswordResetCollection BindCollection(DataTable dataTable)
        {
            // Uses the same column mapping as BindEntity, applied to every row. An empty table
            // yields an empty collection.
            var entities = new UserPasswordResetCollection();
            if (dataTable.Rows.Count > 0)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    entities.Add(row["USERPWRST_ID"].ToString().ToInt(), row["USERPWRST_TOKEN"].ToString(),
                        Guid.Parse(row["USERPWRST_KEY"].ToString()), row["USER_ID"].ToString().ToInt(),
                        row["USERPWRST_INSERTDATE"].ToString().ToDateTime());
                }
            }
            return entities;
        }

        #endregion Private Methods
    }
}
