/*
 * Frames JSON text onto a TCP connection and splits received bytes back into message strings. Open
 * stores the frame bytes, password and client name, then connects. Send wraps the JSON between
 * StartOfFrame and EndOfFrame and writes it only while connected. Received bytes go into a message
 * buffer, complete messages are taken out using the same frame bytes, and each message longer than
 * two characters is raised through DataReceived. A disconnect is passed on as ClientDisconnected.
 */
using System;
using System.Net;
using System.Text;
using NLog;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.TcpIp;

namespace DeviceIntegrator.Devices.Protocols.Gantner.Controllers
{
    public class JsonInterfaceController : IJsonInterfaceController, IGantnerController
    {
        private readonly TcpIpAsyncConnector _tcpIpAsyncConnector;
        private readonly ConcurrentGatMessageBuffer _gatMessageBuffer;
        private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public event Action<string> DataReceived;
        public event Action ClientDisconnected;

        public JsonInterfaceController()
        {
            this._tcpIpAsyncConnector = new TcpIpAsyncConnector();
            // A connection attempt waits up to five seconds; the receive timeout is one second.
            this._tcpIpAsyncConnector.OpenTimeout = TimeSpan.FromSeconds(5);
            this._tcpIpAsyncConnector.ReceiveTimeout = TimeSpan.FromSeconds(1);
            this._tcpIpAsyncConnector.DataReceived += TcpIpAsyncConnectorDataReceived;
            this._tcpIpAsyncConnector.Disconnected += TcpIpAsyncConnectorDisconnected;

            this._gatMessageBuffer = new ConcurrentGatMessageBuffer();
        }

        public string Target => this._tcpIpAsyncConnector?.Target;

        public bool IsConnected => this._tcpIpAsyncConnector.IsConnected;

        public byte StartOfFrame { get; private set; }

        public byte EndOfFrame { get; private set; }

        public string Password { get; private set; }

        public string ClientName { get; private set; }

        /// <summary>
        /// Open must run before Send or any receive, because it sets the frame bytes both
        /// directions use. The return value is the connection state right after Connect.
        /// </summary>
        public bool Open(IPAddress remoteLocation, int port, byte startOfFrame, byte endOfFrame,
                         string password, string clientName)
        {
            Logger.Debug("Openning..");

            this.StartOfFrame = startOfFrame;
            this.EndOfFrame = endOfFrame;
            this.Password = password;
            this.ClientName = clientName;

            this._tcpIpAsyncConnector.Connect(remoteLocation, port);

            return this._tcpIpAsyncConnector.IsConnected;
        }

        public bool Close()
        {
            Logger.Debug("Closing..");
            this._tcpIpAsyncConnector.Close();

            return !this._tcpIpAsyncConnector.IsConnected;
        }

        public void Send(string json)
        {
            Logger.Debug("Sending {0}", json);
            // When not connected, the JSON is dropped without an error; only the debug log records
            // it.
            if (this._tcpIpAsyncConnector.IsConnected)
            {
                var commandData = this.GetCommandData(json);
                this._tcpIpAsyncConnector.Write(commandData);
            }
        }

        private void TcpIpAsyncConnectorDataReceived(TcpIpAsyncConnector sender, byte[] data)
        {
            using (LoggingManager.SetActionScope("DataReceived::" + sender?.Target))
            {
                try
                {
                    this.ProcessReceivedData(data);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Faield to process received data from the TCP client at {0}",
                                 sender?.Target);
                }
            }
        }

        private void ProcessReceivedData(byte[] receivedData)
        {
            Logger.Debug("TCP client received some data");

            // The buffer is kept across reads, so bytes from several TCP reads are combined before
            // messages are taken out.
            _gatMessageBuffer.AddByteData(receivedData);
            // Loops until the buffer reports no complete message, so a single TCP read can raise
            // several DataReceived events.
            while (_gatMessageBuffer.TryGetMessage(this.StartOfFrame, this.EndOfFrame, out string message))
            {
                Logger.Debug("Processing received message: {0}", message);
                this.HandleReceivedMessage(message);
            }

            Logger.Debug("Finished processing received message");
        }

        private void HandleReceivedMessage(string message)
        {
            try
            {
                // Filter the received messages for any command candidates.
                if (string.IsNullOrEmpty(message) || message.Length <= 2)
                {
                    return;
                }

                DataReceived?.Invoke(message);
            }
            catch (Exception ex)
            {
                // An exception thrown by a subscriber is logged here, so the loop in
                // ProcessReceivedData goes on with the next message.
                Logger.Error(ex, "Failed to invoke the 'data received' event");
            }
        }

        private byte[] GetCommandData(string request)
        {
            var commandData = new System.Collections.Generic.List<byte>();
            try
            {
                // Environment.NewLine sequences are removed before UTF-8 encoding. For example,
                // "{}" becomes four bytes: StartOfFrame, '{', '}', EndOfFrame.
                var commandJson = request.Replace(Environment.NewLine, "");

                commandData = new System.Collections.Generic.List<byte>();
                commandData.Add(this.StartOfFrame);
                commandData.AddRange(Encoding.UTF8.GetBytes(commandJson));
                commandData.Add(this.EndOfFrame);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to convert command to byte array. Command: {0}", request);
            }

            return commandData.ToArray();
        }

        private void TcpIpAsyncConnectorDisconnected(TcpIpAsyncConnector sender)
        {
            Logger.Info("The TCP client ({0}) disconnected", sender.Target);
            ClientDisconnected?.Invoke();
        }
    }
}
