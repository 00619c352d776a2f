/*
 * Hosts a single ServerObject for local clients over a .NET Remoting IPC channel. StartServer
 * builds the channel with binary formatters, registers it and publishes the object; StopServer
 * disconnects the object and unregisters the channel. serverStarted keeps a second StartServer
 * from registering twice, and exceptions are reported through the Error event rather than thrown.
 */
using System;
using System.Collections;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Contexts;
using GALSAREN_Service_Remoting;
using System.Security.Principal;

namespace GALSAREN_Service
{
    /// <summary>
    /// Class the encapsulates how RemotingServices are hosted.
    /// </summary>
    public class RemoteServer
    {
        public delegate void OnErrorEventHandler(object sender, MessageEventArgs e);
        public event OnErrorEventHandler Error;

        private bool serverStarted = false;
        /// <summary>
        /// Evaluated once per type: the account name of the well-known Everyone SID, translated so
        /// it matches the local system language, and then used as the pipe's authorized group.
        /// </summary>
        private static readonly string group = new SecurityIdentifier(WellKnownSidType.WorldSid, null).Translate(typeof(NTAccount)).Value;
        private IpcChannel serverChannel = null;
        private ServerObject obj = null;

        /// <summary>
        /// Constructs the object.
        /// </summary>
        public RemoteServer()
        {

        }

        /// <summary>
        /// Starts the Remote Server
        /// </summary>
        public void StartServer()
        {
            try
            {
                // A call while already started does nothing.
                if (serverStarted) return;
                BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
                // Full filter level is needed so client objects such as the IClient passed to
                // _login can be deserialized; Low would reject them.
                provider.TypeFilterLevel = TypeFilterLevel.Full;
                BinaryClientFormatterSinkProvider clientProvider = new BinaryClientFormatterSinkProvider();
                Hashtable hashTable = new Hashtable();
                hashTable["portName"] = "Media Center Control Service";
                hashTable["exclusiveAddressUse"] = false;
                // Restricts pipe access to members of the group computed above.
                hashTable["authorizedGroup"] = group;
                serverChannel = new IpcChannel(hashTable, clientProvider, provider);
                // The second argument turns off remoting's own channel security checks.
                ChannelServices.RegisterChannel(serverChannel, false);
                obj = new ServerObject();
                // Clients reach the object by the port name together with this URI.
                RemotingServices.Marshal(obj, "RemoteServer");
                serverStarted = true;
            }
            catch (Exception ex)
            {
                // Leaves the server reported as stopped so that a later StartServer tries again.
                serverStarted = false;
                OnError(new MessageEventArgs(ex.ToString()));
            }
        }

        /// <summary>
        /// Stops the Remote Server.
        /// </summary>
        public void StopServer()
        {
            try
            {
                // Before any StartServer, obj is null, so this throws and falls into the catch,
                // which still resets the state and raises Error.
                RemotingServices.Disconnect(obj);
                ChannelServices.UnregisterChannel(serverChannel);
                serverStarted = false;
                serverChannel = null;
            }
            catch (Exception ex)
            {
                serverStarted = false;
                serverChannel = null;
                OnError(new MessageEventArgs(ex.ToString()));
            }
        }

        /// <summary>
        /// Unregisters every channel registered in the application domain, not only serverChannel,
        /// and does not change serverStarted.
        /// </summary>
        public void Clean()
        {
            IChannel[] ch = ChannelServices.RegisteredChannels;
            for (int i = 0; i < ch.Length; i++)
            {
                ChannelServices.UnregisterChannel(ch[i]);
            }
        }

        /// <summary>
        /// IsStarted
        /// </summary>
        public bool IsStarted
        {
            get
            {
                return serverStarted;
            }
        }

        protected virtual void OnError(MessageEventArgs e)
        {
            if (Error != null) Error(this, e);
        }
    }
}
