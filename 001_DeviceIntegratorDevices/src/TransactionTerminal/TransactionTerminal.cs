/*
 * Provides the shared base for transaction terminals and a generic terminal that delegates to a
 * transaction executor. The generic terminal reads its address from the settings and passes it to
 * the executor in Initialize. It re-raises the executor's status events with itself as sender
 * until Dispose unsubscribes and disposes the executor. Its constructor also creates the daily
 * settlement provider by reflection. Extension methods route signature and confirmation actions to
 * terminals that support them and do nothing for other terminals.
 */
using System;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Devices;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal
{
    public abstract class BaseTransactionTerminal : IDevice
    {
        protected readonly IBaseTransactionTerminalSettings _terminalSettings;

        protected BaseTransactionTerminal(IBaseTransactionTerminalSettings terminalSettings)
        {
            _terminalSettings = terminalSettings;
        }

        protected virtual string ImplementationName => GetType().Name;

        public abstract void Dispose();
        public abstract bool Initialize();

        protected virtual bool CanCancel => false;

        /// <summary>
        /// Hook that lets a subclass adapt the DTO before it reaches the executor. The base version
        /// returns the same instance.
        /// </summary>
        protected virtual TransactionDto GetSpecificTransactionDto(TransactionDto baseTransactionDto) =>
            baseTransactionDto;

        /// <summary>
        /// Terminals that do not override this throw on every cancellation request.
        /// </summary>
        public virtual void CancelTransaction()
        {
            throw new Exception("Cancellation not supported");
        }
    }

    public abstract class TransactionTerminal<TTransactionExecutor, TDailySettlementProvider> : BaseTransactionTerminal, ITransactionTerminal
        where TTransactionExecutor : ITransactionExecutor
        where TDailySettlementProvider : IDailySettlementProvider
    {
        protected readonly TTransactionExecutor TransactionExecutor;
        private readonly TDailySettlementProvider _dailySettlementProvider;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private bool _initialized;

        public event EventHandler<TerminalStatusEventArgs> TerminalStatusChanged;

        public IDailySettlementProvider DailySettlementProvider => _dailySettlementProvider;
        public virtual bool CanCancelTransaction => false;

        protected TransactionTerminal(IBaseTransactionTerminalSettings terminalSettings, TTransactionExecutor transactionExecutor) : base(terminalSettings)
        {
            TransactionExecutor = transactionExecutor;

            // Requires a public constructor that takes the terminal, as
            // VirtualDailySettlementProvider has; otherwise construction fails with
            // MissingMethodException. The provider receives the terminal before the derived
            // class's constructor body has run.
            _dailySettlementProvider = (TDailySettlementProvider)Activator.CreateInstance(typeof(TDailySettlementProvider), this);
        }

        public bool IsConfigured => TransactionExecutor.IsConfigured;
        public string Address => _terminalSettings.Address;

        public virtual ITransactionResult ExecuteTransaction(TransactionDto transactionDto)
        {
            Logger.Trace("{0}::ExecuteTransaction: start", ImplementationName);

            Logger.Debug("{0}::ExecuteTransaction: created transaction data, amount: {1}", ImplementationName, transactionDto.Amount);
            // The executor receives the DTO returned by GetSpecificTransactionDto, which may
            // differ from the argument.
            var result = TransactionExecutor.PerformTransaction(GetSpecificTransactionDto(transactionDto));

            Logger.Trace("{0}::ExecuteTransaction: end", ImplementationName);
            return result;
        }

        public bool CheckTerminalStatus()
        {
            Logger.Debug("{0}::CheckTerminalStatus: checking terminal status", ImplementationName);
            return TransactionExecutor.CheckStatus();
        }

        public override bool Initialize()
        {
            // The executor is initialized before the subscription, so status events raised during
            // its initialization are not forwarded.
            TransactionExecutor.Initialize(Address);
            TransactionExecutor.TerminalStatusChanged += TransactionExecutor_TerminalStatusChanged;

            // Initialize always reports true; failures surface only as exceptions from the
            // executor.
            _initialized = true;

            return _initialized;
        }

        public override void Dispose()
        {
            _initialized = false;

            TransactionExecutor.TerminalStatusChanged -= TransactionExecutor_TerminalStatusChanged;
            TransactionExecutor.Dispose();
        }

        private void TransactionExecutor_TerminalStatusChanged(object sender, TerminalStatusEventArgs e)
        {
            TerminalStatusChanged?.Invoke(this, e);
        }
    }

    public static class TransactionTerminalExtensions
    {
        public static void ProceedTransactionAfterSignatureVerification(this ITransactionTerminal terminal)
        {
            // Does nothing for terminals that do not implement IPaymentSignatureHandler.
            if (terminal is DeviceIntegrator.Devices.TransactionTerminal.TerminalBase.IPaymentSignatureHandler signatureHandler)
                signatureHandler.Accept();
        }

        public static void AbortTransactionAfterSignatureVerification(this ITransactionTerminal terminal)
        {
            if (terminal is DeviceIntegrator.Devices.TransactionTerminal.TerminalBase.IPaymentSignatureHandler signatureHandler)
                signatureHandler.Decline();
        }

        public static void CancelTransaction(this ITransactionTerminal terminal)
        {
            terminal.CancelTransaction();
        }

        public static void PrintCustomerConfirmation(this ITransactionTerminal terminal)
        {
            // Only the terminal type checked here supports this; for any other terminal the call
            // does nothing.
            if (terminal is DeviceIntegrator.Devices.TransactionTerminal.MCX.Straal.StraalTransactionTerminal straalTransactionTerminal)
                straalTransactionTerminal.PrintCustomerConfirmation(true);
        }

        public static void DoNotPrintCustomerConfirmation(this ITransactionTerminal terminal)
        {
            if (terminal is DeviceIntegrator.Devices.TransactionTerminal.MCX.Straal.StraalTransactionTerminal straalTransactionTerminal)
                straalTransactionTerminal.PrintCustomerConfirmation(false);
        }
    }
}
