/*
 * Failed result carrying an ErrorValue of type TError alongside the IResult flags.
 */
namespace DeviceIntegrator.Infrastructure.BaseTypes.Monads
{
    public interface IErrorResult<TError> : IResult
    {
        TError ErrorValue { get; }
    }
}
