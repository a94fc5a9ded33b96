/*
 * Starts, stops and queries a Windows service by name through ServiceController and turns each
 * failure into a return value instead of an exception. Start and stop block until the requested
 * state is reached or the timeout passes. They show an error box and return false when either the
 * command or the wait fails.
 */
using System;
using System.ServiceProcess;
using System.Windows.Forms;

namespace Fenbeto.EContent.Integration.Helper
{
    class WindowsServiceHelper
    {
        public static bool StartService(string serviceName, int timeoutMilliseconds)
        {
            ServiceController service = new ServiceController(serviceName);
            bool retorno = false;
            try
            {
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);
                service.Start();
                // WaitForStatus throws if the timeout passes first, so a slow service ends in the
                // catch and returns false even if it starts later. A value of 30000 means 30
                // seconds.
                service.WaitForStatus(ServiceControllerStatus.Running, timeout);
                retorno = true;
            }
            catch
            {
                MessageBox.Show("Não foi possivel iniciar o serviço (" + serviceName + ")",
                "Zeev Docs",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
            }

            return retorno;
        }

        public static bool StopService(string serviceName, int timeoutMilliseconds)
        {
            ServiceController service = new ServiceController(serviceName);
            bool retorno = false;
            try
            {
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);
                service.Stop();
                service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                retorno = true;
            }
            catch 
            {
                MessageBox.Show("Não foi possivel parar o serviço (" + serviceName + ")",
                "Zeev Docs",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
            }

            return retorno;
        }

        public static string CheckStatus(string serviceName)
        {
            ServiceController service = new ServiceController(serviceName);
            string retorno = string.Empty;
            try
            {
                // Gives the status name, such as Running; an unknown service or a failed query
                // leaves the empty string.
                retorno = service.Status.ToString();
            }
            catch (Exception)
            {
            }

            return retorno;
        }
    }
}
