/*
 * Watches for a named process on a background thread and raises ProcessHasStarted when an instance
 * appears and ProcessHasExited when that instance ends, then starts waiting again. StartMonitor
 * stores the name, clears the stop flag and launches the thread. StopMonitor only sets a volatile
 * flag, which the outer loop checks after an exit, so a cycle already in progress runs to the end
 * first. Both events carry the process name in a ProcessMonitorEventArgs.
 */
using System;
using System.Threading;
using System.Diagnostics;

namespace GALSAREN_Service
{
    class ProcessMonitor
    {
        public event EventHandler<ProcessMonitorEventArgs<String>> ProcessHasStarted;
        public event EventHandler<ProcessMonitorEventArgs<String>> ProcessHasExited;
        private String processName = String.Empty;
        /// <summary>
        /// Set on the caller's thread and read on the monitor thread; volatile makes the loop see
        /// the new value without locking.
        /// </summary>
        private volatile bool stopMonitor = false;

        public ProcessMonitor()
        {
            // An empty handler on each event keeps both events non-null, so Monitor_Thread can
            // raise them without a null check.
            ProcessHasStarted += new EventHandler<ProcessMonitorEventArgs<String>>(this.Event_Dummy);
            ProcessHasExited += new EventHandler<ProcessMonitorEventArgs<String>>(this.Event_Dummy);
        }

        private void Event_Dummy(Object sender, EventArgs e) { }

        /// <summary>
        /// start monitoring the desired process
        /// </summary>
        /// <param name="ProcessName"></param>
        public void StartMonitor(String ProcessName)
        {
            processName = ProcessName;
            stopMonitor = false;

            Thread thrMonitor = new Thread(Monitor_Thread);
            thrMonitor.IsBackground = true;
            thrMonitor.SetApartmentState(ApartmentState.MTA);
            thrMonitor.Start();
        }

        /// <summary>
        /// stop monitoring the process.
        /// if already started, stopping monitor makes a second 
        /// monitor cycle needless.
        /// </summary>
        public void StopMonitor()
        {
            stopMonitor = true;
        }

        private void Monitor_Thread()
        {
            while (!stopMonitor)
            {
                Process[] p = Process.GetProcessesByName(processName);

                // wait for the process to start
                while (p.Length == 0)
                {
                    p = Process.GetProcessesByName(processName);
                    // Joining the current thread with a timeout acts as a one-second sleep between
                    // polls.
                    Thread.CurrentThread.Join(1000);
                }

                this.ProcessHasStarted(this, new ProcessMonitorEventArgs<String>(this.processName));
                // Only the first matching instance is waited on; the other instances in the array
                // are just disposed once it exits.
                p[0].WaitForExit();
                this.ProcessHasExited(this, new ProcessMonitorEventArgs<String>(this.processName));
                foreach (Process process in p) process.Dispose();
            }
        }
        
    }

    public class ProcessMonitorEventArgs<T> : EventArgs
    {
        private T m_value;

        public ProcessMonitorEventArgs(T value)
        {
            m_value = value;
        }

        public T Value { get { return m_value; } }
    }
}
