using System;
using System.Linq;
using System.ServiceProcess;
using System.Management;
using System.Threading;

namespace Valtedor.Utils
{
    public static class WindowsServiceUtils
    {
        public static ServiceController GetService(string serviceName)
        {
            // The name match is exact and case-sensitive. Returns null when no service has this
            // name.
            return ServiceController.GetServices().FirstOrDefault(b => b.ServiceName == serviceName);
        }

        public static bool IsServiceRunning(string serviceName)
        {
            ServiceController service = GetService(serviceName);

            if (service == null)
                return false;

            // Pending states are polled once a second until the service settles on Stopped, Running
            // or Paused. There is no timeout, so a service stuck pending blocks this call.
            while ((service.Status != ServiceControllerStatus.Stopped) && (service.Status != ServiceControllerStatus.Running) && (service.Status != ServiceControllerStatus.Paused))
            {
                Thread.Sleep(1000);
                service.Refresh();
            }

            return service.Status == ServiceControllerStatus.Running;
        }

        public static void StartService(string serviceName)
        {
            ServiceController service = GetService(serviceName);

            if (service == null)
                return;

            service.Start();

            // Start returns before the service is up. The loop only waits until the status leaves
            // Stopped, so it can return during StartPending.
            while (service.Status == ServiceControllerStatus.Stopped)
            {
                Thread.Sleep(1000);
                service.Refresh();
            }
        }

        public static void StopService(string serviceName)
        {
            // IsServiceRunning first waits out any pending state, so Stop is only called on a
            // service that has settled on Running or Paused.
            if (!IsServiceRunning(serviceName) && GetService(serviceName)?.Status != ServiceControllerStatus.Paused)
                return;

            ServiceController service = GetService(serviceName);

            if (service == null)
                return;

            service.Stop();

            // The loop only waits until the status leaves Running, so it can return during
            // StopPending.
            while (service.Status == ServiceControllerStatus.Running) 
            {
                Thread.Sleep(1000);
                service.Refresh();
            }
        }

        public static string GetServiceExePath(string serviceName)
        {
            ManagementObjectSearcher mos = new ManagementObjectSearcher("SELECT * FROM Win32_Service");

            // Unlike GetService, the name match here ignores case. Null when no service has this
            // name.
            return mos.Get().Cast<ManagementBaseObject>()
                          .FirstOrDefault(mbo => mbo.GetPropertyValue("Name").ToString().Equals(serviceName, StringComparison.InvariantCultureIgnoreCase))
                          ?.GetPropertyValue("PathName").ToString();
        }
    }
}
