using System;
using System.Diagnostics;
using System.Threading;
using GALSAREN_Service_Remoting;
using Xunit;

namespace GALSAREN.Tests
{
    /// <summary>The running service's hub, commands and discovery, through one service run.</summary>
    public class ServiceTests : IClassFixture<ServiceTests.Run>
    {
        /// <summary>
        /// xUnit creates one Run for the whole class, so every fact here shares a single running
        /// service and its registry.
        /// </summary>
        public class Run : ServiceRun { }

        readonly ServiceRun service;

        public ServiceTests(Run run)
        {
            service = run;
        }

        [Fact]
        public void Hub_PassesOtherClientsMessagesButNotOwn()
        {
            // Seeing KEEP_ALIVE first proves the client does receive hub traffic, so the zero
            // count below means the hub held back the client's own message.
            service.WaitForMessage("KEEP_ALIVE");
            service.Client.Send("hub test");
            service.WaitForLog("server: hub test");
            // This gives any echo of the client's own message time to arrive before asserting that
            // none came.
            Thread.Sleep(500);
            Assert.Equal(0, service.MessageCount("hub test"));
        }

        [Fact]
        public void Hub_GoesOnAfterAClientDropsWithoutLogout()
        {
            // A second client announces itself with ServerExit and is then killed without logging
            // out.
            Process dropped = Process.Start(new ProcessStartInfo("mono", "RemoteClientExample.exe ServerExit") { UseShellExecute = false, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory });
            service.WaitForLog("server: " + Cmd.ServerExit);
            dropped.Kill();
            bool failed = false;
            // The handler is attached before the send, so an error raised by that send sets the
            // flag.
            service.Client.Error += (sender, e) => failed = true;
            service.Client.Send("after drop");
            Assert.False(failed);
            service.WaitForLog("server: after drop");
        }

        [Fact]
        public void HelloService_IsAnswered()
        {
            service.Client.Send(Cmd.HelloService);
            service.WaitForMessage(Cmd.HelloService);
            Assert.Equal(0, service.MessageCount(Cmd.UpdateAvailable));
        }

        [Fact]
        public void Settings_AreStored_BadValueChangesNothing()
        {
            service.Client.Send(Cmd.Settings + "8080" + Cmd.FieldDelemiter + "secret" + Cmd.FieldDelemiter + "True");
            service.WaitForRegistry("AllowInternet", "1");
            Assert.Equal("8080", service.Registry("ServerPort"));
            Assert.Equal("secret", service.Registry("Pwd"));

            // "1" is not a boolean text, so the message fails with FormatException and nothing
            // from it is stored, not even the valid port.
            service.Client.Send(Cmd.Settings + "9090" + Cmd.FieldDelemiter + "other" + Cmd.FieldDelemiter + "1");
            service.WaitForLog("FormatException");
            Assert.Equal("8080", service.Registry("ServerPort"));
            Assert.Equal("1", service.Registry("AllowInternet"));
        }

        [Fact]
        public void AutoUpdate_IsStored()
        {
            service.Client.Send(Cmd.AutoUpdate + "True");
            service.WaitForRegistry("AutoUpdate", "1");
            service.Client.Send(Cmd.AutoUpdate + "False");
            service.WaitForRegistry("AutoUpdate", "0");
        }

        [Fact]
        public void Proxy_IsStored_NoneClearsIt()
        {
            service.Client.Send(Cmd.Proxy + "127.0.0.1:8099");
            service.WaitForRegistry("Proxy", "127.0.0.1:8099");
            // "#NONE#" clears the stored proxy to an empty string.
            service.Client.Send(Cmd.Proxy + "#NONE#");
            service.WaitForRegistry("Proxy", String.Empty);
        }

        [Fact]
        public void ConfigureFirewall_AnswersErrorWithoutCom()
        {
            service.Client.Send(Cmd.ConfigureFirewall + "a.exe|b.exe");
            service.WaitForMessage(Cmd.ConfigureFirewallError);
        }

        [Fact]
        public void Udp_AnswersDiscoveryAndLocalStartRequestsOnly()
        {
            Assert.Equal("GALSAREN_SERVER_BROADCAST", ServiceRun.Udp("GALSAREN_SERVER_DISCOVER"));

            // A start request naming a non-local address gets no reply and writes no event.
            Assert.Null(ServiceRun.Udp("GALSAREN_SERVER_START" + "198.51.100.7"));
            Assert.Empty(service.EventIds());

            Assert.Equal("GALSAREN_SERVER_STARTUP", ServiceRun.UdpStart());
            service.WaitForLog("starting galsaren server");
            // Events are written after the reply, so this polls instead of reading once.
            ServiceRun.Assert(() => service.EventIds().Count == 1, "one event");
            Assert.Equal(1, service.EventIds()[0]);
        }
    }

    public class ServiceStopTests
    {
        [Fact]
        public void Stop_IsLogged()
        {
            // This uses its own run, because stopping the shared fixture would end the service for
            // the other tests.
            using (ServiceRun run = new ServiceRun())
            {
                run.Stop();
                Assert.Contains("stopping service", run.Log);
            }
        }
    }
}
