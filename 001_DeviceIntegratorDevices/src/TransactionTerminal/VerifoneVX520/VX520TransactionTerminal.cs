/*
 * Device registered as the Verifone VX520 transaction terminal. It delegates to IVX520Terminal:
 * Initialize connects on the configured COM port, status checks read IsConnected, and transactions
 * use the configured currency. Initialize sets the port id that later reconnects in VX520Terminal
 * reuse.
 */
using DeviceIntegrator.Devices.TransactionTerminal.TerminalBase;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using Quaratro.Common.Devices;

namespace DeviceIntegrator.Devices.TransactionTerminal.VerifoneVX520
{
    [Device(DeviceKind.TransactionTerminal, "VX520TransactionTerminal", "Verifone VX520 Transaction Terminal",
        typeof(IVX520Settings))]
    public class VX520TransactionTerminal : BaseTerminal
    {
        private readonly IVX520Terminal _terminal;
        private readonly IVX520Settings _settings;

        public VX520TransactionTerminal(IVX520Terminal terminal, IBaseTerminalSettings baseTerminalSettings, IVX520Settings settings) : base(baseTerminalSettings)
        {
            _terminal = terminal;
            _settings = settings;
        }

        public override bool Initialize()
        {
            return _terminal.ConnectViaSerialPort(_settings.ComPort);
        }

        public override string Address => string.Empty;

        /// <summary>
        /// Both IsConfigured and CheckTerminalStatus read IsConnected, so each may try to reopen
        /// the port and may throw if that fails.
        /// </summary>
        public override bool IsConfigured => _terminal.IsConnected;

        public override bool CheckTerminalStatus()
        {
            return _terminal.IsConnected;
        }

        public override ITransactionResult ExecuteTransaction(TransactionDto dto)
        {
            // Only the amount comes from the dto. Validation, serial and parse exceptions reach
            // the caller, because nothing here catches them.
            VX520TransactionResult result = _terminal.MakeTransaction(dto.Amount, _settings.Currency);
            return new TransactionResult(result);
        }

        public override void Dispose()
        {
            _terminal.Dispose();
        }
    }
}
