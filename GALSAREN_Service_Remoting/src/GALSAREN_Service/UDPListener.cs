/*
 * Runs a background thread that waits for UDP datagrams on port 36100 and decodes them as UTF-16
 * text. A discover request gets the broadcast reply. A start request naming one of this machine's
 * IPv4 addresses raises BroadcastReceived and gets the startup reply. The socket is rebuilt for
 * every datagram, and any failure is logged, then retried after a one-second wait.
 */
using System;
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace GALSAREN_Service
{
    /// <summary>
    /// listen for the discovery broadcast and answer so service can connect back
    /// </summary>
    public class UDPListener
    {
        private const int listenPort = 36100;
        private const string galsaren_request_discover = "GALSAREN_SERVER_DISCOVER";
        private const string galsaren_request_start_galsaren = "GALSAREN_SERVER_START";
        private System.Threading.Thread thread;
        
        public event EventHandler BroadcastReceived;
        public void StartListener()
        {
            // Later calls do nothing, so only one listener thread is ever started.
            if (this.thread == null)
            {
                this.thread = new System.Threading.Thread(new System.Threading.ThreadStart(listenerThread));
                this.thread.Name = "GALSAREN_UDP_Listener_Thread";
                // A background thread does not keep the process alive at shutdown.
                this.thread.IsBackground = true;
                this.thread.SetApartmentState(System.Threading.ApartmentState.MTA);
                this.thread.Priority = ThreadPriority.Normal;
                this.thread.Start();
            }
        }
        private void listenerThread()
        {
            try
            {
                Byte[] bytesBroadcast = convertStringToByteArray("GALSAREN_SERVER_BROADCAST");
                Byte[] bytesStartup = convertStringToByteArray("GALSAREN_SERVER_STARTUP");
                UdpClient server = null;
                while (true)
                {
                        try
                        {
                            // The previous socket must release port 36100 before the next
                            // UdpClient binds to it.
                            if (server != null) server.Close();
                            server = new UdpClient(listenPort);
                            IPEndPoint ep = new IPEndPoint(IPAddress.Any, listenPort);
                            Console.WriteLine("udp listener: waiting for broadcast");
                            Byte[] receivedBytes = server.Receive(ref ep);
                            string receivedData = convertByteArrayToString(receivedBytes);
                            Console.WriteLine("udp listener: received broadcast from {0} :\n {1}\n", ep.ToString(), receivedData);
                            // Connecting to the sender lets the two-argument Send calls below
                            // reply straight back to it.
                            server.Connect(ep);
                            Console.WriteLine("udp listener: sending answer to: " + ep.ToString());
                            // Discovery needs an exact match, while the start request has an
                            // address appended and is matched by prefix.
                            if (receivedData == galsaren_request_discover)
                            {
                                server.Send(bytesBroadcast, bytesBroadcast.Length);
                            }
                            else if(receivedData.StartsWith(galsaren_request_start_galsaren))
                            {
                                string addr = receivedData.Replace(galsaren_request_start_galsaren, string.Empty);    // only listen for the ip
                                var ips = GALSAREN_Service_Remoting.NetHelp.GetAllLocalIPv4();
                                // The list holds only addresses that pass NetHelp.IsValidIPv4, so
                                // an IPv6 address or other text never matches.
                                if (ips.Contains(addr))
                                {
                                    BroadcastReceived(this, EventArgs.Empty);
                                    server.Send(bytesStartup, bytesStartup.Length);
                                }
                            }
                        } catch (Exception ex) { Console.WriteLine("udp listener: " + ex.Message); Thread.CurrentThread.Join(1000); }
                    }
            }
            catch (Exception) { } // gets thrown when the tread gets killed - dont need any error handling there!
        }

        private byte[] convertStringToByteArray(string input)
        {
            // UnicodeEncoding is UTF-16 little-endian with no byte-order mark from GetBytes. Each
            // character takes two bytes, so the 24-character discover string arrives as 48 bytes,
            // and senders must encode the same way.
            UnicodeEncoding encoding = new UnicodeEncoding();
            return encoding.GetBytes(input);    // for inverse operation: encoding.GetString(bytes, 0, bytes.Length)
        }

        private string convertByteArrayToString(byte[] input)
        {
            UnicodeEncoding encoding = new UnicodeEncoding();
            return encoding.GetString(input, 0, input.Length);
        }
    }
}
