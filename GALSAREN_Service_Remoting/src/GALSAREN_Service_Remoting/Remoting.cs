using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.Principal;
using System.Runtime.Serialization.Formatters;
using NetFwTypeLib;//  add COM-Reference -> win32 tab -> "Microsoft Windows Firewall ...."
using System.Text.RegularExpressions;
namespace GALSAREN_Service_Remoting
{
    #region Firewall support
    /// <summary>
    /// Helpers for firewall setup and local IPv4 lookup.
    /// </summary>
    public class NetHelp
    {
        /// <summary>Configures the Windows advanced Firewall to allow connections of the service and server.</summary>
        /// <returns><c>true</c> if sucessful, otherwise <c>false</c>.</returns>
        public static bool ConfigureWindowsAdvFirewall(string serverPath, string servicePath)
        {
            NetFwTypeLib.INetFwPolicy2 fwpolicy2;
            NetFwTypeLib.INetFwRule msgRule, msgRuleUDP;
            try
            {
                // Existing rules with these names are removed first, so repeated runs do not pile
                // up duplicates. Any failure here is ignored, and adding is still attempted.
                fwpolicy2 = (NetFwTypeLib.INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwPolicy2"));

                // ToList takes a snapshot, so removing rules does not alter the live COM
                // collection being enumerated.
                foreach (NetFwTypeLib.INetFwRule r in fwpolicy2.Rules.Cast<NetFwTypeLib.INetFwRule>().ToList()) // remove old entry BEFORE ADDING NEW ONE
                {
                    if (r.Name == "GALSAREN Server")
                    {
                        fwpolicy2.Rules.Remove("GALSAREN Server");
                    }
                    else if (r.Name == "GALSAREN Service")
                    {
                        fwpolicy2.Rules.Remove("GALSAREN Service");
                    }
                }
            }
            catch { /* no exception is a Error - we can always try to add new entry*/ }

            try
            {
                // Created again because the removal pass may have failed before it was assigned.
                fwpolicy2 = (NetFwTypeLib.INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwPolicy2"));

                msgRule = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));

                msgRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                msgRule.Description = "Allow inbound communication to GALSAREN Server.";
                msgRule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
                msgRule.ApplicationName = serverPath;
                msgRule.Enabled = true;
                msgRule.InterfaceTypes = "All";
                msgRule.Name = "GALSAREN Server";
                fwpolicy2.Rules.Add(msgRule);

                msgRuleUDP = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));
                msgRuleUDP.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                msgRuleUDP.Description = "Allow inbound communication to GALSAREN Service.";
                msgRuleUDP.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
                msgRuleUDP.ApplicationName = servicePath;
                msgRuleUDP.Enabled = true;
                msgRuleUDP.InterfaceTypes = "All";
                msgRuleUDP.Name = "GALSAREN Service";
                // If this Add throws, the server rule added above stays in place and the method
                // returns false.
                fwpolicy2.Rules.Add(msgRuleUDP);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>check if string is an valid IP</summary>
        /// <param name="addr">the string to check</param>
        /// <returns><c>true</c> if its valid, otherwise <c>false</c></returns>
        public static bool IsValidIPv4(string addr)
        {
            string pattern = @"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$";
            Regex reg = new Regex(pattern);
            bool ret = false;
            if (addr == string.Empty) { ret = false; }
            else { ret = reg.IsMatch(addr); }
            return ret;
        }
        public static bool IsValidIPv4(IPAddress addr)
        {
            return IsValidIPv4(addr.ToString());
        }
        /// <summary>Checks if its a local ip.</summary>
        /// <param name="ip">The ip.</param>
        /// <returns><c>true</c> if its local, otherwise <c>false</c>.</returns>
        public static bool IsLocalIP(IPAddress ip)
        {
            string addr = ip.ToString();
            if (addr.StartsWith("10.") || Regex.IsMatch(addr, @"^172\.(1[6-9]|2[0-9]|3[01])\.") || addr.StartsWith("192.168.") || addr.StartsWith("169.254.") || addr.StartsWith("127."))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>Gets the local IPv4.</summary>
        /// <returns><c>string with 123.123.123.123</c> or <c>string.Empty</c> if no IP found</returns>
        public static string GetLocalIPv4()
        {
            try
            {
                // Any lookup failure ends in string.Empty.
                IPAddress[] ips = Dns.GetHostAddresses(Dns.GetHostName());  //  get all, ip addresses of local machine
                foreach (IPAddress ip in ips)
                {
                    if (IsValidIPv4(ip))
                    {
                        // The DNS result order decides which address is returned on a multi-homed
                        // host.
                        return ip.ToString();   // first match
                    }
                }
            }
            catch { }
            return string.Empty;    // no valid IP found!!
        }

        /// <summary>Gets all Local IPv4s as a list of strings.</summary>
        public static List<string> GetAllLocalIPv4()
        {
            // Empty when the lookup fails or finds no IPv4 address. UDPListener then answers no
            // start request.
            List<string> ret = new List<string>();
            try
            {
                IPAddress[] ips = Dns.GetHostAddresses(Dns.GetHostName());  //  get all, ip addresses of local machine
                foreach (IPAddress ip in ips)
                {
                    if (IsValidIPv4(ip))
                    {
                        ret.Add(ip.ToString());
                    }
                }
            }
            catch { }
            return ret;
        }

    }
    #endregion

