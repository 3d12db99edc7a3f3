/*
 * Tracks the ids of connected SignalR clients in a set guarded by a lock, so that only one client
 * keeps control. When a client connects, every other tracked client is sent an "orderedClose"
 * message through the hub context. ClientConnected and ClientDisconnected fire only when the set
 * actually changes, so a duplicate connect or an unknown disconnect raises nothing. Readers get a
 * count or a snapshot copy taken under the same lock.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using Microsoft.AspNetCore.SignalR;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DeviceIntegrator.Infrastructure
{    
    [Dependency(LifetimeScope = DeviceIntegrator.Infrastructure.DependencyInjection.Attributes.LifetimeScope.Singleton)]
    public class ClientSessionHelper : IClientSessionHelper
    {
        private readonly IHubContext _hubContext;
        /// <summary>
        /// The set itself is the lock object for every member that touches it.
        /// </summary>
        private readonly HashSet<string> _connectedClients = new HashSet<string>();
        public ClientSessionHelper(IHubContext hubContext)
        {
            _hubContext = hubContext;
        }
        public event EventHandler<string> ClientConnected;
        public event EventHandler<string> ClientDisconnected;
        /// <summary>
        /// The other clients are told to close before the new id is added. Their ids stay in the
        /// set until their own OnClientDisconnected call removes them. A repeated id still sends
        /// the close message to the others but raises no event.
        /// </summary>
        public void OnClientConnected(string id)
        {
            lock (_connectedClients)
            {
                if (HasAnyConnections)
                {
                    DisconnectOtherClients(id);
                }

                if (_connectedClients.Add(id))
                {
                    // Handlers run inside the lock, after the set already contains the id.
                    RaiseEvent(ClientConnected, id);
                }
            }
        }
        public void OnClientDisconnected(string id)
        {
            lock (_connectedClients)
            {
                if (_connectedClients.Remove(id))
                {
                    RaiseEvent(ClientDisconnected, id);
                }
            }
        }
        private void RaiseEvent(EventHandler<string> evnt, string arg)
        {
            if (evnt != null)
            {
                evnt(this, arg);
            }
        }
        /// <summary>
        /// Returns a new list, so later changes to the set do not show up in it.
        /// </summary>
        public IList<string> GetConnectedClients()
        {
            lock (_connectedClients)
            {
                return _connectedClients.ToList();
            }
        }
        public int ConnectedClientsCount
        {
            get
            {
                lock (_connectedClients)
                {
                    return _connectedClients.Count;
                }
            }
        }
        public bool HasAnyConnections
        {
            get
            {
                lock (_connectedClients)
                {
                    return ConnectedClientsCount > 0;
                }
            }
        }
        private void DisconnectOtherClients(string id)
        {
            // New connection is established, we disconnect all other clients to keep the authority over the device
            _hubContext.Clients.Clients(_connectedClients.Where(c => c != id).ToList()).SendAsync("orderedClose");
        }
    }
}
