/*
 * Simulated terminal that approves every payment and refund without a device. Both operations
 * share one reference counter and report the amount multiplied by 100 and rounded. Status checks,
 * initialization and pre-settlement always succeed.
 */
using System;
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;
using System.Collections.Generic;
using NLog;
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.Devices;
using DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Dto;
using DeviceIntegrator.Devices.TransactionTerminal.TerminalBase;

namespace DeviceIntegrator.Devices.TransactionTerminal
{
    [Device(DeviceKind.TransactionTerminal, nameof(VirtualTransactionTerminal), "Virtual Transaction Terminal")]
    public class VirtualTransactionTerminal : ITransactionTerminal, IVirtualDevice, IRefundable, IPreSettelementExecutor
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The counter is incremented before each use, so the first result has reference 2 and
        /// invoice 20, and the next has 3 and 30.
        /// </summary>
        private int _transactionReferenceNumber = 1;

        private readonly IList<DeviceConfig> _config;

        public VirtualTransactionTerminal()
        {
        }

        public bool CheckTerminalStatus()
        {
            return true;
        }

        public bool CanCancelTransaction => false;

        public bool IsConfigured => true;

        public event EventHandler<TerminalStatusEventArgs> TerminalStatusChanged;

        public RefundType SupportedRefunds => RefundType.Amount;

        /// <summary>
        /// Refunds and payments draw from the same counter, so their reference numbers interleave.
        /// </summary>
        public ITransactionResult Refund(RefundRequest request)
        {
            return new OutputTransactionData()
            {
                TransactionStatusOut = TransactionStatusOut.Authorised,
                DiagRequestOut = 0,
                TotalAmountOut = ((int)Math.Round(request.Amount * 100)).ToString(),
                RetrievalReferenceNumOut = (++_transactionReferenceNumber).ToString(),
                InvoiceNumberOut = (_transactionReferenceNumber * 10).ToString()
            };
        }

        public ITransactionResult ExecuteTransaction(TransactionDto transactionDto)
        {
            Logger.Info($"{nameof(VirtualTransactionTerminal)}.{nameof(ExecuteTransaction)}:: Virtual payment => {transactionDto.Amount}.");
            // For example, 12.345 times 100 is 1234.5, and Math.Round on a decimal rounds half to
            // even, giving "1234"; 12.35 gives "1235".
            return new OutputTransactionData()
            {
                TransactionStatusOut = TransactionStatusOut.Authorised,
                DiagRequestOut = 0,
                TotalAmountOut = ((int)Math.Round(transactionDto.Amount * 100)).ToString(),
                RetrievalReferenceNumOut = (++_transactionReferenceNumber).ToString(),
                InvoiceNumberOut = (_transactionReferenceNumber * 10).ToString()
            };
        }

        public void CancelTransaction()
        {
            // Matches CanCancelTransaction being false.
            throw new Exception("Cancellation not supported");
        }

        public object DoAction(params object[] args)
        {
            return null;
        }

        public DeviceKind Kind => DeviceKind.TransactionTerminal;
        public string Name => nameof(VirtualTransactionTerminal);

        public bool Initialize()
        {
            return true;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// No configuration is exposed; an empty array is returned rather than null.
        /// </summary>
        public DeviceConfig[] GetCurrentConfig()
        {
            return new DeviceConfig[0];
        }

        /// <summary>
        /// A fixed address, since no device is connected.
        /// </summary>
        public string Address => "0.0.0.0";

        /// <summary>
        /// A new provider is created on each read. It holds no state, so this has no visible
        /// effect.
        /// </summary>
        public IDailySettlementProvider DailySettlementProvider => new VirtualDailySettlementProvider();

        /// <summary>
        /// Pre-settles like the daily settlement of the virtual provider.
        /// </summary>
        public bool ExecutePreSettlement() => DailySettlementProvider.ProcessTransaction();
    }
}
