/*
 * Barcode-reader device built on the DynaMag driver wrapper. Initialize runs Setup and then
 * Connect, subscribes to card data, and returns the wrapper's connection state; on any exception
 * it closes the wrapper and returns false. Each masked card value is passed to the notification
 * handler as a ReaderNotification. Dispose unsubscribes and closes the wrapper, logging errors
 * instead of throwing them.
 */
namespace DeviceIntegrator.Devices.BarcodeReader.DynaMag;

using System;
using Devices.BarcodeReader.Handler;
using Infrastructure.Configuration.Attributes;
using Infrastructure.Devices;
using NLog;

[Device(Quaratro.Common.Devices.DeviceKind.BarcodeComReader, "DynamagReader", "Dynamag Reader", typeof(IBarcodeReaderSettings))]
public sealed class DynamagReader : IDevice, IBarcodeReader
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    private readonly IDynamagDriverWrapper _wrapper;
    private readonly IReaderNotificationReceivedHandler _notificationReceivedHandler;

    public DynamagReader(IDynamagDriverWrapper wrapper, IReaderNotificationReceivedHandler notificationReceivedHandler)
    {
        _wrapper = wrapper;
        _notificationReceivedHandler = notificationReceivedHandler;
    }

    public bool Initialize()
    {
        var result = false;

        try
        {
            Logger.Debug($"{nameof(DynamagReader)}.{nameof(Initialize)}:: Trying to initialize the device.");

            _wrapper.Setup();
            _wrapper.Connect();
            // Subscribes only after Connect succeeds, so swipes raised before this point are not
            // handled. The subscription stays in place even when IsConnected turns out false.
            _wrapper.CardDataReceived += OnCardDataReceived;
            result = _wrapper.IsConnected;
        }
        catch (Exception e)
        {
            Logger.Error(e, $"{nameof(DynamagReader)}.{nameof(Initialize)}:: Failed to initialize the device.");
            // Close works after a partial setup, unhooking whatever driver events Setup managed to
            // attach.
            _wrapper.Close();
        }

        Logger.Debug($"{nameof(DynamagReader)}.{nameof(Initialize)}:: Initialization result => {result}");

        return result;
    }

    public void Dispose()
    {
        try
        {
            Logger.Debug($"{nameof(DynamagReader)}.{nameof(Dispose)}:: Trying to dispose the device.");

            _wrapper.CardDataReceived -= OnCardDataReceived;
            _wrapper.Close();

            Logger.Debug($"{nameof(DynamagReader)}.{nameof(Dispose)}:: The device has been disposed.");
        }
        catch (Exception e)
        {
            Logger.Error(e, $"{nameof(DynamagReader)}.{nameof(Dispose)}:: Failed to dispose the device.");
        }
    }

    private void OnCardDataReceived(object? sender, DynaMagMaskedCardData e)
    {
        try
        {
            // Handler failures are logged and not rethrown into the wrapper's event.
            _notificationReceivedHandler.Handle(new ReaderNotification(e.Value));
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Error occurred on reading card data");
        }
    }
}
