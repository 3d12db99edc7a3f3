/*
 * Sets up the web host that exposes the device hubs over SignalR. It registers a CORS policy that
 * limits which browser pages may call them, tunes SignalR and its JSON payloads, and adds shared
 * singletons. The request pipeline runs CORS first, then the logging and ping middleware, then
 * routing to the hub endpoints. The CORS check reads the station's saved host on each call, so the
 * origin it allows follows the stored configuration.
 */
using System;
using CommonServiceLocator;
using SignalRHost.Hubs;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.DependencyInjection;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using SignalRHost.Configuration;
using SignalRHost.FingerprintScanner;
using SignalRHost.KeyboardReader;
using SignalRHost.ReceiptPrinter;
using SignalRHost.TransactionTerminal;
using StructureMap;

namespace DeviceIntegrator
{
    public class Startup
    {
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddCors(options =>
                options.AddPolicy("PosWeb",
                    policy => policy
                        .SetIsOriginAllowed(IsPosWebOrigin)
                        .AllowAnyMethod()
                        .AllowAnyHeader()
                        .AllowCredentials()));

            services
                .AddSignalR(hubOptions =>
                {
                    // Sends server exception details to calling clients instead of a generic
                    // error.
                    hubOptions.EnableDetailedErrors = true;
                    // Lets one connection have up to 1000 hub calls running at once, so a long
                    // device call does not block that client's other calls.
                    hubOptions.MaximumParallelInvocationsPerClient = 1000;
                    // 10 * 1024 * 1024 = 10,485,760 bytes per incoming message.
                    hubOptions.MaximumReceiveMessageSize = 10 * 1024 * 1024;
                })
                .AddJsonProtocol(options =>
                {
                    // A null policy keeps property names as declared in C# instead of camel-casing
                    // them.
                    options.PayloadSerializerOptions.PropertyNamingPolicy = null;
                    // Enums travel as their names rather than numbers.
                    options.PayloadSerializerOptions.Converters.Add(new System.Text.Json.Serialization.JsonStringEnumConverter());
                });

            services.AddTransient<LoggingMiddleware>();
            services.AddTransient<PingMiddleware>();

            services.AddSingleton<Quaratro.Common.IApplicationExitCancellationTokenManager, Quaratro.Common.ApplicationExitCancellationTokenManager>();

            services.AddSingleton<Quaratro.Common.Cache.IApplicationCache, Quaratro.Common.Cache.ApplicationCache>();

            services.AddSingleton<IWebEndpoint, WebEndpoint>();

        }

        public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {
            // CORS comes first, so preflight requests are answered here and never reach the
            // logging or ping middleware.
            app.UseCors("PosWeb");

            app.UseMiddleware<LoggingMiddleware>();
            app.UseMiddleware<PingMiddleware>();

            app.UseRouting();

            app.UseEndpoints(endpoints =>
            {
                endpoints.MapHub<SignalRHost.Hubs.ApplicationHub>("/applicationHub");
                endpoints.MapHub<SignalRHost.Hubs.CardSupplierHub>("/cardSupplierHub");
                endpoints.MapHub<SignalRHost.Hubs.FiscalizationControlHub>("/fiscalizationControlHub");
                endpoints.MapHub<SignalRHost.Hubs.TicketPrinterHub>("/ticketPrinterHub");
                endpoints.MapHub<SignalRHost.NotificationHub>("/notificationHub");
                endpoints.MapHub<SignalRHost.ReceiptPrinter.ReceiptPrinterHub>("/receiptPrinterHub");
                endpoints.MapHub<SignalRHost.TransactionTerminal.TransactionTerminalHub>("/transactionTerminalHub");
                endpoints.MapHub<SignalRHost.KeyboardReader.MagneticCardUtilityHub>("/magneticCardUtilityHub");
                endpoints.MapHub<SignalRHost.FingerprintScanner.FingerprintScannerHub>("/fingerprintScannerHub");
            });
        }

        /// <summary>
        /// A browser page may call the hubs only from the station's PosWeb, the host saved by its
        /// configuration. A new station, with no host saved yet, takes that first configuration
        /// from any page.
        /// </summary>
        private static bool IsPosWebOrigin(string origin)
        {
            // The host is read on every origin check, so a newly saved host takes effect without a
            // restart.
            var host = ServiceLocator.Current.GetInstance<IStationContextProvider>().Get().Host;
            // Scheme, host and port are compared without regard to letter case, and any path is
            // ignored. A saved host with a path therefore matches an origin with the same scheme,
            // host and port, while a different port fails. If either value does not parse as an
            // absolute URI, the origin is refused.
            return string.IsNullOrWhiteSpace(host)
                || (Uri.TryCreate(host, UriKind.Absolute, out var hostUri)
                    && Uri.TryCreate(origin, UriKind.Absolute, out var originUri)
                    && Uri.Compare(hostUri, originUri, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0);
        }
    }
}
