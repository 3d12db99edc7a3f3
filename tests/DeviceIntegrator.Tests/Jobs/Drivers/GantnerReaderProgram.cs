using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using DeviceIntegrator.Tests.Host;
using Xunit;

namespace DeviceIntegrator.Tests.Jobs.Drivers
{
    /// <summary>The program with the Gantner5250BCardReader on the DirectConnect service the test plays.</summary>
    public sealed class GantnerReaderProgram : RunningProgram, IDisposable
    {
        /// <summary>
        /// Builds the service first, because the program's test data needs the service's port
        /// before the base constructor starts the program.
        /// </summary>
        public GantnerReaderProgram() : this(new DirectConnectService())
        {
        }

        /// <summary>
        /// A private constructor lets the one service instance be passed to the base call for its
        /// port and also be kept in Service.
        /// </summary>
        private GantnerReaderProgram(DirectConnectService service)
            : base(TestDataFile("Jobs/Drivers/posweb.gantner.json", ("DirectConnectPort", service.Port)), new Dictionary<string, string>())
        {
            Service = service;
        }

        public DirectConnectService Service { get; }

        /// <summary>
        /// Disposes the program first and then stops the service's listener.
        /// </summary>
        void IDisposable.Dispose()
        {
            Dispose();
            Service.Dispose();
        }
    }

    /// <summary>
    /// The DirectConnect service, as the reader's channel sees it: JSON commands framed by STX and ETX over TCP.
    /// It logs every client in, answers each request as successful, keeps the reader's properties and the
    /// locker data of the card on the reader, and sends a card-detected notification on <see cref="PlaceCard"/>.
    /// </summary>
    public sealed class DirectConnectService : IDisposable
    {
        /// <summary>
        /// Port 0 lets the OS pick a free loopback port, which Port reads back once Start has run.
        /// </summary>
        private readonly TcpListener _listener = new(IPAddress.Loopback, 0);
        /// <summary>
        /// Defaults that CR_GetCardReaderPropertiesRequest returns until a
        /// CR_SetCardReaderPropertyRequest replaces them.
        /// </summary>
        private readonly Dictionary<string, JsonNode> _properties = new() { ["AutoScanEnabled"] = false, ["AutoScanInterval"] = 500 };
        /// <summary>
        /// Holds only the latest accepted client, and Write always sends to it. It stays null until
        /// a client connects, so PlaceCard before then throws.
        /// </summary>
        private NetworkStream _client;

        public DirectConnectService()
        {
            _listener.Start();
            // Not awaited: the accept loop runs in the background for the service's lifetime.
            Task.Run(Serve);
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        /// <summary>The card's locker data, as the reader last wrote it.</summary>
        public JsonObject Locker { get; private set; } = new()
        {
            ["BatteryStatus"] = 3, ["CRCInvalid"] = false, ["ExpiryDate"] = "2025-06-30T00:00:00", ["LockerOneInUse"] = true,
            ["LockerOneNumber"] = 17, ["LockerTwoInUse"] = false, ["LockerTwoNumber"] = 0, ["SegmentCertificateEnabled"] = false,
        };

        /// <summary>False: write requests get no response, as when the card leaves the reader mid-write.</summary>
        public bool AnswerWrites { get; set; } = true;

        /// <summary>Captions of the requests received, in order.</summary>
        public ConcurrentQueue<string> Received { get; } = new();

        /// <summary>
        /// An unsolicited notification with no RequestId. It needs a connected client.
        /// </summary>
        public void PlaceCard(string uid) => Write(new JsonObject
        {
            ["Caption"] = "CR_CardDetectedNotification", ["Id"] = Guid.NewGuid(),
            ["Parameters"] = new JsonObject { ["CardUniqueNumber"] = uid, ["CardMemberNumber"] = "" },
        });

        private async Task Serve()
        {
            // Serves one client at a time. The next accept happens only after the current client
            // closes, which makes ReadAsync return 0.
            while (true)
            {
                using var client = await _listener.AcceptTcpClientAsync();
                _client = client.GetStream();
                var frame = new List<byte>();
                var buffer = new byte[4096];
                int read;
                // A frame may span several reads, or one read may hold several frames, so bytes
                // gather in frame across reads.
                while ((read = await _client.ReadAsync(buffer)) > 0)
                {
                    foreach (var b in buffer.Take(read))
                    {
                        // STX (0x02) drops any partial bytes and starts a frame. ETX (0x03) ends
                        // it, and the gathered bytes are parsed as UTF-8 JSON.
                        if (b == 0x02) frame.Clear();
                        else if (b != 0x03) frame.Add(b);
                        else Answer(JsonNode.Parse(Encoding.UTF8.GetString(frame.ToArray())).AsObject());
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the read loop, so responses go out in the order the requests arrived.
        /// </summary>
        private void Answer(JsonObject request)
        {
            var caption = request["Caption"].GetValue<string>();
            // Null when a request has no Parameters; only the cases below that need it read it.
            var parameters = request["Parameters"] as JsonObject;
            Received.Enqueue(caption);
            var result = new JsonObject();
            switch (caption)
            {
                // The login reply has its own shape, with LoggedIn and without RequestStatus or
                // Parameters.
                case "AuthenticationRequestA":
                    Write(new JsonObject { ["Caption"] = "AuthenticationResponseA", ["Id"] = Guid.NewGuid(), ["RequestId"] = request["Id"].DeepClone(), ["LoggedIn"] = true });
                    return;
                case "CR_SetCardReaderPropertyRequest":
                    // Cloned because a JsonNode can have only one parent, and this value still
                    // belongs to the request.
                    _properties[parameters["propertyName"].GetValue<string>()] = parameters["value"].DeepClone();
                    break;
                case "CR_GetCardReaderPropertiesRequest":
                    result["LastErrorCode"] = "";
                    // Each stored value is cloned so it never becomes attached to the response
                    // object.
                    foreach (var (name, value) in _properties) result[name] = value.DeepClone();
                    break;
                case "CR_GetLockerInfoRequest":
                    result = (JsonObject)Locker.DeepClone();
                    break;
                case "CR_WriteLockerInfoLegicRequest":
                    // No reply at all, and Locker keeps its previous data.
                    if (!AnswerWrites) return;
                    Locker = (JsonObject)parameters["lockerInfo"].DeepClone();
                    result["Result"] = true;
                    break;
            }
            // Every other caption, including unknown ones, gets an empty successful reply.
            // "CR_SetBeepOnRequest1" becomes "CR_SetBeepOnResponse1".
            Write(new JsonObject
            {
                ["Caption"] = caption.Replace("Request", "Response"), ["Id"] = Guid.NewGuid(), ["RequestId"] = request["Id"].DeepClone(),
                ["RequestStatus"] = new JsonObject { ["Successful"] = true }, ["Parameters"] = result,
            });
        }

        private void Write(JsonObject command)
        {
            var frame = new byte[] { 0x02 }.Concat(Encoding.UTF8.GetBytes(command.ToJsonString())).Append((byte)0x03).ToArray();
            // Write is called from the read loop and from the test thread through PlaceCard; the
            // lock keeps their frames from interleaving.
            lock (_listener) _client.Write(frame);
        }

        public void Dispose() => _listener.Stop();
    }

    /// <summary>
    /// One GantnerReaderProgram is shared by every test in this collection, and those tests never
    /// run in parallel.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public sealed class GantnerReaderCollection : ICollectionFixture<GantnerReaderProgram>
    {
        public const string Name = "Gantner card reader";
    }
}
