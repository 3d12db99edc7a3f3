/*
 * Pre-settlement handler whose Handle forwards to the base class's HandleResponse with the
 * argument true, using the connection, print handler and settings given to the base.
 */
using System;
using DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Infrastructure;
using DeviceIntegrator.Devices.TransactionTerminal.Printing.NewPrinting;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.ActionHandlers
{
    [Dependency]
    public sealed class PreSettlementActionHandler : BaseSettlementActionHandler, IPreSettlementActionHandler
    {
        public PreSettlementActionHandler(IPCEftPosConnection connection, IPrintHandler<PrintTextCommand> printHandler, IPCEftPosSettings settings) : base(connection, printHandler, settings)
        {
        }

        public IResult Handle()
        {
            return this.HandleResponse(true);
        }

        public event EventHandler<TerminalStatusEventArgs> PreSettlementStatusChanged;
    }
}
