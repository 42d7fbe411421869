/*
 * Reports a service name with its step: Starting or Stopping before the action, Success once the
 * wanted state is reached.
 */
using System;

namespace backup_database
{
    public class ServiceStatusEventArgs: EventArgs
    {
        public string ServiceName { get; set; }
        public ServiceStatus Status { get; set; }

        public ServiceStatusEventArgs(string pServiceName, ServiceStatus pStatus)
        {
            ServiceName = pServiceName;
            Status = pStatus;
        }

        public enum ServiceStatus
        {
            Starting = 1,
            Stopping = 2,
            Success = 3,
            Failed = 4
        }
    }
}
