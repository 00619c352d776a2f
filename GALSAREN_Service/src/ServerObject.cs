/*
 * Remote object that clients use to register, unregister and broadcast text to each other. Clients
 * are kept in a Hashtable keyed by their _guid, and every access goes through a lock because
 * remoting calls arrive on several threads. The static _server field holds the most recently
 * constructed instance. The object overrides its lease so it never expires, and as a sponsor it
 * grants 30-second renewals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using GALSAREN_Service_Remoting;

namespace GALSAREN_Service
{
    public class ServerObject : MarshalByRefObject, IServer, ISponsor
    {
        Hashtable _clients = new Hashtable();
        private static ServerObject _server;

        public ServerObject()
        {
            _server = this;
        }

        public void _login(IClient client)
        {
            // Hashtable.Add throws on a duplicate key, so logging in twice with the same _guid
            // fails back to the caller.
            lock (_clients) _clients.Add(client._guid, client);
        }

        public void _logout(IClient client)
        {
            lock (_clients) _clients.Remove(client._guid);
        }

        /// <summary>
        /// Takes a snapshot under the lock so that the slow remote callbacks run without holding
        /// it. The sender is skipped by _guid, and the method returns true whatever happens to
        /// delivery.
        /// </summary>
        public bool _sendText(string text, IClient client)
        {
            IClient[] clients;
            lock (_clients)
            {
                clients = new IClient[_clients.Count];
                _clients.Values.CopyTo(clients, 0);
            }
            foreach (IClient c in clients)
            {
                // a client that dropped without logging out throws; the others still get the text
                try
                {
                    if (c._guid != client._guid)
                        c._setText(text);
                }
                catch { }
            }

            return true;
        }

        // Renewal
        public TimeSpan Renewal(ILease lease)
        {
            // Set remoting object spon for 30 seconds 
            return TimeSpan.FromSeconds(30.0);
        }

        /// <summary>
        /// A null lease means the marshaled object lives until it is disconnected, rather than
        /// being collected after the default lease time.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
