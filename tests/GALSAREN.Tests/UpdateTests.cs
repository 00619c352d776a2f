using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GALSAREN_Service_Remoting;
using Xunit;

namespace GALSAREN.Tests
{
    /// <summary>The stand-in update server on a free loopback port, serving a folder of this test run.</summary>
    public class UpdateSite
    {
        /// <summary>
        /// There is a fresh folder per instance, so parallel or repeated runs never serve each
        /// other's files.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "galsaren_site_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The service's proxy setting points at this server, so its update requests reach the
        /// local server.
        /// </summary>
        public readonly string Proxy = "127.0.0.1:" + FreePort();

        public UpdateSite()
        {
            Directory.CreateDirectory(Folder);
            // The thread is a background thread so the server never keeps the test process alive.
            Thread server = new Thread(() => UpdateServer.Program.Main(new[] { Folder, Proxy.Split(':')[1] }));
            server.IsBackground = true;
            server.Start();
        }

        public static int FreePort()
        {
            // Port 0 lets the system choose a free port, and stopping the listener releases it for
            // the update server.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>serves version;zipname, the name under a folder of the site if given, and a zip holding one empty file</summary>
        public void Serve(string version, string fileInZip, string siteFolder = "")
        {
            string zipName = "galsaren_" + version + ".zip";
            // For example, Serve("v1.7.0", x, "zips/") writes "v1.7.0;zips/galsaren_v1.7.0.zip".
            File.WriteAllText(Path.Combine(Folder, "autoUpdate.php"), version + ";" + siteFolder + zipName);
            // ZipArchiveMode.Create refuses an existing file, so a zip left from an earlier Serve
            // of the same version is removed first.
            File.Delete(Path.Combine(Folder, zipName));
            using (ZipArchive zip = ZipFile.Open(Path.Combine(Folder, zipName), ZipArchiveMode.Create))
                zip.CreateEntry(fileInZip);
        }
    }

    public class UpdateTests : IClassFixture<UpdateSite>
    {
        readonly UpdateSite site;

        public UpdateTests(UpdateSite site)
        {
            this.site = site;
        }

        ServiceRun StartChecking(params object[] more)
        {
            // Pairs given in more are appended after these defaults; Check_NoServer repeats Proxy
            // this way to point at a port with no server.
            object[] registry = { "ServerVersion", "v1.6.5", "AutoUpdate", 1, "Proxy", site.Proxy };
            Array.Resize(ref registry, registry.Length + more.Length);
            more.CopyTo(registry, registry.Length - more.Length);
            ServiceRun run = new ServiceRun(registry);
            // The local start request is what begins the update check.
            Assert.Equal("GALSAREN_SERVER_STARTUP", ServiceRun.UdpStart());
            return run;
        }

        [Fact]
        public void Check_DownloadsAndAnnouncesTheUpdate()
        {
            site.Serve("v1.7.0", "galsaren INSTALLER.exe", "zips/");
            using (ServiceRun run = StartChecking())
            {
                run.WaitForMessage(Cmd.UpdateAvailable);
                // The announced name carries a folder prefix, but the download is saved under its
                // file name alone.
                Assert.True(File.Exists(Path.Combine(ServiceRun.AppData, "galsaren_v1.7.0.zip"))); // the download stays in the data folder
                Assert.Equal("v1.7.0", run.Registry("UpdateVersion"));
                Assert.Equal(Path.Combine(ServiceRun.AppData, "update", "galsaren INSTALLER.exe"), run.Registry("UpdatePath"));

                // A second start finds the zip already present, skips the download and announces
                // the update again, making two announcements.
                ServiceRun.UdpStart();
                run.WaitForLog("update is already downloaded");
                run.WaitForMessage(Cmd.UpdateAvailable, 2);

                // HelloService also repeats a pending update, making a third announcement.
                run.Client.Send(Cmd.HelloService);
                run.WaitForMessage(Cmd.HelloService);
                run.WaitForMessage(Cmd.UpdateAvailable, 3);
            }
        }

        [Fact]
        public void Check_SameVersion_IsUpToDate()
        {
            // The served version equals ServerVersion, so no update is recorded.
            site.Serve("v1.6.5", "GALSAREN Installer.exe");
            using (ServiceRun run = StartChecking())
            {
                run.WaitForLog("GALSAREN is up to date");
                Assert.Equal(String.Empty, run.Registry("UpdateVersion"));
            }
        }

