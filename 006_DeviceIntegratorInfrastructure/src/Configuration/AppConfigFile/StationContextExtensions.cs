/*
 * Builds the absolute PosWebApi address from the station's Host; the Try form logs and reports
 * failure, and the other form throws on it.
 */
using NLog;
using System;

namespace DeviceIntegrator.Infrastructure.Configuration.AppConfigFile
{
    public static class StationContextExtensions
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static bool TryGetPosWebApiUri(this StationContext context, out Uri posWebApiUri)
        {
            // A null context is treated like an unset host.
            var companyHost = context?.Host;

            if (string.IsNullOrWhiteSpace(companyHost))
            {
                Logger.Error("The company host url is not configured.");
                posWebApiUri = null;
                return false;
            }

            var uriString = companyHost + "/PosWebApi/api";

            if (!Uri.TryCreate(uriString, UriKind.Absolute, out posWebApiUri))
            {
                Logger.Error("Unable to convert '{0}' to uri", uriString);
                return false;
            }

            return true;
        }

        public static Uri GetPosWebApiUriOrThrow(this StationContext context)
        {
            if (TryGetPosWebApiUri(context, out Uri posWebApiUri))
                return posWebApiUri;

            // Failure details are only in the log written by TryGetPosWebApiUri.
            throw new InvalidOperationException("Unable to get PosWeb API uri, check logs and configuration.");
        }
    }
}
