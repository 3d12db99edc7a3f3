/*
 * Optional reference value, covariant in T; HasValue tells whether Value is present.
 */
namespace DeviceIntegrator.Infrastructure.BaseTypes.Monads
{
    public interface IOptional<out T> where T : class
    {
        T Value { get; }

        bool HasValue { get; }
    }
}
