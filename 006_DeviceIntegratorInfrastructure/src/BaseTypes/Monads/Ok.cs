/*
 * Success case of the results: IsValid and HasValue are fixed to true, and Value keeps whatever
 * the constructor received, with no null check.
 */
namespace DeviceIntegrator.Infrastructure.BaseTypes.Monads
{
    public sealed class Ok<TOutcome> : IOkResult<TOutcome>
    {
        public bool IsValid => true;

        public bool HasValue => true;

        public TOutcome Value { get; }

        public Ok(TOutcome value) => Value = value;
    }
}
