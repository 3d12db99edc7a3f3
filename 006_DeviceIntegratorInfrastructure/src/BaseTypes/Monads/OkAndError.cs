/*
 * Two result markers: Ok is always valid and carries no value, while Error is never valid and
 * carries only an error payload of any type.
 */
namespace DeviceIntegrator.Infrastructure.BaseTypes.Monads
{
    public sealed class Ok : IResult
    {
        public bool IsValid => true;
        public bool HasValue => false;
    }

    public sealed class Error<TError> : IErrorResult<TError>
    {
        public TError ErrorValue { get; }
        public bool IsValid => false;
        public bool HasValue => false;

        public Error(TError errorValue)
        {
            ErrorValue = errorValue;
        }
    }
}
