/*
 * Parses TCP/IP terminal addresses of the form "ip" or "ip:port" and opens connectors for them.
 * Initialize only checks that the address parses before storing it. ConnectToTerminal parses the
 * address again and opens a fresh connection on each call, throwing if either step fails.
 * Subclasses can replace the connect step through TryConnectToTerminal, and DefaultPort supplies
 * the port when the address has none.
 */
using System;
using System.Net;
using Quaratro.Common;
using DeviceIntegrator.Infrastructure.TcpIp;

namespace DeviceIntegrator.Devices.TransactionTerminal
{
    public abstract class TcpIpConnectionProvider : ConnectionProvider, ITcpIpConnectionProvider
    {
        /// <summary>
        /// Holds a parsed address and port. Its default value has a null address and port 0, and
        /// every failed parse returns that default.
        /// </summary>
        protected struct ChannelConfiguration
        {
            public ChannelConfiguration(IPAddress address, int port)
            {
                Address = address;
                Port = port;
            }

            public IPAddress Address { get; }
            public int Port { get; }
        }

        /// <summary>
        /// Used when the address has no port part. It is 0 unless a subclass overrides it.
        /// </summary>
        protected virtual int DefaultPort => 0;

        /// <summary>
        /// Without a monitor this provider holds no connection, so it always reports active but
        /// never up and running.
        /// </summary>
        public override bool IsActive => true;
        public override bool IsUpAndRunning => false;

        public override void Dispose()
        {
        }

        /// <summary>
        /// This only validates and stores the address and opens no connection.
        /// </summary>
        public override void Initialize(string address)
        {
            // The parsed configuration is discarded here; only whether the address parses matters.
            if (!TryParseConfiguration(address, out var configuration))
            {
                throw new InvalidOperationException("Unable to connect, invalid TCP/IP connection address.");
            }

            Address = address;
        }

        protected bool TryParseConfiguration(string ipAddressWithPort, out ChannelConfiguration configuration)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(ipAddressWithPort))
                {
                    Logger.Error("Invalid configuration - empty connect address");
                    configuration = default(ChannelConfiguration);
                    return false;
                }

                var addressParts = ipAddressWithPort.Split(':');
                if (addressParts.Length > 2)
                {
                    Logger.Error("Invalid configuration - missing port in the address ({0}). Expected eg. 127.0.0.1 or 127.0.0.1:8238", ipAddressWithPort);
                    configuration = default(ChannelConfiguration);
                    return false;
                }

                var addressString = addressParts[0];
                if (!IPAddress.TryParse(addressString, out IPAddress ipAddress))
                {
                    Logger.Error("Failed to convert '{0}' to IP address.", addressString);
                    configuration = default(ChannelConfiguration);
                    return false;
                }

                int port;
                if (addressParts.Length == 1)
                {
                    Logger.Info("Missing connect address port, default value will be used ({0})", DefaultPort);
                    port = DefaultPort;
                }
                else
                {
                    var portString = addressParts[1];
                    if (!int.TryParse(portString, out port))
                    {
                        Logger.Error("Failed to convert '{0}' to port number", portString);
                        configuration = default(ChannelConfiguration);
                        return false;
                    }
                }
                configuration = new ChannelConfiguration(ipAddress, port);
                return true;
            }
            catch (Exception e)
            {
                // Any unexpected exception is logged and turned into a false result, so callers
                // only need to check the return value.
                Logger.Error(e, "Exception occurred on parsing configuration ({0}).", ipAddressWithPort);
                configuration = default(ChannelConfiguration);
                return false;
            }
        }

        protected virtual bool TryConnectToTerminal(IPAddress ipAddress, int port, out ITcpIpConnector client)
        {
            // A new connector is created on every call, with a 30 s send timeout and a 15 s
            // receive timeout. It is returned through the out parameter even when Connect fails.
            client = new TcpIpConnector
            {
                SendTimeout = TimeSpan.FromSeconds(30),
                ReceiveTimeout = TimeSpan.FromSeconds(15)
            };

            return client.Connect(ipAddress, port);
        }

        public virtual TcpIpConnector ConnectToTerminal(string address)
        {
            if (!TryParseConfiguration(address, out ChannelConfiguration configuration))
            {
                throw new InvalidOperationException($"Unable to connect to {address}, invalid TCP/IP connection address.");
            }

            if (!TryConnectToTerminal(configuration.Address, configuration.Port, out var client))
            {
                // A failed connect throws a plain Exception, unlike the InvalidOperationException
                // thrown for a bad address.
                throw new Exception($"Connection to terminal {address} failed");
            }
            Logger.Info("Terminal connected at {TerminalAddress}", address);

            // The cast holds because the base TryConnectToTerminal creates a TcpIpConnector. An
            // override that returns another ITcpIpConnector would make this cast throw
            // InvalidCastException.
            return (TcpIpConnector)client;
        }
    }
}
