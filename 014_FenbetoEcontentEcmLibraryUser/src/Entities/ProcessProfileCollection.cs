/*
 * Collection of process-to-profile settings. Add builds a ProcessProfileEntity from column values,
 * appends it and returns it; All hands back a separate list copy.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.User.Entities
{
    public class ProcessProfileCollection : Collection<ProcessProfileEntity> 
    {
        public List<ProcessProfileEntity> All => Items.ToList();

        /// <summary>
        /// hashCode may be null and is stored as given.
        /// </summary>
        public ProcessProfileEntity Add(int processId, int profileId, string setting, string publishedFile, DateTime insertDate, DateTime updateDate, string userLogin,
            int? hashCode)
        {
            var item = new ProcessProfileEntity(processId, profileId, setting, publishedFile, insertDate, updateDate, userLogin, hashCode );
            Add(item);
            return item;
        }
    }
}
