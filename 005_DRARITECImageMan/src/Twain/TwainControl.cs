using System;
using System.ComponentModel;
using System.IO;

namespace DRARITEC.ImageMan.Twain
{
    public enum PixelTypes
    {
        BlackWhite,
        Gray8,
        RGB8,
        RGB24
    }

    // The scanner component's host-side settings: its registration key and a log file
    public class TwainControl : Component
    {
        public string RegistrationKey { get; set; }

        public void InitializeLogging(string logFile)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(logFile)));
            File.AppendAllText(logFile, DateTime.Now.ToString("s") + " TwainControl logging started" + Environment.NewLine);
        }
    }
}
