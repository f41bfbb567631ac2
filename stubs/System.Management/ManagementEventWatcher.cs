// Stand-in for WMI (System.Management). Under Mono the real WqlEventQuery constructor throws and
// ManagementEventWatcher's finalizer ends the process. This keeps the members that
// OBDDataConnection calls; it watches nothing and raises no device-change events.
using System;

namespace System.Management
{
    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class EventArrivedEventArgs : EventArgs
    {
    }

    public class WqlEventQuery
    {
        public WqlEventQuery(string queryOrEventClassName)
        {
        }
    }

    public class ManagementEventWatcher
    {
        public event EventArrivedEventHandler EventArrived;

        public WqlEventQuery Query { get; set; }

        public void Start()
        {
        }

        public void Stop()
        {
        }
    }
}
