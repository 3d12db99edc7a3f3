/*
 * A disposable device that returns a fingerprint DTO from one parameterless call.
 */
using DeviceIntegrator.Devices.Biometric;
using DeviceIntegrator.Infrastructure.Devices;
using System;

namespace DeviceIntegrator.Devices.Suprema
{
    public interface IFingerprintReader : IDevice, IDisposable
    {
        public FingerprintDto GetFingerprint();
    }
}
