using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using RestSharp;

namespace DeviceIntegrator.Infrastructure.PDF
{
    /// <summary>
    /// Downloads a stored document from the station's PosWeb API. A failed call gives null, which
    /// the caller treats as a missing document.
    /// </summary>
    [Dependency]
    public sealed class DocumentDownloader : IDocumentDownloader
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IStationContextProvider _stationContextProvider;

        public DocumentDownloader(IStationContextProvider stationContextProvider)
        {
            _stationContextProvider = stationContextProvider;
        }

        public byte[] Get(long documentId)
        {
            var stationContext = _stationContextProvider.Get();
            // The address is resolved on each call, so changes to the station context apply to the
            // next download.
            using var client = new RestClient(stationContext.GetPosWebApiUriOrThrow());

            var request = new RestRequest("FileStore/GetDocument");
            request.AddHeader("Club", stationContext.ClubNumber);
            request.AddQueryParameter("documentId", documentId.ToString());

            var response = client.Execute(request);
            // IsSuccessful is false both for transport errors and for non-success status codes. In
            // either case the failure is logged and null is returned.
            if (!response.IsSuccessful)
            {
                Logger.Error(response.ErrorException, "Failed to download document {0}: {1} {2}", documentId, response.StatusCode, response.ErrorMessage);
                return null;
            }

            // The body is returned as received, with no check of its type or length.
            return response.RawBytes;
        }
    }
}
