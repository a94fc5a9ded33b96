/*
 * Looks up owner types by optional id, name and alias through the injected data access. Get
 * returns the rows as a DataTable, an OwnerTypeCollection or a single OwnerTypeEntity, chosen by
 * the short name of its type argument. Both bindings map the OWNRTYPE_ID, OWNRTYPE_NAME and
 * OWNRTYPE_ALIAS columns.
 */
using Fenbeto.CustomException;
using Fenbeto.Econtent.Ecm.Library.Application.Business.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.DataAccess.Interfaces;
using Fenbeto.Econtent.Ecm.Library.Application.Entities;
using Fenbeto.Econtent.Ecm.Library.Helper;
using System.Data;

namespace Fenbeto.Econtent.Ecm.Library.Application.Business
{
    public class OwnerTypeBiz : IOwnerTypeBiz
    {
        private readonly IOwnerTypeDataAccess _dataAccess;

        public OwnerTypeBiz(IOwnerTypeDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
        }

        #region IOwnerTypeBiz Members

        /// <summary>
        /// The three filters are forwarded unchanged, so the data access decides how null values
        /// are treated. The result argument only fixes TResult, and unsupported names end as a
        /// FenbetoCustomException with code NotSpecified.
        /// </summary>
        public TResult Get<TResult>(TResult result, int? id, string name, string alias)
        {
            object temp;
            try
            {
                var returnType = typeof (TResult).Name;
                switch (returnType)
                {
                    case "OwnerTypeCollection":
                        temp = BindCollection(_dataAccess.Get(id, name, alias));
                        break;
                    case "OwnerTypeEntity":
                        temp = BindEntity(_dataAccess.Get(id, name, alias));
                        break;
                    case "DataTable":
                        temp = _dataAccess.Get(id, name, alias);
                        break;
                    default:
                        throw new FenbetoCustomException("ReturnTypeNotSupported", string.Format("Return type '{0}' is not supported.", typeof (TResult).ToString()));
                }
            }
            catch (FenbetoCustomException e)
            {
                throw new FenbetoCustomException("NotSpecified", e.Message);
            }

            result = (TResult) temp;

            return result;
        }

        #endregion

        /// <summary>
        /// Takes the first row only, so a filter that matches several types yields the first one
        /// returned. No rows gives a default OwnerTypeEntity instead of null, unlike the
        /// single-owner lookup.
        /// </summary>
        OwnerTypeEntity BindEntity(DataTable data)
        {
            if (data.Rows.Count == 0)
                return new OwnerTypeEntity();

            return new OwnerTypeEntity(ExtendsHelper.ToInt(data.Rows[0]["OWNRTYPE_ID"].ToString()),
                                         data.Rows[0]["OWNRTYPE_NAME"].ToString(),
                                         data.Rows[0]["OWNRTYPE_ALIAS"].ToString());
        }

        /// <summary>
        /// Adds one entry per row through the collection's three-value Add; an empty table yields
        /// an empty collection.
        /// </summary>
        OwnerTypeCollection BindCollection(DataTable data)
        {
            var ownerTypes = new OwnerTypeCollection();

            if (data.Rows.Count > 0)
            {
                foreach (DataRow row in data.Rows)
                {
                    ownerTypes.Add(ExtendsHelper.ToInt(row["OWNRTYPE_ID"].ToString()),
                                    row["OWNRTYPE_NAME"].ToString(),
                                    row["OWNRTYPE_ALIAS"].ToString());
                }
            }

            return ownerTypes;
        }
    }
}
