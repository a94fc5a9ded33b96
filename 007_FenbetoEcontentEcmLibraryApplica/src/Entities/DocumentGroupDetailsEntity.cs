using System;
using Fenbeto.Econtent.Ecm.Library.Helper;

namespace Fenbeto.Econtent.Ecm.Library.Application.Entities
{
    /// <summary>
    /// Detail form of a document group. It adds a description, audit dates and the owning company's
    /// id and alias.
    /// </summary>
    public class DocumentGroupDetailsEntity : ADocumentGroupEntity
    {
        #region Properties

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the insert date.
        /// </summary>
        /// <value>
        /// The insert date.
        /// </value>
        public DateTime InsertDate { get; set; }

        /// <summary>
        /// Gets or sets the update date.
        /// </summary>
        /// <value>
        /// The update date.
        /// </value>
        public DateTime UpdateDate { get; set; }

        /// <summary>
        /// Gets or sets the comp id.
        /// </summary>
        /// <value>
        /// The comp id.
        /// </value>
        public int? CompId { get; set; }

        /// <summary>
        /// Gets or sets the company alias.
        /// </summary>
        /// <value>
        /// The company alias.
        /// </value>
        public string CompanyAlias { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentGroupDetailsEntity"/> class.
        /// </summary>
        public DocumentGroupDetailsEntity()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentGroupDetailsEntity" /> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="name">The name.</param>
        /// <param name="description">The description.</param>
        /// <param name="insertDate">The insert date.</param>
        /// <param name="updateDate">The update date.</param>
        /// <param name="compId">The comp id.</param>
        /// <param name="companyAlias">The company alias.</param>
        public DocumentGroupDetailsEntity(int id, string name, string description, DateTime insertDate, DateTime updateDate, int? compId, string companyAlias)
            : base(id, name)
        {
            // Only id and name go to the base constructor. The remaining values are stored as
            // given, without checks.
            Description = description;
            InsertDate = insertDate;
            UpdateDate = updateDate;
            // CompId may be null. CompanyAlias is set separately and is never checked against
            // CompId, so the two can disagree.
            CompId = compId;
            CompanyAlias = companyAlias;
        }
        #endregion
    }
}
