using DeviceIntegrator.Devices.TransactionTerminal;
using DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Dto;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Command;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Command.Display;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Straal;
using DeviceIntegrator.Infrastructure.Devices;
using Xunit;

namespace DeviceIntegrator.Tests.Terminals
{
    public class McxTests
    {
        [Fact]
        public void Request_IsFramedBySTXAndETX_WithFieldSeparators_AndAnXorChecksumAfterSTX()
        {
            var frame = new RequestBuilderFactory().Create(FunctionIdentifiers.TrStatus).AddIntArgument(7, 1).AddEmpty().Build();

            Assert.Equal((byte)0x02, frame[0]);
            Assert.Equal(new byte[] { 0x1C, (byte)'7', 0x1C, 0x03 }, frame[^5..^1]);
            byte xor = 0;
            for (var i = 1; i < frame.Length - 1; i++) xor ^= frame[i];
            Assert.Equal(xor, frame[^1]);
            Assert.True(new ResponseValidator().Validate(frame));
            frame[^1] ^= 0xFF;
            Assert.False(new ResponseValidator().Validate(frame));
        }

        [Theory]
        [InlineData(new byte[] { 0x02, 0x45, 0x30, 0x30, 0x31, 0x33, 0x30, 0x32, 0x30, 0x30, 0x03, 0x55 }, ModuleState.State.Closed)]
        [InlineData(new byte[] { 0x02, 0x45, 0x30, 0x30, 0x31, 0x33, 0x30, 0x32, 0x30, 0x31, 0x03 }, ModuleState.State.Failed)]
        [InlineData(null, ModuleState.State.Error)]
        public void CloseDisplayReply_IsClosedOnlyOnTheSuccessFrame_AndErrorWhenUnreadable(byte[] reply, ModuleState.State expected)
        {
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
            var container = TerminalHost.Start("StraalTransactionTerminal", ("CreditCardTerminalIpAddress", "127.0.0.1:1"));

            var terminal = container.GetInstance<IDeviceFactory>().Create<ITransactionTerminal>("StraalTransactionTerminal");
            Assert.IsType<StraalTransactionTerminal>(terminal);
            Assert.True(terminal.Initialize());
            Assert.Throws<System.Net.Sockets.SocketException>(() => terminal.CheckTerminalStatus());
        }
    }
}
