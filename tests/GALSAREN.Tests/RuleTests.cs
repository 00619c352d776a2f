using System;
using System.Diagnostics;
using System.Net;
using System.Threading;
using GALSAREN_Service;
using GALSAREN_Service_Remoting;
using Xunit;

namespace GALSAREN.Tests
{
    /// <summary>The helpers and rules the service rests on.</summary>
    public class RuleTests
    {
        [Fact]
        public void IsValidIPv4_RejectsZeroFirstOctetOverRangeAndEmpty()
        {
            Assert.True(NetHelp.IsValidIPv4("192.168.1.10"));
            // A first octet of 0 is rejected, and 256 exceeds the octet maximum of 255.
            Assert.False(NetHelp.IsValidIPv4("0.1.2.3"));
            Assert.False(NetHelp.IsValidIPv4("10.1.256.3"));
            Assert.False(NetHelp.IsValidIPv4(String.Empty));
        }

        [Fact]
        public void IsLocalIP_KnowsPrivateAndLoopbackRanges()
        {
            // Covers 10/8, 172.16/12, 192.168/16, link-local 169.254/16 and loopback 127/8.
            Assert.True(NetHelp.IsLocalIP(IPAddress.Parse("10.0.0.5")));
            Assert.True(NetHelp.IsLocalIP(IPAddress.Parse("172.16.3.4")));
            Assert.True(NetHelp.IsLocalIP(IPAddress.Parse("192.168.0.1")));
            Assert.True(NetHelp.IsLocalIP(IPAddress.Parse("169.254.1.1")));
            Assert.True(NetHelp.IsLocalIP(IPAddress.Parse("127.0.0.1")));
            Assert.False(NetHelp.IsLocalIP(IPAddress.Parse("198.51.100.7")));
        }

        [Fact]
        public void Chr_ThrowsOutOfRange()
        {
            // The valid range is 0 to 255, and char 4 is the wire separator.
            Assert.Equal("\u0004", Cmd.Chr(4));
            Assert.Throws<ArgumentOutOfRangeException>(() => Cmd.Chr(-1));
            Assert.Throws<ArgumentOutOfRangeException>(() => Cmd.Chr(256));
        }

        [Fact]
        public void ProcessMonitor_RaisesStartedAndExited()
        {
            ManualResetEvent started = new ManualResetEvent(false), exited = new ManualResetEvent(false);
            ProcessMonitor monitor = new ProcessMonitor();
            monitor.ProcessHasStarted += (sender, e) => { if (e.Value == "gsmonitortest") started.Set(); };
            monitor.ProcessHasExited += (sender, e) => exited.Set();
            monitor.StartMonitor("gsmonitortest");

            Process process = ServiceRun.StartProcessNamed("gsmonitortest", 2); // a name nothing else runs
            Assert.True(started.WaitOne(5000));
            // Exit must not be reported right after the start.
            Assert.False(exited.WaitOne(0));
            Assert.True(exited.WaitOne(5000));
            Assert.True(process.HasExited);
            monitor.StopMonitor();
        }
    }
}
