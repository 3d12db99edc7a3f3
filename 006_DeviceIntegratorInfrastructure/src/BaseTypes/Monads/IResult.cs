/*
 * Base of the result types: only the IsValid and HasValue flags.
 */
namespace DeviceIntegrator.Infrastructure.BaseTypes.Monads
{
    public interface IResult
    {
        bool IsValid { get; }

        bool HasValue { get; }
    }
}
