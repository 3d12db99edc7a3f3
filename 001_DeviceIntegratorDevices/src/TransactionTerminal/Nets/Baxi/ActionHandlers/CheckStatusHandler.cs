/*
 * Answers a terminal status query by logging the check and returning the IsConnected value of the
 * client passed to the constructor.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ActionHandlers
{
    [Dependency]
    public sealed class CheckStatusHandler : ICheckStatusHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IBaxiClient _baxiClinet;

        public CheckStatusHandler(IBaxiClient baxiClinet)
        {
            _baxiClinet = baxiClinet;
        }

        /// <summary>
        /// Reads IsConnected at call time and keeps no cached copy, so each call reflects what the
        /// client reports at that moment.
        /// </summary>
        public bool Handle()
        {
            Logger.Info("CheckStatusHandler.Handle:: Terminal status will be checked");
            return _baxiClinet.IsConnected;
        }
    }
}
