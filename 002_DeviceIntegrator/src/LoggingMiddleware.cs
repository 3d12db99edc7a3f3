/*
 * ASP.NET Core middleware that writes a debug entry for each request to the general log file,
 * holding the encoded URL and the caller's remote address and port, then passes the request on. An
 * exception from any later middleware is logged as an error with its details and rethrown.
 */
using System;
using System.Threading.Tasks;
using Quaratro.Common.Logs;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using NLog;

namespace DeviceIntegrator
{
    public class LoggingMiddleware : IMiddleware
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public async Task InvokeAsync(HttpContext context, RequestDelegate next)
        {
            try
            {                
                Logger.ForDebugEvent()
                    .Message("Handling request: {0}", new { URL = context?.Request.GetEncodedUrl(), Path = context?.Connection.RemoteIpAddress + ":" + context?.Connection.RemotePort })
                    .SetLogFileScope(LogFile.General)
                    .Log();

                await next.Invoke(context);
            }
            catch (Exception e)
            {
                Logger.ForErrorEvent()
                    .Exception(e)
                    .Message("Unhandled exception occurred")
                    .SetLogFileScope(LogFile.General)
                    .Log();

                // Rethrowing keeps the failure visible to outer middleware and the host, so this
                // class only records errors and never handles them.
                throw;
            }
        }
    }
}