        [Fact]
        public void Check_ZipWithoutInstaller_RegistersNothing()
        {
            site.Serve("v1.7.0", "readme.txt");
            using (ServiceRun run = StartChecking())
            {
                run.WaitForLog("error downloading and extracting update");
                Assert.Equal(String.Empty, run.Registry("UpdatePath"));
                Assert.Equal(0, run.MessageCount(Cmd.UpdateAvailable));
            }
        }

        [Fact]
        public void Check_NoServer_LogsTheError()
        {
            // Nothing listens on a fresh free port, so fetching the update string fails.
            using (ServiceRun run = StartChecking("Proxy", "127.0.0.1:" + UpdateSite.FreePort()))
            {
                run.WaitForLog("getUpdateString error");
                Assert.Equal(String.Empty, run.Registry("UpdatePath"));
            }
        }

        /// <summary>the event ids after a client's ServerExit while a downloaded update is pending</summary>
        List<int> EventsAfterServerExit(params object[] registry)
        {
            site.Serve("v1.7.0", "GALSAREN Installer.exe");
            using (ServiceRun run = StartChecking(registry))
            {
                run.WaitForMessage(Cmd.UpdateAvailable);
                run.Client.Send(Cmd.ServerExit);
                run.WaitForRegistry("UpdateStarted", "1");
                // The two events are the start request (1) and then the install request, 3 without
                // an addin and 2 with AddinVersion set.
                ServiceRun.Assert(() => run.EventIds().Count == 2, "two events");
                return run.EventIds();
            }
        }

        [Fact]
        public void ServerExit_RequestsServerInstall_WithoutAddin()
        {
            Assert.Equal(new[] { 1, 3 }, EventsAfterServerExit());
        }

        [Fact]
        public void ServerExit_RequestsFullInstall_WithAddin()
        {
            Assert.Equal(new[] { 1, 2 }, EventsAfterServerExit("AddinVersion", "v1.0"));
        }

        [Fact]
        public void TooManyBadInstalls_StopChecking()
        {
            site.Serve("v1.7.0", "GALSAREN Installer.exe");
            // Four recorded install errors stop update checking.
            using (ServiceRun run = StartChecking("UpdateErrors", 4))
            {
                run.WaitForLog("to many bad installations!");
                // This waits so that a check started late would have time to show up in the log.
                Thread.Sleep(1500);
                Assert.DoesNotContain("checking for update", run.Log);
            }
        }
    }

    /// <summary>What the service does at its start after an install was requested.</summary>
    public class RestartTests
    {
        [Fact]
        public void Restart_AfterSuccessfulInstall_ResetsAndRequestsStart()
        {
            // Equal ServerVersion and UpdateVersion after a started update count as a successful
            // install, which clears the flags and removes UpdateErrors.
            using (ServiceRun run = new ServiceRun("UpdateStarted", 1, "UpdateActions", 1, "ServerVersion", "v1.7.0", "UpdateVersion", "v1.7.0"))
            {
                ServiceRun.Assert(() => run.EventIds().Count == 1, "start request");
                Assert.Equal(1, run.EventIds()[0]);
                Assert.Equal("0", run.Registry("UpdateStarted"));
                Assert.Equal("0", run.Registry("UpdateActions"));
                Assert.Null(run.Registry("UpdateErrors"));
            }
        }

        [Fact]
        public void Restart_AfterFailedInstall_CountsTheError()
        {
            // Differing versions count as a failed install, which raises UpdateErrors from 1 to 2,
            // keeps UpdateStarted and sends no start request.
            using (ServiceRun run = new ServiceRun("UpdateStarted", 1, "UpdateErrors", 1, "ServerVersion", "v1.6.5", "UpdateVersion", "v1.7.0"))
            {
                run.WaitForRegistry("UpdateErrors", "2");
                Assert.Equal("1", run.Registry("UpdateStarted"));
                Assert.Empty(run.EventIds());
            }
        }

        [Fact]
        public void Restart_AfterAddinInstall_KillsMsasAndRequestsStart()
        {
            Process msas = ServiceRun.StartProcessNamed("ehmsas", 60);
            using (ServiceRun run = new ServiceRun("UpdateStarted", 1, "UpdateActions", 2, "ServerVersion", "v1.6.5"))
            {
                Assert.True(msas.WaitForExit(10000));
                run.WaitForRegistry("UpdateActions", "0");
                Assert.Equal("0", run.Registry("UpdateStarted"));
                Assert.Contains(1, run.EventIds());
            }
        }
    }
}
