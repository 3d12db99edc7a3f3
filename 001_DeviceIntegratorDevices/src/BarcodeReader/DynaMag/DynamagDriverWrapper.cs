/*
 * Adapts the event-driven DynaMag driver into blocking calls. Setup subscribes to the driver's
 * events, requests the USB device list, and waits up to four seconds for OnDeviceList to store the
 * list and signal _waiter. Connect opens the first listed device, then sleeps four seconds so the
 * driver's state callback can update _connectionState before IsConnected is read. Close resets the
 * waiter, clears the list, closes any open device and unsubscribes, so Setup, Connect and Close
 * must run in that order. Masked track text from each swipe is raised through CardDataReceived.
 */
namespace DeviceIntegrator.Devices.BarcodeReader.DynaMag;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;
using MTLIB;
using MTSCRANET;
using NLog;

[Dependency]
public sealed class DynamagDriverWrapper : IDynamagDriverWrapper
{
    private const MTConnectionType ConnectionType = MTConnectionType.USB;
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    private readonly IDynamagDriver _driver;
    /// <summary>
    /// Signalled by OnDeviceList and cleared only by Close, so the next Setup waits for a fresh
    /// list.
    /// </summary>
    private readonly ManualResetEvent _waiter;
    /// <summary>
    /// The same four seconds serves both as the Setup wait limit and as the fixed sleep in Connect.
    /// </summary>
    private readonly int _waitForDriverTimeoutInSeconds = 4;
    private MTConnectionState _connectionState;
    /// <summary>
    /// Replaced by the driver's own list reference each time OnDeviceList fires.
    /// </summary>
    private List<MTDeviceInformation> _connectedDevices;

    public DynamagDriverWrapper(IDynamagDriver driver)
    {
        _driver = driver;
        _connectionState = MTConnectionState.Disconnected;
        _connectedDevices = new List<MTDeviceInformation>();
        _waiter = new ManualResetEvent(false);
    }

    public event EventHandler<DynaMagMaskedCardData>? CardDataReceived;

    public List<MTDeviceInformation> ConnectedDevices => _connectedDevices;

    public MTConnectionState ConnectionState => _connectionState;

    public bool IsConnected => _connectionState == MTConnectionState.Connected;

    public void Setup()
    {
        if (_driver.isDeviceConnected())
        {
            throw new InvalidOperationException("A DynaMag driver has been already setup. Must call Close first.");
        }

        _driver.OnDeviceList += OnDeviceList;
        _driver.OnDataReceived += OnDataReceived;
        _driver.OnDeviceConnectionStateChanged += OnDeviceConnectionStateChanged;
        _driver.OnCardDataState += OnCardDataStateChanged;

        Logger.Debug("Connection type set to USB. Waiting for a connected devices...");
        _driver.requestDeviceList(ConnectionType);
        // The wait result is ignored; on timeout the list stays empty and Connect then fails its
        // device-count check.
        _waiter.WaitOne(TimeSpan.FromSeconds(_waitForDriverTimeoutInSeconds));
    }

    public void Connect()
    {
        // At least one device must have been reported during Setup.
        ContractValidation.Equality.IsGreaterThan(_connectedDevices.Count, 0, "There are no connected devices.");
        ContractValidation.Validate(() => !_driver.isDeviceConnected(), "Device is already connected.");

        Logger.Debug($"{nameof(DynamagDriverWrapper)}.{nameof(Connect)}:: Trying to connect to the device: {_connectedDevices.First().Address}");

        _driver.setConnectionType(ConnectionType);
        // Always the first reported device, even when several are listed.
        _driver.setAddress(_connectedDevices.First().Address);

        _driver.openDevice();

        //  wait for the driver to update the state
        Thread.Sleep(TimeSpan.FromSeconds(_waitForDriverTimeoutInSeconds));
    }

    public void Close()
    {
        Logger.Debug($"{nameof(DynamagDriverWrapper)}.{nameof(Close)}:: Closing the driver.");
        // Resetting makes the next Setup block until a new device list arrives, rather than
        // passing straight through on the old signal.
        _waiter.Reset();
        _connectedDevices.Clear();
        if (_driver.isDeviceConnected())
        {
            Logger.Debug($"{nameof(DynamagDriverWrapper)}.{nameof(Close)}:: Device is still connected. Disconneting from the device.");
            _driver.closeDevice();
        }

        _driver.OnDeviceList -= OnDeviceList;
        _driver.OnDataReceived -= OnDataReceived;
        _driver.OnDeviceConnectionStateChanged -= OnDeviceConnectionStateChanged;
        _driver.OnCardDataState -= OnCardDataStateChanged;

        Logger.Debug($"{nameof(DynamagDriverWrapper)}.{nameof(Close)}:: Driver has been closed.");
    }

    private void OnDeviceConnectionStateChanged(object sender, MTConnectionState state)
    {
        // A repeated state is ignored, so only real transitions are logged and stored.
        if (_connectionState == state)
        {
            return;
        }

        Logger.Debug($"{nameof(DynamagDriverWrapper)}.{nameof(OnDeviceConnectionStateChanged)}:: Connection state changed: {_connectionState} => {state}");
        _connectionState = state;
    }

    private void OnDeviceList(object sender, MTConnectionType connectionType, List<MTDeviceInformation> deviceList)
    {
        string devicesSummary = string.Join(Environment.NewLine, deviceList.Select(x => x.Address));

        Logger.Debug($"{nameof(DynamagDriverWrapper)}.{nameof(OnDeviceList)}:: List of connected devices received [{deviceList.Count}]:{Environment.NewLine}{devicesSummary}");

        _connectedDevices = deviceList;
        _waiter.Set();
    }

    private void OnDataReceived(object sender, IMTCardData cardData)
    {
        try
        {
            // A null masked-track value becomes empty and is then dropped by the whitespace check.
            string maskedTrack1 = cardData.getMaskedTracks() ?? string.Empty;

            Logger.Debug($"{nameof(DynamagDriverWrapper)}.{nameof(OnDataReceived)}:: Data received from a reader [{maskedTrack1.Length}]");

            if (string.IsNullOrWhiteSpace(maskedTrack1))
            {
                return;
            }

            DynaMagMaskedCardData result = new DynaMagMaskedCardData(maskedTrack1);
            CardDataReceived?.Invoke(this, result);
        }
        catch (Exception e)
        {
            // Errors, including those thrown by CardDataReceived subscribers, are logged here and
            // not passed back to the driver.
            Logger.Error(e, "Error occurred on data receive from the reader");
        }
    }

    private void OnCardDataStateChanged(object sender, MTCardDataState state)
    {
        Logger.Debug($"{nameof(DynamagDriverWrapper)}.{nameof(OnCardDataStateChanged)}:: Card's data state => {state}.");
    }
}
