/*
 * Forwards gate and fingerprint-enrollment requests to a remote gate service. A single channel
 * factory is built from the configured address in the constructor, and each operation runs through
 * its Use method, which opens a new channel for every call. All three enrollment entry points send
 * their remote result through one parser, which maps status and quality onto a FingerprintDto.
 * Dispose releases the factory, so no operation should be called after it.
 */
namespace DeviceIntegrator.Devices.AccessServer;

using System;
using DeviceIntegrator.Devices.Biometric;
using Errors;
using Infrastructure.Configuration.Attributes;
using Infrastructure.Devices;
using NLog;
using Remote;

[Device(Quaratro.Common.Devices.DeviceKind.AccessServer, "AccessServer", "Access Server", typeof(IAccessServerSettings))]
public class AccessServer : IAccessServer
{
    /// <summary>
    /// Minimum quality accepted for an Ok result: quality 39 is returned as InsufficientQuality,
    /// while 40 is accepted with its fingerprint.
    /// </summary>
    private const int QualityThreshold = 40;
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    private readonly IAccessServerSettings _accessServerSettings;
    private readonly AccessServerChannelFactory _accessServerChannelFactory;

    public AccessServer(IAccessServerSettings accessServerSettings)
    {
        _accessServerSettings = accessServerSettings;
        // The address is read only here, so a later change to the setting has no effect on this
        // instance.
        _accessServerChannelFactory = new AccessServerChannelFactory(_accessServerSettings.Address);
    }

    public void OpenGate(string gateName, int time)
    {
        Logger.Debug($"{nameof(AccessServer)}.{nameof(OpenGate)}:: OpenGate: {gateName}, {time}.");
        // Passes null as the first argument and forwards the time unchanged.
        _accessServerChannelFactory.Use(gs => gs.OpenGate(null, gateName, time));
    }

    public void CloseGate(string gateName)
    {
        Logger.Debug($"{nameof(AccessServer)}.{nameof(CloseGate)}:: CloseGate: {gateName}.");
        // Closing is done by setting the gate's state to 0 through SetGateState.
        _accessServerChannelFactory.Use(gs => gs.SetGateState(null, gateName, 0));
    }

    /// <summary>
    /// No connection is checked here; the first failure appears on the first remote call, where Use
    /// logs the exception and rethrows it.
    /// </summary>
    public bool Initialize() => true;

    public void Dispose()
    {
        _accessServerChannelFactory.Dispose();
    }

    public bool HasFingerprintEnrollmentConfiguration()
    {
        // A whitespace-only id counts as not configured, which is the same test EnrollFingerprint
        // applies.
        return !string.IsNullOrWhiteSpace(_accessServerSettings.FingerprintEnrollmentDeviceId);
    }

    public FingerprintDto? EnrollFingerprint()
    {
        // Returns null rather than a DTO, so callers can tell "not configured" apart from a
        // ReaderNotDetected result.
        if (string.IsNullOrWhiteSpace(_accessServerSettings.FingerprintEnrollmentDeviceId))
        {
            return null;
        }

        // Surrounding whitespace is trimmed before the id is sent.
        var deviceId = _accessServerSettings.FingerprintEnrollmentDeviceId.Trim();
        Logger.Info($"{nameof(AccessServer)}.{nameof(EnrollFingerprint)}:: Sending request to AccessServer, device id {deviceId}.");
        var result = _accessServerChannelFactory.Use(gs => gs.EnrollFingerprint(deviceId));

        return ParseEnrollFingerprintResult(result);
    }

    private FingerprintDto? ParseEnrollFingerprintResult(EnrollFingerprintResult? result)
    {
        // A null reply is read as no reader being attached to the access server.
        if (result == null)
        {
            Logger.Info($"{nameof(AccessServer)}.{nameof(ParseEnrollFingerprintResult)}:: AccessServer has no device connected.");
            return new FingerprintDto { FingerprintOperationStatus = FingerprintOperationStatus.ReaderNotDetected };
        }

        if (result.Status == EnrollFingerprintEnum.Ok)
        {
            // Even an Ok status is checked against the threshold: Ok with quality 35 returns
            // InsufficientQuality with quality 35 and no fingerprint.
            if (result.Quality < QualityThreshold)
            {
                Logger.Info($"{nameof(AccessServer)}.{nameof(ParseEnrollFingerprintResult)}:: Fingerprint's quality is insufficient: {result.Quality}");
                // Invalid quality
                return new FingerprintDto { FingerprintOperationStatus = FingerprintOperationStatus.InsufficientQuality, FingerprintQuality = result.Quality };
            }

            return new FingerprintDto { FingerprintOperationStatus = FingerprintOperationStatus.Ok, FingerprintQuality = result.Quality, Fingerprint = result.Fingerprint };
        }

        if (result.Status == EnrollFingerprintEnum.BadQuality)
        {
            Logger.Info($"{nameof(AccessServer)}.{nameof(ParseEnrollFingerprintResult)}:: Fingerprint's quality is insufficient.");
            return new FingerprintDto { FingerprintOperationStatus = FingerprintOperationStatus.InsufficientQuality, FingerprintQuality = result.Quality };
        }

        // Any other status becomes DeviceError and carries the remote error message.
        Logger.Info($"{nameof(AccessServer)}.{nameof(ParseEnrollFingerprintResult)}:: Unknown error occurred in AccessServer: {result.ErrorMessage}");
        return new FingerprintDto { FingerprintOperationStatus = FingerprintOperationStatus.DeviceError, ErrorMessageFromDevice = result.ErrorMessage };
    }

    /// <summary>
    /// Unlike EnrollFingerprint, the device id comes from the caller and is passed on untrimmed and
    /// unchecked.
    /// </summary>
    public FingerprintDto? EnrollFingerprintWith1Image(string deviceId, byte[] image)
    {
        Logger.Debug("EnrollFingerprint: {0}", deviceId);
        var result = _accessServerChannelFactory.Use(gs => gs.EnrollFingerprintWith1Image(deviceId, image));
        return ParseEnrollFingerprintResult(result);
    }

    public FingerprintDto? EnrollFingerprintWith2Image(string deviceId, byte[] image1, byte[] image2)
    {
        Logger.Debug("EnrollFingerprint: {0}", deviceId);
        var result = _accessServerChannelFactory.Use(gs => gs.EnrollFingerprintWith2Image(deviceId, image1, image2));
        return ParseEnrollFingerprintResult(result);
    }
}
