/*
 * Exercises the MCX and Straal payment-terminal code. This covers request framing and checksum
 * validation, parsing of close-display and end-of-transaction replies, mapping of terminal
 * statuses to PED states, and device creation through a host container. The end-to-end tests
 * replace the terminal with `Terminal`, a scripted TCP listener on a loopback port. It reads each
 * request up to ETX plus checksum and replies with frames built by `Frame`. Replies to status
 * requests come from a shared queue of statuses, consumed in order across all connections. A
 * TrBegin request is accepted or refused depending on the `begins` flag. Long-running tasks and
 * bounded waits keep a stuck exchange from hanging the test run.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DeviceIntegrator.Devices.TransactionTerminal;
using DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Dto;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Command;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Command.Display;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Mcx;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses.Transaction;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Straal;
using DeviceIntegrator.Infrastructure.Devices;
using Xunit;

namespace DeviceIntegrator.Tests.Terminals
{
    public class McxTests
    {
        /// <summary>
        /// Registers the code-page encodings provider, which .NET Core does not enable by default,
        /// before any test encodes terminal text.
        /// </summary>
        public McxTests() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

        [Fact]
        public void Request_IsFramedBySTXAndETX_WithFieldSeparators_AndAnXorChecksumAfterSTX()
        {
            // The integer argument 7 is written as one character, and `AddEmpty` appends one more,
            // empty field. The frame therefore ends with separator, "7", separator, ETX and the
            // checksum.
            var frame = new RequestBuilderFactory().Create(FunctionIdentifiers.TrStatus).AddIntArgument(7, 1).AddEmpty().Build();

            Assert.Equal((byte)0x02, frame[0]);
            Assert.Equal(new byte[] { 0x1C, (byte)'7', 0x1C, 0x03 }, frame[^5..^1]);
            byte xor = 0;
            // The XOR runs from the byte after STX up to and including ETX, excluding only the
            // checksum byte itself.
            for (var i = 1; i < frame.Length - 1; i++) xor ^= frame[i];
            Assert.Equal(xor, frame[^1]);
            Assert.True(new ResponseValidator().Validate(frame));
            // Inverting every bit of the checksum must make the validator reject an otherwise
            // unchanged frame.
            frame[^1] ^= 0xFF;
            Assert.False(new ResponseValidator().Validate(frame));
        }

        [Theory]
        [InlineData(new byte[] { 0x02, 0x45, 0x30, 0x30, 0x31, 0x33, 0x30, 0x32, 0x30, 0x30, 0x03, 0x55 }, ModuleState.State.Closed)]
        [InlineData(new byte[] { 0x02, 0x45, 0x30, 0x30, 0x31, 0x33, 0x30, 0x32, 0x30, 0x31, 0x03 }, ModuleState.State.Failed)]
        [InlineData(null, ModuleState.State.Error)]
        public void CloseDisplayReply_IsClosedOnlyOnTheSuccessFrame_AndErrorWhenUnreadable(byte[] reply, ModuleState.State expected)
        {
            // A null reply stands for an unreadable response and is expected to give the Error
            // state.
            Assert.Equal(expected, new CloseDisplayResponseParser().Parse(reply).Outcome.Value);
        }

        [Theory]
        [InlineData(TransactionStatus.WaitCard, PedState.StateWaitingCard)]
        [InlineData(TransactionStatus.WaitHost, PedState.Processing)]
        [InlineData(TransactionStatus.ErrorState, PedState.Cancelled)]
        public void TerminalStatus_IsReportedAsThePedState(TransactionStatus status, PedState expected)
        {
            Assert.Equal(expected, status.MapToOutputState());
        }

        [Fact]
        public void Straal_SelectedByName_IsCreatedAndInitialized_AndItsStatusCheckFails_WhenNoTerminalListens()
        {
            // Nothing is expected to listen on loopback port 1, so any connection attempt to the
            // configured address fails.
            var container = TerminalHost.Start("StraalTransactionTerminal", ("CreditCardTerminalIpAddress", "127.0.0.1:1"));

            var terminal = container.GetInstance<IDeviceFactory>().Create<ITransactionTerminal>("StraalTransactionTerminal");
            Assert.IsType<StraalTransactionTerminal>(terminal);
            // `Initialize` is expected to succeed without reaching the terminal, while the status
            // check must surface the connection failure as a `SocketException`.
            Assert.True(terminal.Initialize());
            Assert.Throws<System.Net.Sockets.SocketException>(() => terminal.CheckTerminalStatus());
        }

        [Fact]
        public void StraalEndTransactionReply_WithSuccessButARefusedTransaction_IsNotAuthorised()
        {
            // TrEnd (0x16) answered Success: a purchase, refused, number 7, its details with only the amount 12.
            var reply = new ResponseParser().Parse(Frame("22|0|1|1|7|" + new string(',', 11) + "12" + new string(',', 16))).ToArray();
            // The response code in the second field is Success. The expected result still depends
            // on the refusal in the fourth field, so it must be NotAuthorised.
            var result = new StraalTransactionResult(new EndTransactionResponse(reply, new TransactionDetailsParserFactory()).CreateOutcome());

            Assert.Equal(TransactionStatusOut.NotAuthorised, result.TransactionStatusOut);
        }

        [Fact]
        public void StraalEndTransactionReply_OfTypeThree_IsNoPreAuthorization()
        {
            // Same reply layout as the previous test, but with 3 in the type field. The outcome
            // must not be classed as a pre-authorization.
            var reply = new ResponseParser().Parse(Frame("22|0|3|0|7|" + new string(',', 11) + "12" + new string(',', 16))).ToArray();

            Assert.NotEqual(TransactionTypeId.PreAuthorization, new EndTransactionResponse(reply, new TransactionDetailsParserFactory()).CreateOutcome().TransactionTypeId);
        }

        [Fact]
        public void Mcx_IsConfigured_AndItsStatusCheckAsksTheTerminal()
        {
            // The played terminal answers one status request with Idle and refuses a TrBegin.
            using var played = Terminal(false, (int)TransactionStatus.Idle);
            var container = TerminalHost.Start("McxTerminalIpProvider", ("CreditCardTerminalIpAddress", "127.0.0.1:" + ((IPEndPoint)played.LocalEndpoint).Port));
            var terminal = container.GetInstance<IDeviceFactory>().Create<ITransactionTerminal>("McxTerminalIpProvider");

            Assert.True(terminal.IsConfigured);
            Assert.True(terminal.CheckTerminalStatus());
        }

        [Fact]
        public void McxPurchase_PassesWaitCard_WhoseStatusReplyHasTheChecksumZero()
        {
            // "20|0|1" (WaitCard) XORs to 0x00.
            using var played = Terminal(true, (int)TransactionStatus.Idle, (int)TransactionStatus.WaitCard, (int)TransactionStatus.WaitTrEnd);
            var container = TerminalHost.Start("McxTerminalIpProvider", ("CreditCardTerminalIpAddress", "127.0.0.1:" + ((IPEndPoint)played.LocalEndpoint).Port));
            var executor = container.GetInstance<IMcxTransactionExecutor>();
            var states = new List<short>();
            // Every `StateOut` the executor reports is recorded in order, so the assertion below
            // also checks that Idle raises no event.
            executor.TerminalStatusChanged += (_, e) => states.Add(e.StateOut);

            Assert.NotNull(executor.PerformTransaction(new TransactionDto(new[] { "Payment-M1" }, 12.5m)));
            Assert.Equal(new[] { (short)PedState.StateWaitingCard, (short)TransactionStatus.WaitTrEnd.MapToOutputState() }, states);
        }

        [Fact]
        public void McxPurchase_WhoseBeginningTheTerminalRefuses_IsNotProcessed_RatherThanAwaitingTrEndForever()
        {
            using var played = Terminal(false, (int)TransactionStatus.Idle);
            var container = TerminalHost.Start("McxTerminalIpProvider", ("CreditCardTerminalIpAddress", "127.0.0.1:" + ((IPEndPoint)played.LocalEndpoint).Port));
            var executor = container.GetInstance<IMcxTransactionExecutor>();

            // The purchase runs on its own thread and the test waits at most 30 seconds. A
            // purchase that keeps waiting for TrEnd after a refused TrBegin then fails the test
            // instead of blocking it.
            var purchase = Task.Factory.StartNew(() => executor.PerformTransaction(new TransactionDto(new[] { "Payment-M2" }, 12.5m)), TaskCreationOptions.LongRunning);

            Assert.True(purchase.Wait(30000));
            Assert.Equal(TransactionStatusOut.NotProcessed, purchase.Result.TransactionStatusOut);
        }

        /// <summary>
        /// The test plays the MCX terminal on a free loopback port, each connection on its own: a status
        /// request is answered with the next of the statuses, a TrBegin is accepted when begins is set,
        /// any other request is refused.
        /// </summary>
        private static TcpListener Terminal(bool begins, params int[] statuses)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The queue is shared by every connection the executor opens, and several may be
            // served at once, hence `ConcurrentQueue`.
            var next = new ConcurrentQueue<int>(statuses);
            // Own threads rather than the pool's, which the tests running beside this one may hold.
            _ = Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    // Every accepted client is served on a separate long-running task, so a
                    // connection held open does not stop later ones from being accepted.
                    var client = listener.AcceptTcpClient();
                    _ = Task.Factory.StartNew(() =>
                    {
                        using var _ = client;
                        var stream = client.GetStream();
                        var request = new List<byte>();
                        for (int b; (b = stream.ReadByte()) >= 0;)
                        {
                            request.Add((byte)b);
                            // A request ends with ETX and its checksum.
                            if (request.Count < 2 || request[^2] != 0x03) continue;
                            // The two ASCII characters after STX are the function code, for
                            // example "20" for a status request or "21" for TrBegin.
                            var function = Encoding.ASCII.GetString(request.ToArray(), 1, 2);
                            // A status request with statuses left gets "20|0|status". Every other
                            // request, including a status request once the queue is empty, gets
                            // its code followed by "|1", except TrBegin with `begins` set, which
                            // gets "|0". For example, TrBegin with `begins` false is answered
                            // "21|1".
                            stream.Write(Frame(function == "20" && next.TryDequeue(out var status) ? $"20|0|{status}" : function + (begins && function == "21" ? "|0" : "|1")));
                            request.Clear();
                        }
                    }, TaskCreationOptions.LongRunning);
                }
            }, TaskCreationOptions.LongRunning);
            return listener;
        }

        /// <summary>STX, the fields ('|' separates them), ETX and the XOR of all after STX.</summary>
        private static byte[] Frame(string fields)
        {
            // Each '|' becomes the 0x1C field separator, so callers can write fields readably.
            var frame = Encoding.ASCII.GetBytes("\x02" + fields.Replace('|', '\x1C') + "\x03").ToList();
            // The XOR starts at zero and covers every byte after STX, including ETX, matching the
            // check in the first test.
            frame.Add(frame.Skip(1).Aggregate((byte)0, (x, y) => (byte)(x ^ y)));
            return frame.ToArray();
        }
    }
}
