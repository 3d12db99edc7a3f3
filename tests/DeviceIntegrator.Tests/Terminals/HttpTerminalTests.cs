using DeviceIntegrator.Devices.TransactionTerminal;
using DeviceIntegrator.Devices.TransactionTerminal.CmDotCom;
using DeviceIntegrator.Devices.TransactionTerminal.Espago;
using DeviceIntegrator.Infrastructure.Devices;
using Xunit;

namespace DeviceIntegrator.Tests.Terminals
{
    /// <summary>
    /// Espago and cm.com: payment services reached over HTTP, with no terminal to open at start.
    /// </summary>
    public class HttpTerminalTests
    {
        [Theory]
        [InlineData(true, TransactionStatusOut.Authorised)]
        [InlineData(false, TransactionStatusOut.NotAuthorised)]
        public void EspagoOutcome_FollowsTheReportedValidity(bool isValid, TransactionStatusOut expected)
        {
            Assert.Equal(expected, new EspagoTransactionResult("P1", isValid, 5m).TransactionStatusOut);
        }

        [Fact]
        public void CmDotComWithoutAReply_IsNotAuthorised_WithNothingCollected()
        {
            var result = new CmDotComTransactionResult(null);

            Assert.Equal((TransactionStatusOut.NotAuthorised, 0m), (result.TransactionStatusOut, result.CollectedAmount));
        }

        [Theory]
        [InlineData("EspagoTransactionTerminal", typeof(EspagoTransactionTerminal))]
        [InlineData("CmDotComTransactionTerminal", typeof(CmDotComTransactionTerminal))]
        public void SelectedByName_IsCreatedAndInitialized(string name, System.Type type)
        {
            var terminal = TerminalHost.Start(name).GetInstance<IDeviceFactory>().Create<ITransactionTerminal>(name);

            Assert.IsType(type, terminal);
            Assert.True(terminal.Initialize());
        }
    }
}
