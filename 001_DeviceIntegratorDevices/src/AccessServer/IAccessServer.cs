using DeviceIntegrator.Devices.Biometric;
using DeviceIntegrator.Infrastructure.Devices;

namespace DeviceIntegrator.Devices.AccessServer;

/// <summary>
/// Gate and fingerprint operations of the access server. Failures are reported as DeviceException,
/// not as return values, so callers handle errors by catching rather than checking a result.
/// </summary>
public interface IAccessServer : IDevice, System.IDisposable
{
	/// <summary>
	/// Opens the gate
	/// </summary>
	/// <param name="gateName">gate name</param>
	/// <param name="time">time</param>
	/// <exception cref="DeviceException">An error occured while trying to connect to gateName or an error was returned from the access server</exception>
	void OpenGate(string gateName, int time);

	/// <summary>
	/// Closes the gate
	/// </summary>
	/// <param name="gateName">gatename</param>
	/// <exception cref="DeviceException">An error occured while trying to close gate or an error was returned</exception>
	void CloseGate(string gateName);


	/// <summary>
	/// Check if has configuration for enroll fingerprint
	/// </summary>
	/// <exception cref="DeviceException">An error occurred while execute the task</exception>
	bool HasFingerprintEnrollmentConfiguration();

	/// <summary>
	/// Try to enroll a fingerprint
	/// </summary>
	/// <exception cref="DeviceException">An error occurred while execute the task</exception>
	FingerprintDto EnrollFingerprint();

	/// <summary>
	/// Try to enroll a fingerprint
	/// </summary>
	/// <exception cref="DeviceException">An error occurred while execute the task</exception>
	FingerprintDto EnrollFingerprintWith1Image(string deviceId, byte[] image);

	/// <summary>
	/// Try to enroll a fingerprint
	/// </summary>
	/// <exception cref="DeviceException">An error occurred while execute the task</exception>
	FingerprintDto EnrollFingerprintWith2Image(string deviceId, byte[] image1, byte[] image2);
}
