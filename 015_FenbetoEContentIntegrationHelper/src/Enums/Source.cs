namespace Fenbeto.EContent.Integration.Helper.Enums
{
    using System.ComponentModel;

    /// <summary>
    /// Source desktop integration
    /// </summary>
    public enum Source
    {
        /// <summary>
        /// Word
        /// </summary>
        [Description("MS-Word")]
        Word2013,

        /// <summary>
        /// excel
        /// </summary>
        [Description("MS-Excel")]
        Excel2013,

        /// <summary>
        /// PowerPoint
        /// </summary>
        [Description("MS-PowerPoint")]
        PowerPoint2013,

        /// <summary>
        /// Project
        /// </summary>
        [Description("MS-Project")]
        Project2013,

        /// <summary>
        /// Outlook
        /// </summary>
        [Description("MS-Outlook")]
        Outlook2013,

        /// <summary>
        /// Word
        /// </summary>
        [Description("MS-Word")]
        Word2010,

        /// <summary>
        /// Excel
        /// </summary>
        [Description("MS-Excel")]
        Excel2010,

        /// <summary>
        /// PowerPoint
        /// </summary>
        [Description("MS-PowerPoint")]
        PowerPoint2010,

        /// <summary>
        /// Project
        /// </summary>
        [Description("MS-Project")]
        Project2010,

        /// <summary>
        /// Outlook
        /// </summary>
        [Description("MS-Outlook")]
        Outlook2010,

        /// <summary>
        /// Word
        /// </summary>
        [Description("MS-Word")]
        Word2007,

        /// <summary>
        /// Excel
        /// </summary>
        [Description("MS-Excel")]
        Excel2007,

        /// <summary>
        /// PowerPoint
        /// </summary>
        [Description("MS-PowerPoint")]
        PowerPoint2007,

        /// <summary>
        /// Project
        /// </summary>
        [Description("MS-Project")]        
        Project2007,

        /// <summary>
        /// Outlook
        /// </summary>
        [Description("MS-Outlook")]
        Outlook2007,

        /// <summary>
        /// Windows
        /// </summary>
        [Description("MS-Windows")]
        Windows,

        /// <summary>
        /// Xerox AutoStore
        /// </summary>
        [Description("AutoStore")]
        AutoStore
    }
}
