// Stand-in for the TWAIN Working Group's TWAINCSToolkit: one scanner, "Folder Scanner", whose pages are the
// image files of a folder (appSetting "TwainScannerFolder" or environment variable TWAIN_SCANNER_FOLDER),
// fed in name order to the host's ReportImage callback when the data source is enabled, as a device would.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using TWAINWorkingGroup;
using TWAINWorkingGroup.TWAIN;

namespace TWAINWorkingGroupToolkit
{
    public class TWAINCSToolkit
    {
        public enum STS { SUCCESS = 0, FAILURE = 1, BADCAP = 6 }

        public enum MSG { ENDXFER }

        public delegate void WriteOutputDelegate(string a_szText);
        public delegate MSG ReportImageDelegate(string a_szTag, string a_szDg, string a_szDat, string a_szMsg, STS a_sts, Bitmap a_bitmap, string a_szFile, string a_szTwimageinfo, byte[] a_abImage, int a_iImageOffset);
        public delegate void RunInUiThreadDelegate(object a_object, Action a_action);

        const string Identity = "0,1,0,ENGLISH_USA,USA,Folder Scanner,2,4,0x3,TWAIN Stand-in,Folder,Folder Scanner";

        readonly WriteOutputDelegate writeOutput;
        readonly ReportImageDelegate reportImage;
        bool enabled;

        // Current value of each capability the scanner supports: type, item type, value
        readonly Dictionary<CAP, string[]> caps = new Dictionary<CAP, string[]>
        {
            { CAP.CAP_XFERCOUNT, new[] { "TWON_ONEVALUE", "TWTY_INT16", "-1" } },
            { CAP.ICAP_PIXELTYPE, new[] { "TWON_ONEVALUE", "TWTY_UINT16", "2" } },
            { CAP.ICAP_XRESOLUTION, new[] { "TWON_ONEVALUE", "TWTY_FIX32", "200" } },
            { CAP.ICAP_YRESOLUTION, new[] { "TWON_ONEVALUE", "TWTY_FIX32", "200" } },
            { CAP.CAP_DUPLEXENABLED, new[] { "TWON_ONEVALUE", "TWTY_BOOL", "0" } },
        };

        public TWAINCSToolkit(IntPtr a_intptrHwnd, WriteOutputDelegate a_writeoutputdelegate, ReportImageDelegate a_reportimagedelegate,
            object a_messageFilter, string a_szManufacturer, string a_szProductFamily, string a_szProductName, int a_u16ProtocolMajor,
            int a_u16ProtocolMinor, string[] a_aszSupportedGroups, string a_szCountry, string a_szInfo, string a_szLanguage,
            int a_u16MajorNum, int a_u16MinorNum, bool a_blUseLegacyDSM, bool a_blUseCallbacks,
            RunInUiThreadDelegate a_runinuithreaddelegate, object a_objectRunInUiThread)
        {
            writeOutput = a_writeoutputdelegate;
            reportImage = a_reportimagedelegate;
        }

        public static string ScannerFolder => ConfigurationManager.AppSettings["TwainScannerFolder"] ?? Environment.GetEnvironmentVariable("TWAIN_SCANNER_FOLDER");

        // One identity (CSV) per data source
        public string[] GetDrivers(ref string a_szDefault)
        {
            a_szDefault = Identity;
            return new[] { Identity };
        }

        public static string[] CsvParse(string a_szCsv)
        {
            return a_szCsv.Split(',');
        }

        public STS Send(string a_szDg, string a_szDat, string a_szMsg, ref string a_szTwmemref, ref string a_szResult)
        {
            Log.Info(string.Join(" ", a_szDg, a_szDat, a_szMsg, a_szTwmemref));
            switch (a_szDat + " " + a_szMsg)
            {
                case "DAT_CAPABILITY MSG_GET":
                    string[] value;
                    if (!Enum.TryParse(a_szTwmemref, out CAP cap) || !caps.TryGetValue(cap, out value))
                        return STS.BADCAP;
                    a_szTwmemref = cap + "," + string.Join(",", value);
                    return STS.SUCCESS;
                case "DAT_CAPABILITY MSG_SET":
                    string[] parts = a_szTwmemref.Split(',');
                    if (parts.Length < 4 || !Enum.TryParse(parts[0], out cap) || !caps.ContainsKey(cap))
                        return STS.BADCAP;
                    caps[cap] = new[] { parts[1], parts[2], parts[3] };
                    return STS.SUCCESS;
                case "DAT_CUSTOMDSDATA MSG_GET":
                    a_szTwmemref = string.Join(";", caps.Select(x => x.Key + "," + string.Join(",", x.Value)));
                    return STS.SUCCESS;
                case "DAT_IDENTITY MSG_OPENDS":
                    return a_szTwmemref == Identity ? STS.SUCCESS : STS.FAILURE;
                case "DAT_USERINTERFACE MSG_ENABLEDS":
                    string folder = ScannerFolder;
                    if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                        return STS.FAILURE;
                    enabled = true;
                    new Thread(() => Feed(folder)) { IsBackground = true }.Start();
                    return STS.SUCCESS;
                case "DAT_USERINTERFACE MSG_DISABLEDS":
                    enabled = false;
                    return STS.SUCCESS;
            }
            return STS.FAILURE;
        }

        // Applies each capability line of a snapshot taken with DAT_CUSTOMDSDATA
        public void RestoreSnapshot(string a_szFile)
        {
            foreach (string line in a_szFile.Split(';'))
            {
                string capability = line, result = "";
                Send("DG_CONTROL", "DAT_CAPABILITY", "MSG_SET", ref capability, ref result);
            }
        }

        // The paper path: each page of the folder, then the end of the batch (no bitmap)
        void Feed(string folder)
        {
            int count = int.Parse(caps[CAP.CAP_XFERCOUNT][2]);
            var files = Directory.GetFiles(folder).Where(f => Path.GetExtension(f).ToLower() is ".tif" or ".tiff" or ".png" or ".jpg" or ".bmp").OrderBy(f => f);
            foreach (string file in count < 0 ? files : files.Take(count))
            {
                if (!enabled)
                    break;
                writeOutput?.Invoke("scanning " + file);
                Bitmap page;
                using (var image = Image.FromFile(file))
                    page = new Bitmap(image);
                reportImage("ScanCallback: 001", "DG_IMAGE", "DAT_IMAGENATIVEXFER", "MSG_GET", STS.SUCCESS, page, null, null, null, 0);
            }
            reportImage("ScanCallback: 002", "DG_IMAGE", "DAT_IMAGENATIVEXFER", "MSG_GET", STS.SUCCESS, null, null, null, null, 0);
        }
    }
}
