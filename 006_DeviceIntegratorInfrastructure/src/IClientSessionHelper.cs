/*
 * Tracks connected clients by string id. OnClientConnected and OnClientDisconnected take those
 * ids, and the ClientConnected and ClientDisconnected events carry them. It also exposes the list
 * of clients, their count and a flag for any connection.
 */
using System;
using System.Collections.Generic;

namespace DeviceIntegrator.Infrastructure
{
    public interface IClientSessionHelper
    {
        event EventHandler<string> ClientConnected;
        event EventHandler<string> ClientDisconnected;

        void OnClientConnected(string id);

        void OnClientDisconnected(string id);

        IList<string> GetConnectedClients();

        int ConnectedClientsCount { get; }

        bool HasAnyConnections { get; }
    }
}
