/*
 * Wraps a Windows service that is found by name through System.ServiceProcess. The constructor
 * looks the service up once and stores in ServiceAvaibel whether it was found. When it was not
 * found, the stored controller is null. ServiceState then reports Stopped without touching the
 * controller, while the start, stop and restart methods hit the null inside their try blocks and
 * return false. Every action method swallows exceptions and returns a bool that only says whether
 * the request was issued.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using System.Threading;

namespace PelnoNex.Service
{
    public class NServiceController
    {
        public bool ServiceAvaibel { get; private set; }
        private readonly ServiceController service;
        private const int RestartTimeout = 10000; // 10 Seconds

        public ServiceControllerStatus ServiceState
        {
            get
            {
                // Refresh is called first because ServiceController keeps the status from its last
                // query.
                if (ServiceAvaibel) {
                    service.Refresh();
                    return service.Status;
                }
                return ServiceControllerStatus.Stopped;
            }
        }

        private bool TryGetService(string pServiceName, string computerName, out ServiceController pService)
        {
            // Matches on the exact ServiceName with a case-sensitive comparison. A null or empty
            // computer name searches the local machine. Where there is no service manager (Mono
            // does not implement GetServices), no service is found.
            try
            {
                pService =
                    (
                        string.IsNullOrEmpty(computerName)
                            ? ServiceController.GetServices()
                            : ServiceController.GetServices(computerName)
                    ).FirstOrDefault(serviceController => serviceController.ServiceName == pServiceName);
            }
            catch (NotImplementedException)
            {
                pService = null;
            }

            return pService != null;
        }

        public NServiceController(string serviceName, string computerName)
        {
            ServiceAvaibel = TryGetService(serviceName, computerName, out service);
        }

        public NServiceController(string serviceName)
        {
            ServiceAvaibel = TryGetService(serviceName, null, out service);
        }

        public bool StartService()
        {
            try {
                if (service.Status == ServiceControllerStatus.Stopped) {
                    // Start returns without waiting for Running, so true means only that a start
                    // was requested.
                    service.Start();
                    return true;
                }
            } catch (Exception) {
            }
            // Any state other than Stopped, including the pending states, gives false without
            // acting.
            return false;
        }

        public bool StopService()
        {
            try {
                if (service.Status == ServiceControllerStatus.Running) {
                    // Stop does not wait for Stopped either, so callers that need the final state
                    // must poll ServiceState.
                    service.Stop();
                    return true;
                }
            } catch (Exception) {
            }
            return false;
        }

        public bool RestartService()
        {
            try {
                // Only a Running service is restarted. A stopped service is not started and the
                // method returns false.
                if (service.Status == ServiceControllerStatus.Running) {
                    service.Stop();
                    var tt = 0;
                    // Polls every 100 ms, at most 100 times, which is about 10 seconds. If that
                    // runs out, it returns false and leaves the service stopping and not
                    // restarted.
                    while (service.Status != ServiceControllerStatus.Stopped) {
                        service.Refresh();
                        Thread.Sleep(100);
                        tt++;
                        if (tt >= 100) {
                            return false;
                        }
                    }
                    service.Start();
                    return true;
                }
                return false;
            } catch (Exception) {
                return false;
            }
        }
    }
}
