/*
 * Static factories that hand out the plain Ok, valued Ok and Error results behind the common
 * IResult interface.
 */
namespace DeviceIntegrator.Infrastructure.BaseTypes.Monads
{
    public static class Result
    {
        public static IResult Ok() => new Ok();

        public static IResult Ok<TOutcome>(TOutcome value) => new Ok<TOutcome>(value);

        public static IResult Error<TError>(TError error) => new Error<TError>(error);
    }
}
