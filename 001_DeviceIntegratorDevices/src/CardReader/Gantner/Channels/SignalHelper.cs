/*
 * Base for device signalling. SignalDeviceEx plays a sequence of signal parameters in order
 * through the subclass's SignalDevice, and does nothing in silent mode or for a null or empty
 * array.
 */
using DeviceIntegrator.Devices.CardReader.Common;

namespace DeviceIntegrator.Devices.CardReader.Gantner.Channels
{
	public abstract class SignalHelper : ISignalHelper
	{
		protected readonly bool _silentMode;
		protected abstract void SignalDevice(SignalParameter signalPar);
		public SignalHelper(bool silentMode)
		{
			_silentMode = silentMode;
		}

		public void SignalDeviceEx(SignalParameter[] signalPars)
		{
			if (!_silentMode)
			{
				if (signalPars is SignalParameter[] && signalPars.Length > 0)
				{
					foreach (var signalPar in signalPars)
					{
						SignalDevice(signalPar);
					}
				}
			}
		}
	}
}
