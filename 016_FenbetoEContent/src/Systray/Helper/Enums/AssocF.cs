/*
 * Bit flags combinable with the | operator; Init_ByExeName and Open_ByExeName share the value 0x2,
 * so either name sets the same bit.
 */
using System;

namespace Fenbeto.EContent.Systray.Helper.Enums
{
	[Flags]
	public enum AssocF
	{
		None = 0,
		Init_NoRemapCLSID = 0x1,
		Init_ByExeName = 0x2,
		Open_ByExeName = 0x2,
		Init_DefaultToStar = 0x4,
		Init_DefaultToFolder = 0x8,
		NoUserSettings = 0x10,
		NoTruncate = 0x20,
		Verify = 0x40,
		RemapRunDll = 0x80,
		NoFixUps = 0x100,
		IgnoreBaseClass = 0x200,
		Init_IgnoreUnknown = 0x400,
		Init_Fixed_ProgId = 0x800,
		Is_Protocol = 0x1000,
		Init_For_File = 0x2000
	}
}