    /// <summary>
    /// Client Interface/Contract
    /// Provide login/logout and message passing events
    /// </summary>
    public interface IClient
    {
        Guid _guid
        {
            get;
        }
        string _nick
        {
            get;
        }
        void _setText(string text);     // message passing from server to this clients
    }

    /// <summary>
    /// Server Interface/Contract
    /// Provide client login/logout and message passing events
    /// </summary>
    public interface IServer
    {
        // login o the server
        void _login(IClient client);
        // when client logs off, remove client of client dict
        void _logout(IClient client);
        // when clients sends a global message for all clients
        bool _sendText(string text, IClient client);
    }
    /// <summary>
    /// IPC .NET Remoteing client class.
    /// </summary>
    public class RemoteClient
    {
        // name of the "Everyone" group - it is authorized to connect to the client channel
        static readonly string group = new SecurityIdentifier(WellKnownSidType.WorldSid, null).Translate(typeof(NTAccount)).Value;
        public delegate void OnMessageEventHandler(object sender, MessageEventArgs e);
        public event OnMessageEventHandler MessageReceived;

        public delegate void OnErrorEventHandler(object sender, MessageEventArgs e);
        public event OnErrorEventHandler Error;

        IpcChannel clientChannel;           // channel for the client communication
        IServer remoteServer;               // to comm with the server
        ClientObject client;                // my client object to send to the server

        bool isConnected = false;           // remember the connect state
        public RemoteClient(string name)
        {
            client = new ClientObject(this, name);
        }

