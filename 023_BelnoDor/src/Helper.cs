using System.IO;

namespace BelnoDor
{
    class Helper
    {
        public static bool IsFileLocked (string fileName)
        {
            FileStream stream = null;
            try
            {
                stream = new FileInfo(fileName).Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
            return false;
        }
    }
}
