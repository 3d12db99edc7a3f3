/*
 * Carries PC-EFTPOS request and reply messages over a TCP communicator. Outgoing requests are
 * serialised to a string and sent as bytes. Each incoming byte buffer is split into single
 * messages by the extractor, and each message is deserialised. Every non-null reply is raised
 * through ResponseReceived, which the action handlers subscribe to for the length of one exchange,
 * after checking IsConnected.
 */
using System;
using System.Text;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.TcpIp.NewTcpIp;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Infrastructure
{
    /// <summary>
    /// One per build, so the terminal and its action handlers share the connection and its TCP
    /// communicator.
    /// </summary>
    [Dependency]
    public sealed class PCEftPosConnection : IPCEftPosConnection
    {
        private readonly ITcpCommunicatorWithListener _communicator;
        private readonly DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.IPCEftposSerializer _serializer;
        private readonly DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.IPCEftposDeserializer _deserializer;
        private readonly IPCEftPosMessagesExtractor _extractor;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        
        public event EventHandler<ResponseArgs> ResponseReceived;

        public PCEftPosConnection(ITcpCommunicatorWithListener communicator, DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.IPCEftposSerializer serializer,
            DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.IPCEftposDeserializer deserializer, 
            IPCEftPosMessagesExtractor extractor)
        {
            _communicator = communicator;
            _serializer = serializer;
            _deserializer = deserializer;
            _extractor = extractor;
        }

        public bool IsConnected => _communicator.Connected;
        
        /// <summary>
        /// Subscribes before connecting so data arriving at once is not missed; any earlier
        /// subscription is removed first, so calling this twice still raises each reply once.
        /// </summary>
        public void Connect(string ip, int port)
        {
            _communicator.DataReceived -= CommunicatorOnDataReceived;
            _communicator.DataReceived += CommunicatorOnDataReceived;
            _communicator.Connect(ip, port);
        }

        public void Disconnect()
        {
            // The data handler is detached first, so this connection raises no more replies once
            // Disconnect has started.
            _communicator.DataReceived -= CommunicatorOnDataReceived;
            _communicator.Disconnect();
        }

        public void Send<T>(T request) where T : DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Request.RequestBase
        {
            var requestString = _serializer.Serialize(request);
            
            Logger.Info("Request will be send with content: {0}", requestString);
            
            // Encoding.Default is also used by the extractor, so requests and replies are
            // converted with the same code page.
            _communicator.SendRequest(Encoding.Default.GetBytes(requestString));
        }

        /// <summary>
        /// Runs once for each received buffer. A message that fails to deserialise is logged with
        /// its text and rethrown to the outer catch, which logs it and swallows it. The remaining
        /// messages in that buffer are skipped, but the exception never reaches the communicator.
        /// Replies that deserialise to null are dropped without logging.
        /// </summary>
        private void CommunicatorOnDataReceived(object sender, SocketReceivedDataArgs e)
        {
            try
            {
                var bytes = _extractor.Extract(e.Buffer);
                
                Logger.Debug("Received {0} messaged", bytes.Length);
                
                foreach (var s in bytes)
                {
                    try
                    {
                        var response = _deserializer.Deserialize(s);

                        if (response != null)
                            ResponseReceived?.Invoke(this, new ResponseArgs(response));
                    }
                    catch (Exception exception)
                    {
                        Logger.Error(exception, "Exception occurred on processing message '{0}'", s);
                        
                        throw;
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Exception occurred on processing received data");
            }
        }
    }
}