        /// <summary>connect to the server (call means login)</summary>
        public void Connect()
        {
            try
            {
                if (isConnected) return;
                if (clientChannel != null) Disconnect(); // a failed attempt left its channel registered
                BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
                // Low filter level on the inbound sink. It only needs to accept the server's
                // _setText calls, which carry a string.
                serverProvider.TypeFilterLevel = TypeFilterLevel.Low;
                BinaryClientFormatterSinkProvider clientProvider = new BinaryClientFormatterSinkProvider();
                System.Collections.IDictionary props = new System.Collections.Hashtable();
                // A new Guid for name and portName lets several clients register channels without
                // a name or pipe clash.
                props["name"] = "GALSAREN_REMOTE_CLIENT_" + Guid.NewGuid().ToString();
                props["portName"] = "GALSAREN_REMOTE_CLIENT_" + Guid.NewGuid().ToString(); // this port my client connects on
                props["exclusiveAddressUse"] = false;
                props["authorizedGroup"] = group;            // everyone may connect back to this channel
                // for serialization/deserialisation between client & server - fixes errors like: uint is not a valid value for this enum or : remote server sends void instead of true/false
                clientChannel = new IpcChannel(props, clientProvider, serverProvider);
                // false registers the channel without remoting security.
                ChannelServices.RegisterChannel(clientChannel, false);
                // Must match the name and URI the service registers. GetObject only builds a
                // proxy; the first real call is _login.
                remoteServer = (IServer)Activator.GetObject(typeof(IServer), "ipc://Media Center Control Service/RemoteServer");
                remoteServer._login(client);
                // Set only after login succeeds. After a failure the channel stays registered, and
                // the next Connect removes it through Disconnect.
                isConnected = true;
            }
            catch (Exception e)
            {
                this.OnError(new MessageEventArgs(e.ToString()));
            }
        }

        public void Clean()
        {
            // Unregisters every channel in the AppDomain, not only this client's.
            foreach (IChannel registeredChannel in ChannelServices.RegisteredChannels) // Unregister the channel
                ChannelServices.UnregisterChannel(registeredChannel);
        }
        /// <summary>disconnect - really close the connection</summary>
        public void Disconnect()
        {
            try
            {
                // A failed logout is ignored, so the channel below is still unregistered.
                remoteServer._logout(client);
            }
            catch { }
            try
            {
                ChannelServices.UnregisterChannel(clientChannel);
                isConnected = false;
            }
            catch (Exception e)
            {
                isConnected = false;
                this.OnError(new MessageEventArgs(e.ToString()));
            }
            // Cleared so the next Connect builds a fresh channel and proxy.
            clientChannel = null;
            remoteServer = null;
        }

        /// <summary> Send command</summary>
        public void Send(string msg)
        {
            try
            {
                // While not connected, the message is dropped without raising Error.
                if (isConnected)
                    remoteServer._sendText(msg, client);
            }
            catch (Exception e)
            {
                this.OnError(new MessageEventArgs(e.ToString()));
            }
        }

        /// <summary>Gets a value indicating whether this instance is connected.</summary>
        public bool IsConnected
        {
            get { return isConnected; }
        }
        // receiving messages , local subroutines
        internal void Message(string msg)
        {
            // Called from ClientObject on a remoting thread, so MessageReceived handlers run
            // there, not on a UI thread.
            OnMessage(new MessageEventArgs(msg));
        }
        protected virtual void OnMessage(MessageEventArgs e)
        {
            if (MessageReceived != null)
                MessageReceived(this, e);
        }
        protected virtual void OnError(MessageEventArgs e)
        {
            if (Error != null)
                Error(this, e);
        }

    }
    // client class , derived from MarshalByRefObject - the server holds a reference to it and calls _setText to call back
    public class ClientObject : MarshalByRefObject, IClient
    {
        Guid guid;
        string nick;
        RemoteClient myParent;

        public string _nick
        {
            get { return nick; }
        }
        public Guid _guid
        {
            get { return guid; }
        }
        // constructor for the clients
        public ClientObject(RemoteClient parent, string mynick)
        {
            myParent = parent;
            nick = mynick;
            // One guid per ClientObject, created with the RemoteClient. Reconnects therefore log
            // in with the same guid.
            guid = Guid.NewGuid();
        }

        // message from server to us
        public void _setText(string text)
        {
            myParent.Message(text);   // comm between user and server
        }
        public override object InitializeLifetimeService()
        {
            // A null lease means the server's reference keeps working for as long as the process
            // lives.
            return null;  // infinite lifetime
        }
    }
    public class MessageEventArgs : EventArgs
    {
        private string message;

        public MessageEventArgs(string message)
        {
            this.Message = message;
        }

        public string Message
        {
            get { return this.message; }
            private set { this.message = value; }
        }
    }
}
