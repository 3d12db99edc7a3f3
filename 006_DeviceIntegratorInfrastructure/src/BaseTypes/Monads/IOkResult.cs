/*
 * Successful result exposing its outcome as Value alongside the IResult flags.
 */
namespace DeviceIntegrator.Infrastructure.BaseTypes.Monads
{
    public interface IOkResult<TOutcome> : IResult
    {
        TOutcome Value { get; }
    }
}
