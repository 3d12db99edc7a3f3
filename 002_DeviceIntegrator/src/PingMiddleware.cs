/*
 * Middleware that answers a request whose path is exactly /Ping, compared without regard to case,
 * with the plain text body pong and ends the pipeline there. Every other request goes on to the
 * next middleware.
 */
using System;
using System.Threading.Tasks;
using Quaratro.Common.Logs;
using Microsoft.AspNetCore.Http;
using NLog;

namespace DeviceIntegrator
{
    public class PingMiddleware : IMiddleware
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public async Task InvokeAsync(HttpContext context, RequestDelegate next)
        {
            // Only an exact match counts, so /ping/status or /Ping/ is passed on.
            if (context.Request?.Path.HasValue == true && string.Equals(context.Request?.Path.Value, "/Ping", StringComparison.OrdinalIgnoreCase))
            {
                Logger.ForDebugEvent()
                    .Message("PING performed")
                    .SetLogFileScope(LogFile.General, "Ping")
                    .Log();

                await context.Response.WriteAsync("pong");
            }
            else
            {
                await next.Invoke(context);
            }
        }
    }
}
