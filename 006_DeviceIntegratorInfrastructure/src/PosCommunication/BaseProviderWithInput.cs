/*
 * Same call flow as the input-less base provider, except that the caller's input is passed to
 * CreateRequest so the subclass can put it into the request, for example as query parameters.
 * Provide reads the station context, creates a client on the PosWebApi URI with Newtonsoft JSON
 * and adds the Accept and Club headers once the subclass has built the request. It executes the
 * request synchronously and turns a successful typed response into the result through
 * ResolvePayload, or records the response's ErrorMessage when the call fails.
 */
#nullable enable

using DeviceIntegrator.Infrastructure.BaseTypes;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;

namespace DeviceIntegrator.Infrastructure.PosCommunication
{
    /// <summary>
    /// Base provider for PosWebApi providers, that have input parameters.
    /// </summary>
    /// <typeparam name="TInput">The input parameters.</typeparam>
    /// <typeparam name="TResult">The method call result.</typeparam>
    /// <typeparam name="TPayload">The PosWebApi response schema.</typeparam>
    public abstract class BaseProviderWithInput<TInput, TResult, TPayload> : IBaseProviderWithInput<TInput, TResult> where TPayload : new()
    {
        #region Fields

        protected readonly IStationContextProvider _stationContextProvider;

        #endregion

        #region Construction

        protected BaseProviderWithInput(IStationContextProvider stationContextProvider)
        {
            _stationContextProvider = stationContextProvider;
        }

        #endregion

        #region IBaseProviderWithInput implementation

        public Result<TResult> Provide(TInput input)
        {
            var outcome = new Result<TResult>();

            // Read on every call, so each request uses the current URI and club number.
            var stationContext = _stationContextProvider.Get();

            using var client = new RestClient(stationContext.GetPosWebApiUriOrThrow(), configureSerialization: static s => s.UseNewtonsoftJson());

            // The subclass supplies only the path and parameters; the headers below are added to
            // every request.
            var request = CreateRequest(input);
            request.AddHeader("Accept", "application/json");
            request.AddHeader("Club", stationContext.ClubNumber);

            // Exceptions thrown later by ResolvePayload are not caught here and reach the caller.
            var response = client.Execute<TPayload>(request);

            if (response.IsSuccessful)
            {
                outcome.Outcome = ResolvePayload(response);
            }
            else
            {
                // Outcome is not assigned on this path.
                outcome.AddError(response.ErrorMessage);
            }

            return outcome;
        }

        #endregion

        #region Abstactions

        protected abstract RestRequest CreateRequest(TInput input);

        protected abstract TResult ResolvePayload(RestResponse<TPayload> response);

        #endregion
    }
}
