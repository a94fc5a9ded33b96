using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Implements a strongly typed collection of ApplicationStructureEntity objects 
    /// </summary>
    public class ApplicationStructureCollection : Collection<ApplicationStructureEntity>
    {
        /// <summary>
        /// Gets all ApplicationStructureEntity items in the collection.
        /// </summary>
        public List<ApplicationStructureEntity> All
        {
            // Each read builds a new List from Items. Adding to or removing from that list does
            // not change the collection.
            get { return Items.ToList(); }
        }

        /// <summary>
        /// Gets the item with the specified code. If the item is not found returns null.
        /// </summary>
        public ApplicationStructureEntity this[string code]
        {
            get
            {
                // The match uses string.Equals on AppCode, which is ordinal and case-sensitive.
                // With duplicate codes, the first one added wins. The result is null when nothing
                // matches, and an item whose AppCode is null throws NullReferenceException.
                return Items.Where(items => items.AppCode.Equals(code)).FirstOrDefault();
            }
        }

        /// <summary>
        /// Adds a new ApplicationStructureEntity to the collection.
        /// </summary>
        /// <param name="appId">Application's Id</param>
        /// <param name="appCode">Application's Code</param>
        /// <param name="appName">Application's Name</param>
        /// <param name="appAlias">Application's Alias</param>
        /// <param name="ownerId">Owner's Id</param>
        /// <param name="ownerName">Owner's Name</param>
        /// <param name="ownerAlias">Owner'sAlias</param>
        /// <param name="companyId">Company's Id</param>
        /// <param name="companyName">Company's Name</param>
        /// <param name="companyAlias">Company's Alias</param>
        /// <param name="versionControl">Version Control</param>
        /// <returns>The ApplicationStructureEntity added</returns>
        public ApplicationStructureEntity Add(int appId, string appCode, string appName, string appAlias, int ownerId, string ownerName, string ownerAlias, int companyId, string companyName, string companyAlias, bool versionControl)
        {
            // Nothing checks for an existing AppCode, so duplicates can be added. The same
            // instance that was stored is returned, so callers can keep changing it.
            ApplicationStructureEntity item = new ApplicationStructureEntity(appId, appCode, appName, appAlias, ownerId, ownerName, ownerAlias, companyId, companyName, companyAlias, versionControl);
            Add(item);
            return item;
        }
    }
}
