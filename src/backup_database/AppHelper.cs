/*
 * Starts or stops a Windows service by name and raises ServiceStatusUpdate before acting and again
 * once the wanted state is reached, always with a null sender. Each call opens its own
 * ServiceController, acts only when the service sits in the opposite steady state, and blocks the
 * calling thread until the change happens or the timeout passes.
 */
using System;
using System.ServiceProcess;
using System.Windows.Forms;

namespace backup_database
{
    internal static class AppHelper
    {
        /// <summary>
        /// Static, so one subscriber list is shared by every caller of both methods.
        /// </summary>
        public static event EventHandler<ServiceStatusEventArgs> ServiceStatusUpdate;
        
        public static void StartService(string pServiceName, int timeoutInSeconds = 180)
        {
            using (ServiceController control = new ServiceController())
            {
                control.ServiceName = pServiceName;

                // A service in any other state, such as Running or StartPending, is left alone and
                // no event is raised.
                if(control.Status == ServiceControllerStatus.Stopped)
                {
                    if (ServiceStatusUpdate != null)
                        ServiceStatusUpdate(null, new ServiceStatusEventArgs(pServiceName, ServiceStatusEventArgs.ServiceStatus.Starting));

                    control.Start();
                    // WaitForStatus throws System.ServiceProcess.TimeoutException if the timeout
                    // passes first, so Success is then never raised; the default builds new
                    // TimeSpan(0, 0, 180).
                    control.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, timeoutInSeconds));

                    if (control.Status == ServiceControllerStatus.Running)
                        if (ServiceStatusUpdate != null)
                            ServiceStatusUpdate(null, new ServiceStatusEventArgs(pServiceName, ServiceStatusEventArgs.ServiceStatus.Success));

                }
            }
        }

        public static void StopService(string pServiceName, int timeoutInSeconds = 180)
        {
            using (ServiceController control = new ServiceController())
            {
                control.ServiceName = pServiceName;

                // Only a Running service is stopped; paused, pending or stopped services pass
                // through with no event.
                if (control.Status == ServiceControllerStatus.Running)
                {
                    if (ServiceStatusUpdate != null)
                        ServiceStatusUpdate(null, new ServiceStatusEventArgs(pServiceName, ServiceStatusEventArgs.ServiceStatus.Stopping));

                    control.Stop();
                    control.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, timeoutInSeconds));

                    if (control.Status == ServiceControllerStatus.Stopped)
                        if (ServiceStatusUpdate != null)
                            ServiceStatusUpdate(null, new ServiceStatusEventArgs(pServiceName, ServiceStatusEventArgs.ServiceStatus.Success));

                }
            }
        }

    }
}
