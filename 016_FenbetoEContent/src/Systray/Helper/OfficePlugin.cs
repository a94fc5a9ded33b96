/*
 * Decides whether files with a given extension open in a matching Office application that has one
 * of this program's add-ins registered, and writes the per-user registry entries that make those
 * add-ins load. GetOfficeTypeByExtension maps an extension to an OfficeType, and that type sets
 * both the executable name expected and the registry path searched. ValidateOfficeRequirements
 * chains two checks: the Shlwapi association lookup must name the expected executable, and then
 * the machine-wide or the per-user hive must hold a matching add-in key. InsertRegistryKeys works
 * on its own, creating or correcting add-in keys for the current user.
 */
using Microsoft.Win32;
using Fenbeto.EContent.Systray.Helper.Enums;
using System;
using System.Configuration;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Fenbeto.EContent.Systray.Helper
{
	public static class OfficePlugin
    {
        /// <summary>
        /// When pszOut is null this call only reports the needed buffer size in pcchOut, which the
        /// private two-call wrapper below relies on.
        /// </summary>
        [DllImport("Shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern uint AssocQueryString(Enums.AssocF flags, Enums.AssocStr str,
            string pszAssoc, string pszExtra, [Out] StringBuilder pszOut, ref uint pcchOut);

        /// <summary>
        /// The local machine hive is tried first and the current user hive only if that finds
        /// nothing. An extension with no OfficeType fails the first check, so the registry is never
        /// read for it.
        /// </summary>
        public static bool ValidateOfficeRequirements(string extension)
        {
            var result = false;

            if (IsEditorMicrosoftOffice(extension))
            {
                if (HasInstalledOfficePluginLocalMachine(extension) || HasInstalledOfficePluginCurrentUser(extension))
                {


                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Example: ".DOCX" maps to MicrosoftWord, so the expected name is WINWORD.EXE, and an
        /// associated path ending in winword.exe matches because case is ignored.
        /// </summary>
        public static bool IsEditorMicrosoftOffice(string extension)
        {
            var result = string.Empty;
            var officeExecutable = string.Empty;
            var officeType = GetOfficeTypeByExtension(extension);

            try
            {
                result = AssocQueryString(AssocStr.Executable, extension);
            }
            catch (InvalidOperationException)
            {
                // If the extension is not registered and there's no associated editor, an error will be thrown
                // If this exception is ignored, the application will crash. So, the exception is only changed to a conventional result
                return false;
            }

            officeExecutable = GetExecutable(officeType);

            // The Unknown test is required because Unknown yields an empty expected name, and
            // IndexOf of an empty string returns 0, which would accept any associated program.
            if (officeType != OfficeType.Unknown && result.IndexOf(officeExecutable, StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                return true;
            }

            return false;
        }

        private static string GetExecutable(OfficeType officeType)
        {
            switch (officeType)
            {
                case OfficeType.MicrosoftWord:
                    return "WINWORD.EXE";
                case OfficeType.MicrosoftExcel:
                    return "EXCEL.EXE";
                case OfficeType.MicrosoftPowerPoint:
                    return "POWERPNT.EXE";
                case OfficeType.MicrosoftProject:
                    return "WINPROJ.EXE";
                case OfficeType.MicrosoftVisio:
                    return "VISIO.EXE";
                default:
                    return "";
            }
        }

        /// <summary>
        /// The first call has no buffer, returns 1 (S_FALSE) and sets length to the size needed
        /// including the terminator; the second fills a buffer of that size and returns 0 (S_OK).
        /// Any other code, as for an unregistered extension, becomes an InvalidOperationException
        /// that IsEditorMicrosoftOffice turns into false.
        /// </summary>
        private static string AssocQueryString(AssocStr association, string extension)
        {
			uint length = 0;

            // Retrieve the length of the string
            if (AssocQueryString(AssocF.None, association, extension, null, null, ref length) != 1U) // Return 1 because has no executable (Just the length of the result string)
            {
                throw new InvalidOperationException("Could not determine associated string");
            }

            // Declare the length of the result string
            var result = new StringBuilder((int)length);

            // Retrieve the result string by length (The result string)
            if (AssocQueryString(AssocF.None, association, extension, null, result, ref length) != 0U) // Return 0 because has the executable (The result string)
            {
                throw new InvalidOperationException("Could not determine associated string");
            }

            return result.ToString();
        }

        public static bool HasInstalledOfficePluginCurrentUser(string extension)
        {
            return HasInstalledOfficePlugin(Registry.CurrentUser, extension);
        }

        public static bool HasInstalledOfficePluginLocalMachine(string extension)
        {
            return HasInstalledOfficePlugin(Registry.LocalMachine, extension);
        }

        /// <summary>
        /// Walks down one level at a time, checking that each child exists before opening it, and
        /// returns false at the first missing level. Word, Excel, PowerPoint and Project use
        /// Software\Microsoft\Office\&lt;name&gt;\AddIns, for example
        /// Software\Microsoft\Office\Excel\AddIns for ".xlsx".
        /// </summary>
        private static bool HasInstalledOfficePlugin(RegistryKey registry, string extension)
        {
            var officeType = GetOfficeTypeByExtension(extension);
            var registrySubkey = "";

            if (officeType == OfficeType.Unknown)
            {
                return false;
            }

            if (!registry.GetSubKeyNames().Contains("Software", StringComparer.InvariantCultureIgnoreCase))
            {
                return false;
            }

            if (!registry.OpenSubKey("Software").GetSubKeyNames().Contains("Microsoft", StringComparer.InvariantCultureIgnoreCase))
            {
                return false;
            }

            // Visio keeps its add-ins outside the Office branch, so it takes the separate path in
            // the else block.
            if (officeType != OfficeType.MicrosoftVisio)
            {
                if (!registry.OpenSubKey("Software\\Microsoft").GetSubKeyNames().Contains("Office", StringComparer.InvariantCultureIgnoreCase))
                {
                    return false;
                }

                var officeNameType = "";

                switch (officeType)
                {
                    case OfficeType.MicrosoftWord:
                        officeNameType = "Word";
                        break;

                    case OfficeType.MicrosoftPowerPoint:
                        officeNameType = "PowerPoint";
                        break;

                    case OfficeType.MicrosoftExcel:
                        officeNameType = "Excel";
                        break;

                    case OfficeType.MicrosoftProject:
                        officeNameType = "MS Project";
                        break;
                }

                if (!registry.OpenSubKey("Software\\Microsoft\\Office").GetSubKeyNames().Contains(officeNameType, StringComparer.InvariantCultureIgnoreCase))
                {
                    return false;
                }

                if (!registry.OpenSubKey(@"Software\Microsoft\Office\" + officeNameType).GetSubKeyNames().Contains("AddIns", StringComparer.InvariantCultureIgnoreCase))
                {
                    return false;
                }

                registrySubkey = "Software\\Microsoft\\Office\\" + officeNameType + "\\AddIns";


            }
            else
            {
                if (!registry.OpenSubKey("Software\\Microsoft").GetSubKeyNames().Contains("Visio", StringComparer.InvariantCultureIgnoreCase))
                {
                    return false;
                }

                if (!registry.OpenSubKey("Software\\Microsoft\\Visio").GetSubKeyNames().Contains("AddIns", StringComparer.InvariantCultureIgnoreCase))
                {
                    return false;
                }

                registrySubkey = "Software\\Microsoft\\Visio\\AddIns";

            }

            // The match ignores case, so it also finds the keys written by InsertRegistryKeys,
            // whose prefix spells Addin with a lower-case i.
            foreach (var plugin in registry.OpenSubKey(registrySubkey).GetSubKeyNames())
            {
                if (plugin.IndexOf("Fenbeto.OfficeAddIn.", StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Keys go under HKEY_CURRENT_USER\Software. The default Unknown registers every OfficeType
        /// except Unknown, Outlook included, while any other value registers only that one.
        /// </summary>
        public static void InsertRegistryKeys(OfficeType officeType = OfficeType.Unknown)
        {
            try
            {
                RegistryKey key;
                string officeAppName = string.Empty;
                string officeAddInName = string.Empty;

                key = Registry.CurrentUser.OpenSubKey("Software", true);
                var officeTypesFromOffice = (from OfficeType o in Enum.GetValues(typeof(OfficeType)) where !o.Equals(OfficeType.Unknown) select o).ToList();
                var officeTypes = officeType == OfficeType.Unknown ? officeTypesFromOffice : new System.Collections.Generic.List<OfficeType>() { officeType };

                ConfigurationManager.AppSettings["Version"].Replace(".", "");

                foreach (var officeTypeItem in officeTypes)
                {
                    var subkey = string.Empty;

                    if (officeTypeItem != OfficeType.MicrosoftVisio)
                    {
                        switch (officeTypeItem)
                        {
							case OfficeType.MicrosoftWord:
								officeAppName = "Word"; officeAddInName = "Fenbeto.OfficeAddin.Word2013";
							break;

                            case OfficeType.MicrosoftPowerPoint:
	                            officeAppName = "PowerPoint"; officeAddInName = "Fenbeto.OfficeAddin.PowerPoint2013";
                            break;

                            case OfficeType.MicrosoftExcel:
	                            officeAppName = "Excel"; officeAddInName = "Fenbeto.OfficeAddin.Excel2013";
                            break;

                            case OfficeType.MicrosoftProject:
	                            officeAppName = "MS Project"; officeAddInName = "Fenbeto.OfficeAddin.Project2013";
                            break;

                            case OfficeType.MicrosoftOutlook:
								officeAppName = "Outlook"; officeAddInName = "Fenbeto.OfficeAddin.Outlook2013";
							break;
                        }
                        // Example: Word gives Microsoft\Office\Word\AddIns, relative to the opened
                        // Software key, and the add-in name is appended below.
                        subkey = $"Microsoft\\Office\\{officeAppName}\\AddIns";

                    }
                    else
                    {
						officeAddInName = "Fenbeto.OfficeAddin.Visio2013";
						subkey = "Microsoft\\Visio\\AddIns";
					}

                    subkey = subkey + $"\\{officeAddInName}";

                    RegistryKey subKey = key.OpenSubKey(subkey, true);

					var directory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\');
					var manifest = "file:///" + directory + "\\" + officeAddInName + ".vsto|vstolocal";

					// A missing key, or one with no values, is written in full, with LoadBehavior
					// 3 and a manifest in the application's base directory.
					if (subKey == null || subKey.ValueCount <= 0)
                    {
                        subKey = key.CreateSubKey(subkey);

                        subKey.SetValue("FriendlyName", officeAddInName);
                        subKey.SetValue("Description", officeAddInName);
                        subKey.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
                        subKey.SetValue("Manifest", manifest);
                    }
                    else
                    {
                        var loadBehavior = 0;
                        var manifestValue = string.Empty;

                        // A missing or non-numeric LoadBehavior leaves loadBehavior at 0, so it is
                        // rewritten to 3 like any other value that is not 3.
                        int.TryParse(subKey.GetValue("LoadBehavior")?.ToString(), out loadBehavior);
                        manifestValue = subKey.GetValue("Manifest")?.ToString();

                        if (loadBehavior < 3 || loadBehavior > 3)
                        {
                            subKey.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
                        }

                        // A manifest is replaced only when one already exists and differs, such as
                        // after the base directory has changed. An existing key with no Manifest
                        // value is left without one.
                        if (manifestValue != null && manifestValue != manifest)
                        {
                            subKey.SetValue("Manifest", manifest);
                        }
                    }
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// The extension must include the leading dot. Unlisted extensions give Unknown, and no
        /// extension maps to MicrosoftOutlook.
        /// </summary>
        public static OfficeType GetOfficeTypeByExtension(string extension)
        {
            switch (extension.ToLower())
            {
                case ".doc":
                case ".docx":
                case ".rtf":
                    return OfficeType.MicrosoftWord;

                case ".ppt":
                case ".pptx":
                    return OfficeType.MicrosoftPowerPoint;

                case ".xls":
                case ".xlsx":
                    return OfficeType.MicrosoftExcel;

                case ".mpp":
                case ".mpt":
                    return OfficeType.MicrosoftProject;

                case ".vsdx":
                case ".vsd":
                case ".vsdm":
                case ".vssx":
                case ".vssm":
                case ".vstx":
                case ".vstm":
                    return OfficeType.MicrosoftVisio;

                default:
                    return OfficeType.Unknown;
            }
        }
    }
}
