/*
 * Registers SignalR plumbing in the StructureMap container. RegisterHubActivators makes the
 * container create each of ten hub types through StructureMapHubActivator. RegisterHubContexts
 * takes two hub contexts the container can already build and registers those exact objects, so
 * later lookups return the same instances.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection;
using Microsoft.AspNetCore.SignalR;
using SignalRHost;
using SignalRHost.Configuration;
using StructureMap;

namespace DeviceIntegrator
{
    public static class StructureMapExtensions
    {
        /// <summary>
        /// Each call covers one hub type, so only the ten hubs listed here get the
        /// StructureMap-backed activator from this method.
        /// </summary>
        public static void RegisterHubActivators(this IContainer container)
        {
            container.Configure(x => x.For<IHubActivator<NotificationHub>>().Use<StructureMapHubActivator<NotificationHub>>());
            container.Configure(x => x.For<IHubActivator<ConfigurationHub>>().Use<StructureMapHubActivator<ConfigurationHub>>());
            container.Configure(x => x.For<IHubActivator<SignalRHost.FingerprintScanner.FingerprintScannerHub>>().Use<StructureMapHubActivator<SignalRHost.FingerprintScanner.FingerprintScannerHub>>());
            container.Configure(x => x.For<IHubActivator<SignalRHost.Hubs.ApplicationHub>>().Use<StructureMapHubActivator<SignalRHost.Hubs.ApplicationHub>>());
            container.Configure(x => x.For<IHubActivator<SignalRHost.Hubs.CardSupplierHub>>().Use<StructureMapHubActivator<SignalRHost.Hubs.CardSupplierHub>>());
            container.Configure(x => x.For<IHubActivator<SignalRHost.Hubs.FiscalizationControlHub>>().Use<StructureMapHubActivator<SignalRHost.Hubs.FiscalizationControlHub>>());
            container.Configure(x => x.For<IHubActivator<SignalRHost.Hubs.TicketPrinterHub>>().Use<StructureMapHubActivator<SignalRHost.Hubs.TicketPrinterHub>>());
            container.Configure(x => x.For<IHubActivator<SignalRHost.KeyboardReader.MagneticCardUtilityHub>>().Use<StructureMapHubActivator<SignalRHost.KeyboardReader.MagneticCardUtilityHub>>());
            container.Configure(x => x.For<IHubActivator<SignalRHost.ReceiptPrinter.ReceiptPrinterHub>>().Use<StructureMapHubActivator<SignalRHost.ReceiptPrinter.ReceiptPrinterHub>>());
            container.Configure(x => x.For<IHubActivator<SignalRHost.TransactionTerminal.TransactionTerminalHub>>().Use<StructureMapHubActivator<SignalRHost.TransactionTerminal.TransactionTerminalHub>>());
        }

        /// <summary>
        /// The contexts are resolved when this runs, so it must be called once the container can
        /// build IHubContext for these hubs. The NotificationHub context is registered as the
        /// non-generic IHubContext, so code asking for that interface gets the NotificationHub
        /// context.
        /// </summary>
        public static void RegisterHubContexts(this IContainer container)
        {
            var notificationHub = container.GetInstance<IHubContext<NotificationHub>>();
            container.Configure(x => x.For<IHubContext>().Use((IHubContext)notificationHub));

            var cardSupplierHub = container.GetInstance<IHubContext<SignalRHost.Hubs.CardSupplierHub>>();
            // Registering the resolved object fixes this one instance as the answer to every later
            // request for that type.
            container.Configure(x => x.For<IHubContext<SignalRHost.Hubs.CardSupplierHub>>().Use(cardSupplierHub));
        }
    }
}
