/*
 * Reduces a URI to its scheme and host, dropping port, path, query and fragment.
 */
using System;

namespace DeviceIntegrator.Infrastructure.Extension
{
    public static class UriExtensions
    {
        
        public static Uri GetSchemeAndHost(this Uri uri)
        {
            return new Uri(uri.Scheme + Uri.SchemeDelimiter + uri.Host);
        }
    }
}
