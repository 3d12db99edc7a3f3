using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DeviceIntegrator.Devices.TransactionTerminal;
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay;
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Request;
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Responses;
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Responses.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Serialization;
using DeviceIntegrator.Infrastructure.Devices;
using Xunit;

namespace DeviceIntegrator.Tests.Terminals
{
    public class WorldPayTests
    {
        [Fact]
        public void SaleRequest_IsWrittenAsNumberedLines_WithDotDecimalAmount()
        {
            // Blank lines are dropped, so a trailing newline does not add an empty element.
            var lines = new WorldPaySerializer().Serialize(new TransactionRequest("REF1", 12.5m))
                .Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);

            // Parameters come out in this order; 12.5 is written with two decimals and a dot,
            // whatever the current culture.
            Assert.Equal(new[] { "98=REF1", "2=0", "38=12.50", "99=0" }, lines);
        }

        /// <summary>
        /// Each reply line is "number=value". The amount 1250 comes back unconverted, codes 5 and
        /// 32 both mean NotAuthorised, and text without pairs gives UnableToAuthorise with amount
        /// 0.
        /// </summary>
        [Theory]
        [InlineData("3=1\n38=1250\n98=R7\n99=0", TransactionStatusOut.Authorised, 1250)]
        [InlineData("3=5\n98=R7\n99=0", TransactionStatusOut.NotAuthorised, 0)]
        [InlineData("3=32\n98=R7\n99=0", TransactionStatusOut.NotAuthorised, 0)]
        [InlineData("3=9\n98=R7\n99=0", TransactionStatusOut.Cancelled, 0)]
        [InlineData("garbage without pairs", TransactionStatusOut.UnableToAuthorise, 0)]
        public void RefundReply_IsReadByParameterNumber_AndMappedToTheOutcome(string reply, TransactionStatusOut expected, int amount)
        {
            var response = new WorldPayDeserializer().Deserialize<RefundResponse>(reply);

            Assert.Equal((expected, amount), (response.TransactionResult.ToTransactionStatusOut(), response.TotalAmount));
        }

        [Fact]
        public void SelectedByName_IsCreatedAndInitialized_AndItsStatusCheckFails_WhenNoTerminalListens()
        {
            // Nothing is expected to listen on port 1. Initialize still returns true, so it does
            // not reach the terminal, while the status check must fail.
            var container = TerminalHost.Start("WorldpayTransactionTerminal", ("Terminal.Worldpay.ServicePort", "1"));

            var terminal = container.GetInstance<IDeviceFactory>().Create<ITransactionTerminal>("WorldpayTransactionTerminal");
            Assert.IsType<WorldpayTransactionTerminal>(terminal);
            Assert.True(terminal.Initialize());
            Assert.ThrowsAny<InvalidOperationException>(() => terminal.CheckTerminalStatus());
        }

        [Fact]
        public void StatusCheck_Succeeds_AfterACheckTheTerminalDidNotAnswer()
        {
            // Port 0 lets the system choose a free port.
            using var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var container = TerminalHost.Start("WorldpayTransactionTerminal", ("Terminal.Worldpay.ServicePort", ((IPEndPoint)listener.LocalEndpoint).Port.ToString()));
            var terminal = container.GetInstance<IDeviceFactory>().Create<ITransactionTerminal>("WorldpayTransactionTerminal");
            // The terminal leaves the first status request unanswered and answers the next "not busy".
            var played = Task.Run(() =>
            {
                // The first connection is accepted and held without a reply, which makes the first
                // check end in an IOException.
                using var unanswered = listener.AcceptTcpClient();
                using var client = listener.AcceptTcpClient();
                client.GetStream().Read(new byte[1024]);
                // Written only after a request has been read, so the second check sees a reply to
                // its own request.
                client.GetStream().Write(Encoding.UTF8.GetBytes("3=43\n99=0"));
            });

            Assert.ThrowsAny<IOException>(() => terminal.CheckTerminalStatus());
            Assert.True(terminal.CheckTerminalStatus());
            // Waiting surfaces any failure on the listener side.
            played.Wait();
        }
    }
}
