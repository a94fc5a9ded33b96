/*
 * Kills every running process whose name matches a command-line argument.
 */
using System.Diagnostics;

namespace StopProcess
{
    class Program
    {
        static void Main(string[] args)
        {
            // An empty argument list kills nothing.
            foreach (var i in args)
            foreach (var proc in Process.GetProcessesByName(i))
            {
                proc.Kill();
            }
        }
    }
}
