/*
 * Lists Office application kinds, with Unknown last at value 6.
 */
namespace Fenbeto.EContent.Systray.Helper.Enums
{
	public enum OfficeType
	{
		MicrosoftWord,
		MicrosoftExcel,
		MicrosoftPowerPoint,
		MicrosoftProject,
		MicrosoftVisio,
		MicrosoftOutlook,
		Unknown
	}
}
