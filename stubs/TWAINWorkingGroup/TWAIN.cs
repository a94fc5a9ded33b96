// Stand-in for the TWAIN Working Group's TWAIN (TWAINCS) library: the capability ids, status values and log
// folder that the capture part uses.
using System;
using System.IO;

namespace TWAINWorkingGroup
{
    public static class Log
    {
        public static string LogFolderPath { get; set; }

        internal static void Info(string text)
        {
            if (!string.IsNullOrEmpty(LogFolderPath))
                File.AppendAllText(Path.Combine(LogFolderPath, "twain.log"), DateTime.Now.ToString("s") + " " + text + Environment.NewLine);
        }
    }
}

namespace TWAINWorkingGroup.TWAIN
{
    // Capability ids (numbers of the TWAIN specification)
    public enum CAP : ushort
    {
        CAP_XFERCOUNT = 0x0001,
        ICAP_COMPRESSION = 0x0100,
        ICAP_PIXELTYPE = 0x0101,
        CAP_DUPLEX = 0x1012,
        CAP_DUPLEXENABLED = 0x1013,
        ICAP_AUTOBRIGHT = 0x1100,
        ICAP_BRIGHTNESS = 0x1101,
        ICAP_CONTRAST = 0x1103,
        ICAP_IMAGEFILEFORMAT = 0x110C,
        ICAP_ORIENTATION = 0x1110,
        ICAP_ROTATION = 0x1114,
        ICAP_XRESOLUTION = 0x1118,
        ICAP_YRESOLUTION = 0x1119,
        ICAP_SUPPORTEDSIZES = 0x1122
    }

    // Status and return codes, in the type that TWAINCSToolkit.Send returns
    public static class STS
    {
        public const TWAINWorkingGroupToolkit.TWAINCSToolkit.STS SUCCESS = TWAINWorkingGroupToolkit.TWAINCSToolkit.STS.SUCCESS;
    }

    public static class TWRC
    {
        public const TWAINWorkingGroupToolkit.TWAINCSToolkit.STS SUCCESS = TWAINWorkingGroupToolkit.TWAINCSToolkit.STS.SUCCESS;
    }
}
