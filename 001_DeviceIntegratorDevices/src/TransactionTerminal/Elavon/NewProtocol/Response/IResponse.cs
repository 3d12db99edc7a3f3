/*
 * A response hands its data to an outcome builder to produce a TOutcome.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response
{
    public interface IResponse<TOutcome>
    {
        TOutcome GetOutcome(Outcomes.IOutcomeBuilder<TOutcome> builder);
    }
}
