/*
 * Company log action codes, numbered from 1 to 8.
 */
namespace Fenbeto.Econtent.Ecm.Library.Application.Enumerators
{
    public enum CompanyLogType
    {
        CreateCompany = 1,
        EditCompany = 2,
        DeleteCompany = 3,
        ActiveCompany = 4,
        DeactiveCompany = 5,
        AddStartPage = 6,
        DeleteStartPage = 7,
        EditStartPage = 8,
        /// <summary>
        /// These are aliases, so Insert equals CreateCompany (1) and Disabled equals
        /// DeactiveCompany (5), and they add no new codes.
        /// </summary>
        Insert = CreateCompany, Update = EditCompany, Enabled = ActiveCompany, Disabled = DeactiveCompany
    }
}
