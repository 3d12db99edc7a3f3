/*
 * Runs one PosWebApi call for providers that take no input. Provide reads the station context and
 * builds a client on its PosWebApi URI with Newtonsoft JSON. The subclass builds the request
 * through CreateRequest, and the shared headers are added after it. On success the typed response
 * goes to the subclass's ResolvePayload; otherwise the response's ErrorMessage is recorded as an
 * error in the Result.
 */
#nullable enable

using DeviceIntegrator.Infrastructure.BaseTypes;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;

namespace DeviceIntegrator.Infrastructure.PosCommunication
{
    /// <summary>
    /// Base provider for PosWebApi providers, that do not have input parameters.
    /// </summary>
    /// <typeparam name="TResult">The method call result.</typeparam>
    /// <typeparam name="TPayload">The PosWebApi response schema.</typeparam>
    public abstract class BaseProvider<TResult, TPayload> : IBaseProvider<TResult> where TPayload : new()
    {
        #region Fields

        protected readonly IStationContextProvider _stationContextProvider;

        #endregion

        #region Construction

        protected BaseProvider(IStationContextProvider stationContextProvider)
        {
            _stationContextProvider = stationContextProvider;
        }

        #endregion

        #region IBaseProvider implementation

        public Result<TResult> Provide()
        {
            var outcome = new Result<TResult>();

            // Read on every call, so each request uses the current URI and club number.
            var stationContext = _stationContextProvider.Get();

            // A new client per call, disposed when Provide returns.
            using var client = new RestClient(stationContext.GetPosWebApiUriOrThrow(), configureSerialization: static s => s.UseNewtonsoftJson());

            var request = CreateRequest();
            request.AddHeader("Accept", "application/json");
            request.AddHeader("Club", stationContext.ClubNumber);

            // Synchronous: it blocks until the response arrives. Exceptions thrown by
            // ResolvePayload are not caught here and reach the caller.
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

        #region Abstractions

        protected abstract RestRequest CreateRequest();

        protected abstract TResult ResolvePayload(RestResponse<TPayload> response);

        #endregion
    }
}
