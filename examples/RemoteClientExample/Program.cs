using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using GALSAREN_Service_Remoting;

namespace RemoteClientExample
{
    /// <summary>
    /// Plays the GALSAREN Server's part: logs in to the service's remoting hub, sends the commands
    /// given on the command line, prints what it receives for a few seconds, logs out.
    /// A command is named by its Cmd field and followed by its values, e.g.
    /// HelloService Settings 8080 secret True Proxy 127.0.0.1:8099
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            RemoteClient client = new RemoteClient("EXAMPLE_CLIENT");
            client.MessageReceived += (sender, e) => Console.WriteLine("received: " + e.Message);
            client.Error += (sender, e) => Console.WriteLine("error: " + e.Message);
            client.Connect();
            if (!client.IsConnected) return;

            // each command: its Cmd code, then its values
            List<List<string>> commands = new List<List<string>>();
            foreach (string arg in args)
            {
                FieldInfo field = typeof(Cmd).GetField(arg, BindingFlags.Public | BindingFlags.Static);
                if (field != null)
                    commands.Add(new List<string> { (string)field.GetValue(null) });
                else if (commands.Count > 0)
                    commands[commands.Count - 1].Add(arg);
            }
            foreach (List<string> cmd in commands)
            {
                Console.WriteLine("sending: " + String.Join(" ", cmd));
                client.Send(cmd[0] + String.Join(Cmd.FieldDelemiter, cmd.GetRange(1, cmd.Count - 1)));
            }
            Thread.Sleep(6000);
            client.Disconnect();
        }
    }
}
