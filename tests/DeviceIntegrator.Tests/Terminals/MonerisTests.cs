/*
 * Tests the Moneris UX301 and Moneris core terminal code. This covers building purchase commands,
 * parsing purchase replies into results, reading whole frames from a stream, waiting for late
 * final messages, and rejecting corrupted replies. `Frame` and `PurchaseReply` build replies in
 * the UX301 framing: STX, a two-byte length, the body, ETX and an XOR check byte. `Terminal` plays
 * the device on a loopback port for exactly one connection, running a scripted exchange, and
 * returns a client already connected to it. Blocking calls run on long-running tasks with bounded
 * waits, so a stalled read fails the test instead of hanging it.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DeviceIntegrator.Devices.TransactionTerminal;
using DeviceIntegrator.Devices.TransactionTerminal.MonerisCore.Communication;
using DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301;
using DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication;
using DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Builders;
using DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Parsers;
using DeviceIntegrator.Devices.Utilities;
using Quaratro.Common;
using Xunit;

namespace DeviceIntegrator.Tests.Terminals
{
    public class MonerisTests
    {
        /// <summary>STX, big-endian length of the body, the body, ETX and the XOR of everything between STX and ETX.</summary>
        private static byte[] Frame(params byte[] body)
        {
            // The body length is split into a high and a low byte. A 13-byte body, for example,
            // gives 0x00 0x0D. Lengths above 65535 would not fit.
            var framed = new byte[] { 0x02, (byte)(body.Length >> 8), (byte)body.Length }.Concat(body).ToArray();
            // The check byte XORs the length bytes and the body. It is computed before ETX is
            // appended, so ETX is not included.
            return framed.Append((byte)0x03).Append(framed.Skip(1).Aggregate((byte)0, (a, b) => (byte)(a ^ b))).ToArray();
        }

        /// <summary>
        /// The reply body is a fixed five-byte header whose last byte is the ACK (0x06) or NAK
        /// (0x15) under test, followed by the ASCII data.
        /// </summary>
        private static byte[] PurchaseReply(byte ackNak, string data) =>
            Frame(new byte[] { 0x02, 0x0D, 0x00, 0x00, ackNak }.Concat(Encoding.ASCII.GetBytes(data)).ToArray());

        /// <summary>A client connected to a terminal the test plays on a free loopback port, for one connection.</summary>
        private static TcpClient Terminal(Func<NetworkStream, Task> play)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            _ = Task.Run(async () =>
            {
                using var terminal = await listener.AcceptTcpClientAsync();
                await play(terminal.GetStream());
                listener.Stop();
            });
            // The listener accepts one client, runs the script, then stops, so each call serves a
            // single connection.
            return new TcpClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
        }

        [Theory]
        [InlineData(12.34, "001234")]
        [InlineData(0.5, "000050")]
        [InlineData(12345.67, "1234567")]
        public void PurchaseCommand_SendsTheAmountInCents_PaddedToSixDigits(decimal amount, string digits)
        {
            // The amount is converted to cents and zero-padded to at least six digits, for example
            // 0.5 to 50 to "000050". Larger amounts keep all their digits, so 12345.67 becomes the
            // seven digits "1234567".
            var expected = Frame(new byte[] { 0x02, 0x0D, 0x00, 0x00, 0x50 }.Concat(Encoding.ASCII.GetBytes(digits)).ToArray());

            Assert.Equal(expected, new MonerisCommandBuilder().CreatePurchaseTransaction(amount));
        }

        [Theory]
        [InlineData(0x06, "P01", "A", true, TransactionStatusOut.Authorised)]
        [InlineData(0x06, "P02", "D", false, TransactionStatusOut.NotAuthorised)]
        [InlineData(0x06, "P05", "D", false, TransactionStatusOut.Cancelled)]
        [InlineData(0x15, "P08", "A", false, TransactionStatusOut.ConnectionFailure)]
        [InlineData(0x06, "P99", "A", true, TransactionStatusOut.Unknown)]
        public void PurchaseReply_ApprovalAndStatusCode_MapToTheResult(byte ackNak, string status, string approval, bool success, TransactionStatusOut expected)
        {
            // The data fields are separated by 0x1C. Among them, "1250" is expected to be read as
            // the collected amount 12.50, "T-77" as the payment number and "****1234" as the
            // card's public number.
            var reply = PurchaseReply(ackNak, $"{status}\u001C32{approval}\u001C031250\u001C09T-77\u001C05****1234\u001C13VISA");

            // The cases show that the status code decides the outcome: P05 is Cancelled even with
            // approval "D", a NAK gives ConnectionFailure even with approval "A", and an unlisted
            // code such as P99 gives Unknown while `VerifyIsSuccess` still returns true.
            var response = (MonerisTransactionResponse)new MonerisTransactionParser().Parse(reply.ToList());
            var result = new MonerisUxTransactionResult(response);

            Assert.Equal((success, expected, 12.50m, "T-77", "****1234"),
                (result.VerifyIsSuccess(), result.TransactionStatusOut, result.CollectedAmount, result.GetPaymentNumber(), result.CreditCardInfo.Value.PublicNumber));
        }

        [Fact]
        public void PurchaseReply_WhoseLengthHoldsAThree_IsReadWhole()
        {
            // 259 body bytes: the length field is 0x01 0x03.
            var reply = PurchaseReply(0x06, "P01\u001C32A\u001C13" + new string('V', 244));
            using var client = Terminal(async stream =>
            {
                // The played terminal reads the command, sends the reply, then waits for one more
                // byte from the communicator before closing the connection.
                await stream.ReadAsync(new byte[64]);
                await stream.WriteAsync(reply);
                await stream.ReadAsync(new byte[1]);
            });
            var communicator = new MonerisUxCommunicator(new TcpIpHelper(new ApplicationExitCancellationTokenManager()));

            // The read runs on its own thread and is given at most 30 seconds, so a communicator
            // that stops short of the full 259 bytes fails the test.
            var response = Task.Factory.StartNew(() => communicator.Execute<MonerisTransactionParser>(client.GetStream(), new MonerisCommandBuilder().CreatePurchaseTransaction(1m)), TaskCreationOptions.LongRunning);

            Assert.True(response.Wait(30000));
            Assert.True(response.Result.IsSuccess);
        }

        [Fact]
        public void CoreFinalMessage_ComingMoreThanFiveSecondsAfterTheLast_IsAwaited()
        {
            // Each message is prefixed by a two-byte length whose high byte is always zero. This
            // only holds for JSON shorter than 256 bytes, which these messages are.
            static byte[] Message(string json) => new byte[] { 0, (byte)json.Length }.Concat(Encoding.ASCII.GetBytes(json)).ToArray();
            using var client = Terminal(async stream =>
            {
                await stream.ReadAsync(new byte[256]);
                await stream.WriteAsync(Message("{\"completed\":false}"));
                // The cardholder takes a while to present the card.
                await Task.Delay(5500);
                await stream.WriteAsync(Message("{\"status\":\"207\",\"completed\":true}"));
            });

            // The request "{}" is sent, and `Handle` must keep reading past the non-final message
            // and the pause until the completed message containing status 207 arrives.
            var response = new MonerisCommunicator(new ApplicationExitCancellationTokenManager()).Handle(client.GetStream(), "{}");

            Assert.Contains("207", response);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        public void MalformedReply_BadLrcEtxOrAck_IsRejected(int corruption)
        {
            var reply = PurchaseReply(0x06, "P01\u001C32A");
            // Case 1 corrupts the check byte and case 2 corrupts ETX. Case 3 corrupts frame index
            // 7: after STX and the two length bytes, that is the fifth header byte, the ACK.
            var index = corruption switch { 1 => reply.Length - 1, 2 => reply.Length - 2, _ => 7 };
            reply[index] ^= 0xFF;

            Assert.ThrowsAny<Exception>(() => new MonerisTransactionParser().Parse(reply.ToList()));
        }
    }
}
