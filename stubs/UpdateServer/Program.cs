// Stand-in for the maker's update server (updates.example), which can't be had here.
// Usage: UpdateServer.exe <folder> <port>
// Listens on 127.0.0.1:<port> and answers each GET with the file of <folder> named by the last
// segment of the requested path (404 when there is none). The service reaches it through its
// Proxy setting, so requests arrive as "GET http://updates.example/autoUpdate.php HTTP/1.1".
// Each answer closes its connection and says so as a proxy too (Proxy-Connection): Mono keeps a
// proxy connection for its next request otherwise, and that request fails when the close comes.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace UpdateServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, Convert.ToInt32(args[1]));
            listener.Start();
            while (true)
            {
                using (TcpClient connection = listener.AcceptTcpClient())
                {
                    NetworkStream stream = connection.GetStream();
                    StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                    string target = reader.ReadLine().Split(' ')[1];
                    while (!String.IsNullOrEmpty(reader.ReadLine())) { } // headers
                    string file = Path.Combine(args[0], target.Substring(target.LastIndexOf('/') + 1));
                    bool found = File.Exists(file);
                    byte[] body = found ? File.ReadAllBytes(file) : new byte[0];
                    string status = found ? "200 OK" : "404 Not Found";
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\nProxy-Connection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(body, 0, body.Length);
                    Console.WriteLine(status + ": " + target);
                }
            }
        }
    }
}
