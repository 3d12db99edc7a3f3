/*
 * Exposes the ordinary settlement as a parameterless Handle call: it calls the inherited
 * HandleResponse with its default, so sub-code "S" is sent and the caller blocks until the
 * settlement reply arrives or the timeout ends.
 */
using DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Infrastructure;
using DeviceIntegrator.Devices.TransactionTerminal.Printing.NewPrinting;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.ActionHandlers
{
    [Dependency]
    public sealed class DailySettlementActionHandler : BaseSettlementActionHandler, IDailySettlementActionHandler
    {
        public DailySettlementActionHandler(IPCEftPosConnection connection, IPrintHandler<PrintTextCommand> printHandler,
            IPCEftPosSettings settings) : base(connection, printHandler, settings)
        {
        }

        public IResult Handle()  => HandleResponse();
    }
}
