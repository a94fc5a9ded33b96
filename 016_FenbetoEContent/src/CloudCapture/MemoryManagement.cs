/*
 * Lets the process release memory on demand: `FlushMemory` forces a full garbage collection and
 * runs pending finalizers. It then calls Win32 `SetProcessWorkingSetSize` with -1 for both limits,
 * which asks Windows to trim the working set. Its return value is ignored.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Fenbeto.EContent.CloudCapture
{
    public class MemoryManagement
    {
        [DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize", CharSet = CharSet.Ansi, ExactSpelling = true,
             SetLastError = true)]
        private static extern int SetProcessWorkingSetSize(IntPtr process, int minimumWorkingSetSize,
            int maximumWorkingSetSize);
        public static void FlushMemory()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, -1, -1);
        }
    }

}
