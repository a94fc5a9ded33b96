/*
 * Turns a filter's key/value items into input parameters by matching each key against the
 * AllowFilterAttribute names on the entity type's public properties. Each attributed property
 * yields one parameter, and any filter key with no matching property makes the whole call throw.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Fenbeto.Connection.Collections;
using Fenbeto.CustomException;

namespace Fenbeto.Econtent.Ecm.Library.Helper
{
    public static class FiltersHelper
    {
        public static ParameterCollection Translate(Type typeofEntity, Filter filter)
        {
            ParameterCollection inputParams = new ParameterCollection();

            PropertyInfo[] properties = typeofEntity.GetProperties();

            bool add;
            List<string> filtersUsed = new List<string>();
            foreach (PropertyInfo info in properties)
            {
                add = false;

                // Only the first AllowFilterAttribute is read; properties without one produce no
                // parameter.
                object[] objs = info.GetCustomAttributes(typeof(AllowFilterAttribute), false);

                if (filter != null)
                {
                    foreach (KeyValuePair<string, string> item in filter.Items)
                    {
                        // The name match is ordinal and case-sensitive, so key "name" does not
                        // match attribute name "Name".
                        if (objs.Count() > 0 && ((AllowFilterAttribute)objs[0]).Name.Equals(item.Key))
                        {
                            inputParams.Add(item.Key, ParameterDirection.Input, (object)item.Value, ((AllowFilterAttribute)objs[0]).DataType, false);
                            add = true;
                            filtersUsed.Add(item.Key);
                            break;
                        }
                    }
                }

                // Attributed properties left unmatched are still sent, as DBNull, so the parameter
                // list has the same entries whatever the filter holds.
                if(!add && objs.Count() > 0)
                     inputParams.Add(((AllowFilterAttribute)objs[0]).Name, ParameterDirection.Input, (object)DBNull.Value, ((AllowFilterAttribute)objs[0]).DataType, false);
            }

            // Example: attributes Name and Code with filter keys Name and Foo give 1 used key
            // against 2 items, so this throws; a null filter skips the check and returns
            // all-DBNull parameters.
            if (filter != null && filtersUsed.Count != filter.Items.Count)
                throw new FenbetoCustomException("FilterNotSupported", "One or more filters don't are supported.");

            return inputParams;
        }
    }
}
