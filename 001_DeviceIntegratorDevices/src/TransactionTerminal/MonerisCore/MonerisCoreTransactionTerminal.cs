/*
 * Registers the Moneris Core semi-integrated terminal as a transaction-terminal device and hands
 * each transaction to the injected executor. The class holds no connection: the status check and
 * Initialize return true without contacting the device, and Dispose does nothing. Each transaction
 * instead opens and closes its own connection through the connection provider. The terminal counts
 * as configured when the settings hold a non-empty address.
 */
using Quaratro.Common;
using Quaratro.Common.Devices;
using DeviceIntegrator.Devices.TransactionTerminal.MonerisCore.Communication;
using DeviceIntegrator.Devices.TransactionTerminal.TerminalBase;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using Newtonsoft.Json;
using DeviceIntegrator.Devices.TransactionTerminal.MonerisCore.Requests;

namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisCore
{
    /// <summary>
    /// The two settings types named here match the two settings parameters taken by the
    /// constructor.
    /// </summary>
    [Device(DeviceKind.TransactionTerminal, "MonerisCoreTransactionTerminal", "Moneris Core Semi-Integrated", typeof(IBaseTerminalSettings), typeof(IMonerisCoreSettings))]
    public class MonerisCoreTransactionTerminal : BaseTerminal
    {
        private readonly IMonerisCoreSettings _monerisCoreSettings;
        private readonly IMonerisTransactionExecutor _transactionExecutor;

        public MonerisCoreTransactionTerminal
        (
            IBaseTerminalSettings settings,
            IMonerisCoreSettings monerisCoreSettings,
            IMonerisTransactionExecutor transactionExecutor
        ) : base(settings)
        {
            _monerisCoreSettings = monerisCoreSettings;
            _transactionExecutor = transactionExecutor;
        }

        public override string Address => _monerisCoreSettings.Address;
        
        public override bool CheckTerminalStatus()
        {
            // No device contact happens here, so an unreachable address only shows up when a
            // transaction runs.
            return true;
        }

        public override bool IsConfigured => !string.IsNullOrEmpty(_monerisCoreSettings.Address);

        public override ITransactionResult ExecuteTransaction(TransactionDto dto)
        {
            return _transactionExecutor.ExecuteTransaction(dto);
        }

        public override void Dispose()
        {
            
        }

        public override bool Initialize()
        {
            return true;
        }
    }
}
