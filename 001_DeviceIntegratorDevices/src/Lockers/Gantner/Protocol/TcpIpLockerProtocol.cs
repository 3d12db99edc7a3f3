/*
 * Holds the network endpoint, frame delimiters and optional password for TCP/IP locker protocols.
 * Subclasses read these protected fields after Initialize stores them, and Dispose clears the
 * endpoint.
 */
using System;
using System.Net;

namespace DeviceIntegrator.Devices.Lockers.Gantner.Protocol
{
    public abstract class TcpIpLockerProtocol : LockerProtocol, ITcpIpLockerProtocol
    {
        /// <summary>
        /// IPAddress.None until Initialize runs, and again after Dispose.
        /// </summary>
        protected IPAddress _lockersAddress = IPAddress.None;
        protected Int32 _lockersPort;
        protected Byte _startOfFrame;
        protected Byte _endOfFrame;
        protected String _optionalPassword;

        #region Implementation of ITcpIpLockerProtocol

        public virtual void Initialize(
            IPAddress lockersAddress, 
            Int32 lockersPort, 
            Byte startOfFrame = 0x00, 
            Byte endOfFrame = 0x00,
            String optionalPassword = null)
        {
            _lockersAddress = lockersAddress;
            _lockersPort = lockersPort;
            _startOfFrame = startOfFrame;
            _endOfFrame = endOfFrame;
            _optionalPassword = optionalPassword;
        }

        #endregion

        #region Implementation of IDisposable

        /// <summary>
        /// Only the address and port are reset; the frame bytes and password keep their last
        /// values.
        /// </summary>
        public virtual void Dispose()
        {
            _lockersAddress = IPAddress.None;
            _lockersPort = 0;
        }

        #endregion
    }
}
