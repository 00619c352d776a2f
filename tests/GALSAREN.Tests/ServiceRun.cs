using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GALSAREN_Service_Remoting;

namespace GALSAREN.Tests
{
    /// <summary>
    /// The built service started under mono-service as its own process, with its registry and
    /// event log in a temp folder, and a RemoteClient of this process logged in to its hub.
    /// </summary>
    public class ServiceRun : IDisposable
    {
        public static readonly string AppData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GALSAREN_Service");
        static readonly string LogPath = Path.Combine(AppData, "galsaren_service_debug.txt");

        readonly string folder = Path.Combine(Path.GetTempPath(), "galsaren_test_" + Guid.NewGuid().ToString("N"));
        readonly string keyFile;
        readonly int pid;
        readonly List<string> messages = new List<string>();
        public RemoteClient Client;

        /// <param name="registry">values of HKLM\Software\GALSAREN before the start: string or int</param>
        public ServiceRun(params object[] registry)
        {
            keyFile = Path.Combine(folder, "reg", "LocalMachine", "software", "galsaren", "values.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(keyFile));
            StringBuilder xml = new StringBuilder("<values>\n");
            for (int i = 0; i < registry.Length; i += 2)
                xml.AppendFormat("<value name=\"{0}\" type=\"{1}\">{2}</value>\n", registry[i], registry[i + 1] is int ? "int" : "string", registry[i + 1]);
            File.WriteAllText(keyFile, xml + "</values>\n");
            if (Directory.Exists(AppData)) Directory.Delete(AppData, true);

            string lockFile = Path.Combine(folder, "service.lock");
            ProcessStartInfo start = new ProcessStartInfo("mono-service", String.Format("-d:{0} -l:{1} GALSAREN_Service.exe", AppDomain.CurrentDomain.BaseDirectory, lockFile));
            start.UseShellExecute = false;
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(folder, "reg");
            start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Path.Combine(folder, "events");
            Process.Start(start).WaitForExit();
            Assert(() => File.Exists(lockFile) && File.ReadAllText(lockFile).Trim() != String.Empty, "lock file");
            pid = Convert.ToInt32(File.ReadAllText(lockFile).Trim());
            WaitForLog("service is connected to remoting server");

            Client = new RemoteClient("TEST_CLIENT");
            Client.MessageReceived += (sender, e) => { lock (messages) messages.Add(e.Message); };
            Client.Connect();
        }

        public void Dispose()
        {
            Client.Disconnect();
            Stop();
            try { Directory.Delete(folder, true); } catch { }
        }

        /// <summary>SIGTERM, as the README stops it, and wait for the process to end.</summary>
        public void Stop()
        {
            if (!Directory.Exists("/proc/" + pid)) return;
            Process.Start("kill", "-TERM " + pid).WaitForExit();
            Assert(() => !Directory.Exists("/proc/" + pid), "service process ends");
        }

        public static void Assert(Func<bool> condition, string what, int seconds = 15)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!Holds(condition, end))
            {
                if (DateTime.Now > end) throw new Xunit.Sdk.XunitException("not seen in " + seconds + " s: " + what);
                Thread.Sleep(100);
            }
        }

        /// <summary>a file that the service is writing may not read yet: that counts as false until the end</summary>
        static bool Holds(Func<bool> condition, DateTime end)
        {
            try { return condition(); }
            catch (Exception) when (DateTime.Now < end) { return false; }
        }

        public string Log
        {
            get
            {
                if (!File.Exists(LogPath)) return String.Empty;
                using (FileStream stream = new FileStream(LogPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    return new StreamReader(stream).ReadToEnd();
            }
        }

        public void WaitForLog(string text) { Assert(() => Log.Contains(text), "log: " + text); }

        public int MessageCount(string message)
        {
            lock (messages) return messages.Count(m => m == message);
        }

        public void WaitForMessage(string message, int count = 1) { Assert(() => MessageCount(message) >= count, "message: " + message); }

        /// <summary>a registry value as the service stored it, null when absent</summary>
        public string Registry(string name)
        {
            for (int tries = 1; ; tries++)
            {
                try
                {
                    System.Xml.XmlElement value = (System.Xml.XmlElement)new System.Xml.XmlDocument { InnerXml = File.ReadAllText(keyFile) }.SelectSingleNode("/values/value[@name='" + name + "']");
                    return value == null ? null : value.InnerText;
                }
                catch (Exception e) when ((e is System.Xml.XmlException || e is IOException) && tries < 20)
                {
                    Thread.Sleep(50); // the service is rewriting the file
                }
            }
        }

        public void WaitForRegistry(string name, string value) { Assert(() => Registry(name) == value, "registry " + name + " = " + value); }

        /// <summary>event ids written to the event log, in order</summary>
        public List<int> EventIds()
        {
            string dir = Path.Combine(folder, "events", "Application");
            if (!Directory.Exists(dir)) return new List<int>();
            return Directory.GetFiles(dir, "*.log").OrderBy(f => Convert.ToInt32(Path.GetFileNameWithoutExtension(f)))
                .Select(f => Convert.ToInt32(File.ReadAllLines(f)[0].Replace("InstanceID: ", String.Empty))).ToList();
        }

        /// <summary>a short-lived process of this test's own (sleep), running under the given name</summary>
        public static Process StartProcessNamed(string name, int seconds)
        {
            string program = Path.Combine(Path.GetTempPath(), name);
            File.Copy("/bin/sleep", program, true);
            return Process.Start(program, seconds.ToString());
        }

        /// <summary>sends a UDP text to 127.0.0.1:36100, gives the answer or null</summary>
        public static string Udp(string text)
        {
            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                udp.Client.ReceiveTimeout = 2000;
                byte[] bytes = Encoding.Unicode.GetBytes(text);
                udp.Send(bytes, bytes.Length, new IPEndPoint(IPAddress.Loopback, 36100));
                IPEndPoint from = null;
                try { return Encoding.Unicode.GetString(udp.Receive(ref from)); }
                catch (SocketException) { return null; }
            }
        }

        /// <summary>the start request with one of this machine's addresses</summary>
        public static string UdpStart()
        {
            return Udp("GALSAREN_SERVER_START" + NetHelp.GetAllLocalIPv4()[0]);
        }
    }
}
