using System.Text;
using DeviceIntegrator.Devices.TransactionTerminal;
using DeviceIntegrator.Devices.TransactionTerminal.Geidea;
using DeviceIntegrator.Devices.TransactionTerminal.Geidea.Madaapi;
using DeviceIntegrator.Devices.TransactionTerminal.Geidea.Result;
using DeviceIntegrator.Infrastructure.Devices;
using Xunit;

namespace DeviceIntegrator.Tests.Terminals
{
    public class GeideaTests
    {
        private static byte[] Field(string value, int size)
        {
            var buffer = new byte[size];
            Encoding.ASCII.GetBytes(value).CopyTo(buffer, 0);
            return buffer;
        }

        [Theory]
        [InlineData(MadaapiResult.Success, "000", TransactionStatusOut.Authorised, 10.50)]
        [InlineData(MadaapiResult.Success, "051", TransactionStatusOut.NotAuthorised, 0)]
        [InlineData(MadaapiResult.Success, "", TransactionStatusOut.NotAuthorised, 0)]
        [InlineData(MadaapiResult.PinQuit, "000", TransactionStatusOut.Cancelled, 0)]
        [InlineData(MadaapiResult.NoResponseReceived, "", TransactionStatusOut.NotAuthorised, 0)]
        public void TerminalAnswer_IsApprovedOnlyWithSuccessAndAnApprovedCode_AmountInMinorUnits(MadaapiResult result, string code, TransactionStatusOut expected, decimal amount)
        {
            var buffers = new MadaapiOutputBuffers(Field("1234", 23), Field("1050", 13), new byte[7], new byte[13], new byte[5],
                Field("RRN1", 13), new byte[7], Field(code, 4), new byte[17], Field("MC", 3), new byte[16], new byte[17],
                new byte[13], new byte[10], new byte[1]);

            var outcome = new GeideaTransactionResultProvider().Provide(new MadaapiResponse(result, buffers)).Outcome;

            Assert.Equal((expected, amount), (outcome.TransactionStatusOut, outcome.CollectedAmount));
        }

        [Theory]
        [InlineData("GeideaComTransactionTerminal", typeof(GeideaComTransactionTerminal))]
        [InlineData("GeideaTcpIpTransactionTerminal", typeof(GeideaTcpIpTransactionTerminal))]
        public void SelectedByName_IsCreated_AndAnswersNotConnected_WithNoTerminalAttached(string name, System.Type type)
        {
            // The TCP/IP terminal at this machine (port 6100), the serial one at COM0: neither opens.
            var terminal = TerminalHost.Start(name, ("CreditCardTerminalIpAddress", "127.0.0.1")).GetInstance<IDeviceFactory>().Create<ITransactionTerminal>(name);

            Assert.IsType(type, terminal);
            // The start only needs the connection check to run; the status check reports the terminal absent.
            Assert.True(terminal.Initialize());
            Assert.False(terminal.CheckTerminalStatus());
        }
    }
}
