using DeviceIntegrator.Devices.TransactionTerminal;
using DeviceIntegrator.Infrastructure.Devices;
using Xunit;
using Xunit.Abstractions;

namespace DeviceIntegrator.Tests.Terminals
{
    public class ScratchTests
    {
        private readonly ITestOutputHelper _out;
        public ScratchTests(ITestOutputHelper o) => _out = o;

        [Theory]
        [InlineData("AdyenTransactionTerminal")]
        [InlineData("WorldpayTransactionTerminal")]
        [InlineData("GeideaComTransactionTerminal")]
        [InlineData("GeideaTcpIpTransactionTerminal")]
        [InlineData("EspagoTransactionTerminal")]
        [InlineData("CmDotComTransactionTerminal")]
        [InlineData("StraalTransactionTerminal")]
        public void Resolve(string name)
        {
            var c = TerminalHost.Start(name);
            var t = c.GetInstance<IDeviceFactory>().Create<ITransactionTerminal>(name);
            _out.WriteLine($"{t?.GetType().Name} init={t?.Initialize()} status={Try(() => t.CheckTerminalStatus())}");
        }
        private static string Try(System.Func<bool> f) { try { return f().ToString(); } catch (System.Exception e) { return e.GetType().Name + ":" + e.Message; } }
    }
}
