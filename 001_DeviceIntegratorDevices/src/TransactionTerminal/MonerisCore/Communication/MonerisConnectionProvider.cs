/*
 * Opens a TCP connection to the configured terminal address, passes the request to the
 * communicator and returns its final reply. The whole connect-and-exchange is wrapped in
 * ActionRepeater.RepeatOnError with arguments 3 and 500. The using declaration disposes each
 * connection when its lambda run ends.
 */
using Quaratro.Common;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisCore.Communication
{
    [Dependency]
    public class MonerisConnectionProvider : TcpIpConnectionProvider, IMonerisConnectionProvider
    {
        private readonly IMonerisCoreSettings _monerisCoreSettings;
        private readonly IMonerisCommunicator _monerisCommunicator;

        public MonerisConnectionProvider(IMonerisCoreSettings monerisCoreSettings, IMonerisCommunicator monerisCommunicator)
        {
            _monerisCoreSettings = monerisCoreSettings;
            _monerisCommunicator = monerisCommunicator;
        }

        public string ConnectAndMakeTransaction(string jsonRequest)
        {
            return ActionRepeater.RepeatOnError(
                () =>
                {
                    // Each run of the lambda opens its own connection, so a later run never reuses
                    // a stream left partway through a message.
                    using var connection = ConnectToTerminal(_monerisCoreSettings.Address);
                    return _monerisCommunicator.Handle(connection.GetStream(), jsonRequest);
                }, 3, 500);
        }
    }
}
