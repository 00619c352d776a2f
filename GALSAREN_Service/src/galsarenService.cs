/*
 * Runs the service's main loop. It keeps a remoting client connected to a local remoting server,
 * queues commands arriving from the remote side and runs one of them per pass, checks for updates
 * hourly or when a UDP broadcast asks for it, and signals the separate server program through
 * event log entries with fixed event IDs. StartService blocks in this loop, sleeping about a
 * second per pass, until StopService sets the shutdown flag, and then tears down remoting. Update
 * state is kept in the registry through Settings, so the next start can judge whether an
 * interrupted install finished. Log lines are queued in memory and appended to a file by a
 * background thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceProcess;
using GALSAREN_Service;
using System.Configuration.Install;
using System.IO;
using System.Threading;
using System.Net.Sockets;
using Microsoft.Win32;
using GALSAREN_Service_Remoting;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Activation;
using System.Runtime.Remoting.Lifetime;

namespace GALSAREN_Service
{
    /// <summary>
    /// Deriving from MarshalByRefObject means remoting passes instances by reference instead of
    /// copying them.
    /// </summary>
    class galsarenService : MarshalByRefObject
    {
        public readonly String AppVersion = "v1.6.5";

        // remoting
        private RemoteServer server = new RemoteServer();
        private RemoteClient client = new RemoteClient("GALSAREN_SERVICE");
        private DateTime remoteKeepAliveLastPing = DateTime.Now;
        /// <summary>
        /// A KEEP_ALIVE goes out on the first pass after more than 5 seconds since the last one;
        /// with one-second passes that is about every 6 seconds.
        /// </summary>
        private static readonly TimeSpan remoteKeepAliveInterval = TimeSpan.FromSeconds(5.0);
        /// <summary>
        /// Filled by client_MessageReceived on the remoting callback thread and drained one entry
        /// per pass by the main loop; additions and removals lock the list.
        /// </summary>
        private List<String> remoteCommands = new List<String>(); // array for store and handle remote commands

        // service stopping
        private Boolean shutDownService = false;

        // auto update vars
        private AutoUpdate autoUpdate = new AutoUpdate();
        /// <summary>
        /// One hour: with auto-update on and no check forced, a new check starts once this much
        /// time has passed since autoUpdateLastCheck and no download is running.
        /// </summary>
        private readonly TimeSpan autoUpdateIntervall = new TimeSpan(1, 0, 0);
        /// <summary>
        /// Starts at the current time, so the first scheduled check comes an hour after startup
        /// unless a UDP broadcast forces one earlier.
        /// </summary>
        private DateTime autoUpdateLastCheck = DateTime.Now;
        /// <summary>
        /// True while a download is in progress. It blocks scheduled checks but not forced ones;
        /// the download-complete and download-error handlers clear it.
        /// </summary>
        private bool autoUpdateIsRunning = false;
        /// <summary>
        /// Makes installUpdate act only once. Only the install-error handler clears it, so after a
        /// request with no error reported, later ServerExit commands send no new request.
        /// </summary>
        private bool autoUpdateInstallIsRunning = false;
        private bool autoUpdateCheckNow = false;
        /// <summary>
        /// Captured when a download starts, so the download-complete handler can record which
        /// version the file belongs to.
        /// </summary>
        private String currentUpdateVersion = String.Empty;

        // galsaren starting

        private DateTime lastMCCstart = DateTime.Now - TimeSpan.FromHours(1);
        /// <summary>
        /// startGALSAREN drops requests that come within 10 seconds of the previous one;
        /// lastMCCstart starts an hour back so the first request passes.
        /// </summary>
        private TimeSpan timeBetweenMCCstarts = TimeSpan.FromSeconds(10);

        // udp listener
        private UDPListener udp;

        // program namespace
        private static readonly String AppNamespace = "GALSAREN_Service";

        // program data folder
        private static readonly String AppData =
            System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            AppNamespace);

        // mc window component
        private const String MC_WindowStr = "Windows Media Center";
        private const String MC_Classname = "eHome Render Window";
        private const String MC_ExeStr    = "ehshell.exe";

        // galsaren process
        private const String GALSAREN_ExeStr     = @"GALSAREN Server.exe";
        /// <summary>
        /// Process lookups use the name without the .exe extension, which is why this differs from
        /// GALSAREN_ExeStr.
        /// </summary>
        private const String GALSAREN_ProcessName = @"GALSAREN Server";

        /// logging
        private Boolean logEnabled = true;
        /// <summary>
        /// Starts at Error, so only error entries would be queued; startLog raises it to
        /// Information because getLogLevel returns true.
        /// </summary>
        private EventLogEntryType logLevel = EventLogEntryType.Error;
        private string logPath = String.Empty;

        //write log on demand
        private List<String> logList = new List<String>();
        private Thread logThread;


        /// <summary>
        /// Only sets the flag; the loop in StartService sees it after its current pass, which can
        /// take longer than a second if a command is waiting, and then stops remoting.
        /// </summary>
        public void StopService()
        {
            log("stopping service", EventLogEntryType.Information);
            shutDownService = true;
        }

        /// <summary>
        /// start the monitors
        /// </summary>
        public void StartService()
        {

            // The data folder must exist before startLog builds the log path in it and before
            // updates are downloaded into it.
            if (!Directory.Exists(AppData))
                Directory.CreateDirectory(AppData);

            // start logging
            startLog();

            log("starting service " + AppVersion, EventLogEntryType.Information);
            log("proxy server: " + Settings.getProxy(), EventLogEntryType.Information);
            log("auto update enabled: " + Settings.getAutoUpdate().ToString(), EventLogEntryType.Information);
            // start service remoting and connect to remoting server
            startRemoting();

            // start udp listener
            startUDPlistener();

            // set the proxy server
            autoUpdate.SetProxyServer(Settings.getProxy());

            // The handlers are attached before the loop can start a download, so no completion or
            // error event is missed.
            autoUpdate.UpdateDownloaded += new AutoUpdate.OnUpdateDownloadedEventHandler(autoUpdate_UpdateDownloaded);
            autoUpdate.UpdateInstalled += new AutoUpdate.OnUpdateInstalledEventHandler(autoUpdate_UpdateInstalled);
            autoUpdate.UpdateDownloadError += new AutoUpdate.OnUpdateDownloadErrorEventHandler(autoUpdate_UpdateDownloadError);
            autoUpdate.UpdateInstallError += new AutoUpdate.OnUpdateInstallErrorEventHandler(autoUpdate_UpdateInstallError);
            autoUpdate.UpdateLog += new AutoUpdate.OnLogEventHandler(autoUpdate_UpdateLog);

            // If an install was started before the last stop, the result is judged here. When the
            // server version now equals the recorded update version and no add-in is installed,
            // the action and flag are reset and a server start is requested; with an add-in
            // present nothing is reset here. A version mismatch counts as one more failed install.
            if (Settings.getUpdateInstallingStarted())
            {
                if (Settings.getServerVersion() == Settings.getAvailableUpdateVersion())
                {
                    if (!Settings.isAddinInstalled())
                    {
                        Settings.setUpdateActions(Settings.UPDATEACTION_NONE);
                        Settings.setUpdateInstallingStarted(false);
                        startGALSAREN();
                    }
                }
                else
                {
                    Settings.setUpdateErrorCounter(Settings.getUpdateErrorCounter() + 1);
                }
            }

            // reset available update version
            Settings.setAvailableUpdateVersion(String.Empty);

            // reset update path
            Settings.setAvailableUpdatePath(String.Empty);

            // set service running flag
            shutDownService = false;

            // loop to check for events
            while (!shutDownService)
            {

                // Checked on every pass, so an add-in install action written to the registry is
                // handled within about a second: ehmsas processes are killed first, then the
                // action and install flag are cleared and a server start is requested.
                if (Settings.getUpdateActions() == Settings.UPDATEACTION_INSTALL_ADDIN)
                {
                    // first try to kill ehmsas.exe
                    killMSAS();

                    Settings.setUpdateActions(Settings.UPDATEACTION_NONE);
                    Settings.setUpdateInstallingStarted(false);
                    startGALSAREN();

                }

                // Above 3 recorded failures, no update checks run and this message is logged again
                // on every pass; doCommand likewise requires fewer than 4 before offering or
                // installing.
                if (Settings.getUpdateErrorCounter() > 3)
                {
                    log("to many bad installations! please manually update the software.", EventLogEntryType.Information);
                }
                else
                {

                    // && binds tighter than ||, so a check runs when auto-update is on, a server
                    // version is known, and either a check is forced or no download is running and
                    // the hour has passed. Example: last check at 10:00 with no download running;
                    // the first pass after 11:00 starts a check.
                    if (Settings.getAutoUpdate() && Settings.getServerVersion() != String.Empty && (autoUpdateCheckNow || !autoUpdateIsRunning && autoUpdateLastCheck + autoUpdateIntervall < DateTime.Now))
                    {
                        // autoUpdate is enabled , check and start download if available
                        log("checking for update...", EventLogEntryType.Information);
                        if (autoUpdate.UpdateAvailable(Settings.getServerVersion()))
                        {
                            String newVersion = autoUpdate.UpdateVersion();
                            log("update available: " + newVersion, EventLogEntryType.Information); // update available
                            // A version already recorded as downloaded is not fetched again; the
                            // remote side is just told an update is available.
                            if (newVersion != Settings.getAvailableUpdateVersion()) // version not downloaded already
                            {
                                currentUpdateVersion = newVersion;
                                // DownloadUpdate's result becomes the running flag, so a download
                                // that does not start leaves scheduled checks unblocked.
                                autoUpdateIsRunning = autoUpdate.DownloadUpdate(AppData);
                                if (autoUpdateIsRunning)
                                    log("start downloading update...", EventLogEntryType.Information);
                            }
                            else
                            {
                                log("update is already downloaded", EventLogEntryType.Information);
                                client.Send(Cmd.UpdateAvailable);
                                autoUpdateIsRunning = false;
                            }
                        }
                        else
                        {
                            log("GALSAREN is up to date", EventLogEntryType.Information);
                            currentUpdateVersion = String.Empty;
                            Settings.setAvailableUpdateVersion(String.Empty);
                            autoUpdateIsRunning = false;
                        }

                        // The timestamp and forced flag are reset after each completed check, so
                        // the next scheduled check waits another hour.
                        autoUpdateLastCheck = DateTime.Now;
                        autoUpdateCheckNow = false;
                    }
                }

                // process stored remote commands
                if (remoteCommands.Count > 0)
                {
                    // Only the head of the queue runs per pass and is removed after doCommand
                    // returns; if it throws, the command stays at the head and runs again on the
                    // next pass.
                    try
                    {
                        doCommand(remoteCommands[0]);

                        try
                        {
                            lock (remoteCommands) remoteCommands.RemoveAt(0);
                        }
                        catch { }
                    }
                    catch { }
                }

                // remote keep alive ping
                if (remoteKeepAliveLastPing + remoteKeepAliveInterval < DateTime.Now)
                {
                    remoteKeepAliveLastPing = DateTime.Now;
                    if (client != null)
                        client.Send("KEEP_ALIVE");
                }

                // sleep for a second
                Thread.CurrentThread.Join(1000);
            }

            // clean service remoting
            stopRemoting();
        }

        #region service remoting

        /// <summary>
        /// Client handlers are attached only after the server starts, and stopRemoting detaches
        /// them, so the error handlers can call stopRemoting and then startRemoting without
        /// doubling subscriptions. Removing a new delegate instance works because delegates compare
        /// equal by target and method.
        /// </summary>
        private void startRemoting()
        {
            // the remoting server
            server.Error += new RemoteServer.OnErrorEventHandler(server_Error);

            // start server
            server.StartServer();

            // connect service to server
            if (server.IsStarted)
            {
                log("remoting server started. connecting service to server...", EventLogEntryType.Information);

                client.MessageReceived += new RemoteClient.OnMessageEventHandler(client_MessageReceived);
                client.Error += new RemoteClient.OnErrorEventHandler(client_Error);
                client.Connect(); // connect to remoting server

                if (client.IsConnected) // connection to server established
                {
                    log("service is connected to remoting server", EventLogEntryType.Information);
                }
                else // error connecting to server
                {
                    log("error connecting service to remoting server", EventLogEntryType.Error);
                }
            }
            else
            {
                log("error starting remoting server", EventLogEntryType.Error);
            }
        }

        private void stopRemoting()
        {

            log("stopping remoting...", EventLogEntryType.Information);
            // The client disconnects and detaches its handlers before the server stops; then both
            // are cleaned and any queued commands are dropped.
            client.Disconnect();
            client.MessageReceived -= new RemoteClient.OnMessageEventHandler(client_MessageReceived);
            client.Error -= new RemoteClient.OnErrorEventHandler(client_Error);

            server.StopServer();
            server.Error -= new RemoteServer.OnErrorEventHandler(server_Error);

            client.Clean();
            server.Clean();

            lock (remoteCommands) remoteCommands.Clear();

            log("remoting stopped", EventLogEntryType.Information);
        }

        /// <summary>
        /// An error on either the server or the client restarts the whole remoting setup, not just
        /// the failing side.
        /// </summary>
        private void server_Error(Object sender, MessageEventArgs e)
        {
            log("remoting server error: " + e.Message, EventLogEntryType.Error);

            stopRemoting();
            startRemoting();
        }

        private void client_MessageReceived(Object sender, MessageEventArgs e)
        {
            // Settings messages, which contain the port, password and internet flag, are logged
            // only as a fixed note; every message, settings included, is queued.
            if (e.Message != null && e.Message.StartsWith(Cmd.Settings))
                log("server: settings received", EventLogEntryType.Information);
            else
                log("server: " + e.Message, EventLogEntryType.Information);

            // store command in stack
            lock (remoteCommands) remoteCommands.Add(e.Message);
        }

        private void client_Error(Object sender, MessageEventArgs e)
        {
            log("remoting client error: " + e.Message, EventLogEntryType.Error);

            stopRemoting();
            startRemoting();
        }

        /// <summary>
        /// Dispatches on the command prefix; for commands with a payload, Substring(1) takes the
        /// payload to start after the first character. Any exception, such as a missing field or
        /// bad boolean, is logged and swallowed, so the command is still removed from the queue.
        /// </summary>
        private void doCommand(String cmd)
        {
            try
            {
                // Hello from GALSAREN
                if (cmd.StartsWith(Cmd.HelloService))
                {
                    client.Send(Cmd.HelloService);

                    // Replies to the hello and also announces the update when a downloaded update
                    // is recorded and fewer than 4 installs have failed.
                    if (Settings.IsUpdatePending() && Settings.getUpdateErrorCounter() < 4)
                        client.Send(Cmd.UpdateAvailable);
                }
                // server exit, install pending update
                else if (cmd.StartsWith(Cmd.ServerExit))
                {

                    // Polls for the server process once per second for up to 60 seconds before
                    // requesting the install; on timeout it returns and the update stays recorded
                    // as pending.
                    if (Settings.IsUpdatePending() && Settings.getUpdateErrorCounter() < 4)
                    {
                        // try to kill GALSAREN process...
                        int waitTime = 60; // seconds , max wait time to wait for stopping GALSAREN
                        int waitCycles = 0;
                        Process[] process = Process.GetProcessesByName(GALSAREN_ProcessName);
                        while (process.Length > 0)
                        {
                            log("GALSAREN server is running. waiting for exit...", EventLogEntryType.Warning);

                            process = Process.GetProcessesByName(GALSAREN_ProcessName);

                            Thread.CurrentThread.Join(1000);

                            waitCycles++;
                            if (waitCycles == waitTime)
                            {
                                log("GALSAREN Server doesn't exit. aborting install of pending update.", EventLogEntryType.Error);
                                return;
                            }
                        }

                        log("GALSAREN server isn't running.", EventLogEntryType.Information);

                        installUpdate();
                    }
                }
                else if (cmd.StartsWith(Cmd.Settings))
                {
                    cmd = cmd.Substring(1);
                    // The payload must hold at least three fields in order: port, password and the
                    // internet flag. Convert.ToBoolean accepts True or False text, ignoring case;
                    // other text or fewer fields throws, and nothing after the failing step is
                    // stored.
                    String[] arr = cmd.Split(Cmd.FieldDelemiter.ToCharArray());
                    String port = arr[0];
                    String pwd = arr[1];
                    Boolean allowInternet = Convert.ToBoolean(arr[2]);

                    Settings.setPort(port);
                    Settings.setPwd(pwd);
                    Settings.setAllowInternet(allowInternet);
                }
                else if (cmd.StartsWith(Cmd.AutoUpdate))
                {
                    // The rest of the command must parse as True or False, or the exception is
                    // logged and the setting stays as it was.
                    Settings.setAutoUpdate(Convert.ToBoolean(cmd.Substring(1)));
                }
                else if (cmd.StartsWith(Cmd.Proxy))
                {
                    String proxy = cmd.Substring(1);
                    // The literal #NONE# means no proxy and is stored as an empty string; the
                    // updater is then reconfigured from the stored value.
                    if (proxy == "#NONE#")
                        Settings.setProxy(String.Empty);
                    else
                        Settings.setProxy(proxy);
                    autoUpdate.SetProxyServer(Settings.getProxy());
                }
                else if (cmd.StartsWith(Cmd.ConfigureFirewall))
                {
                    cmd = cmd.Substring(1);
                    // The payload is two fields separated by '|', passed to
                    // NetHelp.ConfigureWindowsAdvFirewall; the result goes back as
                    // ConfigureFirewallOk or ConfigureFirewallError.
                    String[] arr = cmd.Split("|".ToCharArray());

                    if (NetHelp.ConfigureWindowsAdvFirewall(arr[0], arr[1]))
                        client.Send(Cmd.ConfigureFirewallOk);
                    else
                        client.Send(Cmd.ConfigureFirewallError);
                }
            }
            catch (Exception e)
            {
                log(e, EventLogEntryType.Error);
            }
        }

        #endregion

        #region autoUpdate

        /// <summary>
        /// Success needs a non-empty path to an existing file. The path and the version captured
        /// when the download started are then saved, which makes IsUpdatePending true, and the
        /// remote side is told. Otherwise both are cleared. Either way scheduled checks resume.
        /// </summary>
        private void autoUpdate_UpdateDownloaded(Object sender, AutoUpdate.DownloadEventArgs e)
        {
            if (e.Path != String.Empty && System.IO.File.Exists(e.Path))
            {
                log("update downloaded and extracted: " + e.Path, EventLogEntryType.Information);

                Settings.setAvailableUpdatePath(e.Path);
                Settings.setAvailableUpdateVersion(currentUpdateVersion);
                client.Send(Cmd.UpdateAvailable);
            }
            else
            {
                log("error downloading and extracting update", EventLogEntryType.Error);
                Settings.setAvailableUpdatePath(String.Empty);
                Settings.setAvailableUpdateVersion(String.Empty);
            }

            autoUpdateIsRunning = false;
        }

        // this handler is called when an update error occured
        private void autoUpdate_UpdateDownloadError(Object sender, EventArgs e)
        {
            log("error downloading update", EventLogEntryType.Error);
            Settings.setAvailableUpdatePath(String.Empty);
            Settings.setAvailableUpdateVersion(String.Empty);
            currentUpdateVersion = String.Empty;
            autoUpdateIsRunning = false;
        }

        /// <summary>
        /// The install-started flag is written before the request is sent, so a restart during the
        /// install is recognised at startup. With an add-in installed, startUpdate(false) sends
        /// event ID 2; otherwise startUpdate(true) sends ID 3.
        /// </summary>
        private void installUpdate()
        {
            if (!autoUpdateInstallIsRunning)
            {
                autoUpdateInstallIsRunning = true;
                Settings.setUpdateInstallingStarted(true);
                if (Settings.isAddinInstalled())
                {
                    startUpdate(false);
                }
                else
                {
                    startUpdate(true);
                }
            }
        }

        private void autoUpdate_UpdateInstalled(Object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Each reported failure adds one to the persisted counter; at 4 the service stops offering
        /// and installing updates and at above 3 stops checking. Clearing the running flag lets a
        /// later ServerExit request another install.
        /// </summary>
        private void autoUpdate_UpdateInstallError(Object sender, EventArgs e)
        {
            log("error installing update", EventLogEntryType.Error);
            Settings.setUpdateErrorCounter(Settings.getUpdateErrorCounter() + 1);
            autoUpdateInstallIsRunning = false;
        }

        private void autoUpdate_UpdateLog(Object sender, AutoUpdate.LogEventArgs e)
        {
            // Updater messages are logged at Error level, so they pass the filter at either log
            // level.
            log(e.Text, EventLogEntryType.Error);
        }

        #endregion

        #region event triggering

        /// <summary>
        /// starts the galsaren server with a message
        /// </summary>
        private void startGALSAREN()
        {
            // Requests closer than 10 seconds to the last one are dropped. Example: last start at
            // 12:00:00; a request at 12:00:05 is ignored, one at 12:00:11 goes through and resets
            // the timer.
            if (DateTime.Now - lastMCCstart > timeBetweenMCCstarts)
            {
                log("starting galsaren server", EventLogEntryType.Information);
                // The start request is delivered only as an event log entry with source GALSAREN
                // and event ID 1.
                EventLog eventLog = new EventLog();
                eventLog.Source = "GALSAREN";
                eventLog.WriteEntry("GALSAREN Service is sending a start request to the GALSAREN Server.", EventLogEntryType.Information, 1);
                eventLog.Dispose();
                lastMCCstart = DateTime.Now;
            }

        }

        /// <summary>
        /// sends an update event to the galsaren server
        /// </summary>
        private void startUpdate(bool serverOnly)
        {
            // ID 2 is sent when an add-in is installed, ID 3 when it is not (serverOnly).
            int evId = 2;
            if (serverOnly)
                evId = 3;
            log("updating galsaren, sending event: " + evId, EventLogEntryType.Information);
            EventLog eventLog = new EventLog();
            eventLog.Source = "GALSAREN";
            eventLog.WriteEntry("GALSAREN Service is sending an update request for Media Center Control now.", EventLogEntryType.Information, evId);
            eventLog.Dispose();
        }

        /// <summary>
        /// kills all running ehmsas.exe processes
        /// </summary>
        private void killMSAS()
        {
            // Kills every process named ehmsas and does not wait for them to exit.
            Process[] procs = Process.GetProcessesByName("ehmsas");

            foreach (Process p in procs)
            {
                p.Kill();
            }
        }

        /// <summary>
        /// check if the galsaren server is running
        /// </summary>
        private Int32 IsGALSARENServerRunning()
        {
            // count the running instances of the exe
            return Process.GetProcessesByName(Path.GetFileNameWithoutExtension(GALSAREN_ExeStr)).Length;
        }

        private void restartComputer()
        {
            log("restarting computer...", EventLogEntryType.Information);

            Thread.CurrentThread.Join(3000); // wait for removing remoting tunnels

            System.Diagnostics.Process.Start("shutdown.exe", "-r -t 0");
        }

        #endregion

        #region udp event receiver

        private void startUDPlistener()
        {
            udp = new UDPListener();
            udp.BroadcastReceived += new EventHandler(udp_BroadcastReceived);

            udp.StartListener();
        }

        private void stopUDPlistener()
        {

        }

        /// <summary>
        /// Each broadcast forces an update check on the next loop pass, regardless of the hourly
        /// timer or a running download, and requests a server start, subject to the 10-second
        /// limit.
        /// </summary>
        private void udp_BroadcastReceived(Object sender, EventArgs e)
        {
            autoUpdateCheckNow = true;
            startGALSAREN();
        }

        #endregion

        #region log

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so an entry is queued when the level is Information,
        /// or when the level is Error and the entry is an error. The entry is only queued here;
        /// writeLog_Thread writes it later.
        /// </summary>
        private void log(String text, EventLogEntryType type)
        {
            if (logEnabled)
            {
                if (logLevel == EventLogEntryType.Information || logLevel == EventLogEntryType.Error && type == EventLogEntryType.Error)
                {
                    lock (logList) logList.Add(text);
                }
            }
        }

        private void log(Exception ex, EventLogEntryType type)
        {
            if (logEnabled)
            {
                if (logLevel == EventLogEntryType.Information || logLevel == EventLogEntryType.Error && type == EventLogEntryType.Error)
                {
                    lock (logList) logList.Add(ex.ToString() + Environment.NewLine + ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Sets the log path and level, deletes the log file once its creation time is more than 5
        /// days old, and starts the writer thread; StartService calls it before its first log call.
        /// </summary>
        private void startLog()
        {
            logPath = System.IO.Path.Combine(AppData, "galsaren_service_debug.txt");


            if (getLogLevel())
            {
                logLevel = EventLogEntryType.Information;
            }

            // delete old log file
            try
            {
                FileInfo fi = new FileInfo(logPath);
                // For a missing file, CreationTime reports a default far in the past and
                // File.Delete on a missing file does nothing, so this path raises no error.
                var diff = DateTime.Now - fi.CreationTime;
                if (diff.TotalDays > 5)
                {
                    File.Delete(logPath);
                }
            }
            catch { }


            logThread = new Thread(writeLog_Thread);
            logThread.IsBackground = true;
            logThread.Priority = ThreadPriority.Normal;
            logThread.SetApartmentState(ApartmentState.STA);
            logThread.Start();
        }

        [STAThread]
        private void writeLog_Thread()
        {
            // Writes at most one queued entry every 100 ms, reopening the file in append mode each
            // time, so a burst of entries drains at about 10 lines per second. An entry is removed
            // only after it is written. The loop never ends, but the thread is a background thread
            // and does not keep the process alive.
            while (true)
            {
                // write data
                if (logList.Count > 0)
                {
                    // The timestamp is taken when the line is written, not when log was called, so
                    // queued entries can show a later time.
                    String time = DateTime.Now.ToString();

                    using (StreamWriter sw = new StreamWriter(logPath, true))
                    {
                        sw.WriteLine(time + ": " + logList[0]);
                        sw.Flush();
                        sw.Close();
                    }
                    lock (logList) logList.RemoveAt(0);
                }

                Thread.CurrentThread.Join(100);
            }
        }

        /// <summary>
        /// Always true, so startLog always raises the level to Information and every entry is
        /// queued.
        /// </summary>
        private Boolean getLogLevel()
        {
            return true;
        }

        #endregion

    }
}
