/*
 * Forwards a receipt to the configured fiscalization control device and returns the string it
 * gives back, running the work on a pool thread.
 */
using SignalRHost.TransactionTerminal;
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Devices.FiscalizationControl;
using DeviceIntegrator.Infrastructure.Devices;
using Microsoft.AspNetCore.SignalR;
using NLog;
using System;
using System.Threading.Tasks;

namespace SignalRHost.Hubs
{
    public class FiscalizationControlHub : Hub
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IDeviceFactory _deviceFactory;

        private readonly IFiscalizationControlSettings _fiscalizationControlSettings;

        public FiscalizationControlHub(
            IDeviceFactory deviceFactory,
            IFiscalizationControlSettings fiscalizationControlSettings)
        {
            _deviceFactory = deviceFactory;
            _fiscalizationControlSettings = fiscalizationControlSettings;
        }

        public Task<string> RegisterReceipt(SendReceiptDto sendReceiptDto)
        {
            return Task.Run(() =>
            {
                Logger.Trace("FiscalizationControlHub.RegisterReceipt:: INVOKING");
                try
                {
                    // A null receipt is rejected with an Unknown-coded device exception before any
                    // device is created.
                    if (sendReceiptDto == null)
                    {
                        Logger.Error("FiscalizationControlHub.RegisterReceipt:: Argument sendReceiptDto is null.");
                        throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.FiscalizationControl, ErrorCodeEnum.Unknown));
                    }

                    // The device is resolved from the selected setting on each call, and its
                    // SendReceipt result becomes the method's result.
                    return _deviceFactory.Create<IFiscalizationControl>(_fiscalizationControlSettings
                                                                            .FiscalizationControlSelected)
                                         .SendReceipt(sendReceiptDto);
                }
                catch (Exception ex)
                {
                    // Every exception, including the null-argument one above, is logged with its
                    // message and rethrown through CreateDeviceException with the
                    // fiscalization-control prefix; the trace entry in finally is written on
                    // success and failure alike.
                    Logger.Error(ex, "FiscalizationControlHub.RegisterReceipt:: {0}", ex.Message);
                    throw ex.CreateDeviceException(ErrorPrefixEnum.FiscalizationControl);
                }
                finally
                {
                    Logger.Trace("FiscalizationControlHub.RegisterReceipt:: INVOKED");
                }
            });
        }
    }
}
