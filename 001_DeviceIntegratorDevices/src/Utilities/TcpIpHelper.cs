/*
 * Polls a network stream until it can be written or has data to read, sleeping between attempts
 * and throwing a plain Exception when the attempts run out.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using Quaratro.Common;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace  DeviceIntegrator.Devices.Utilities
{
    [Dependency]
    public class TcpIpHelper: ITcpIpHelper
    {
        private readonly IApplicationExitCancellationTokenManager _cancellationTokenManager;

        public TcpIpHelper(IApplicationExitCancellationTokenManager cancellationTokenManager)
        {
            _cancellationTokenManager = cancellationTokenManager;
        }

        /// <summary>
        /// Makes 3 attempts and checks for application exit before each one; with the default 20 ms
        /// timeout it gives up after about 60 ms.
        /// </summary>
        public void EnsureStreamCanBeWritten(NetworkStream stream, int timeout = 20)
        {
            const int numberOfRetries = 3;
            for (int i = 0; i < numberOfRetries; ++i)
            {
                _cancellationTokenManager.GetCancellationToken().ThrowIfCancellationRequested();
                if (stream.CanWrite)
                    return;
                Thread.Sleep(timeout);
            }
            throw new Exception("Cannot write to network stream");
        }

        public void EnsureStreamCanBeRead(NetworkStream stream, int timeout = 20)
        {
            // The count is fixed at 250 whatever timeout is passed, so the 5-second total holds
            // only for the default 20 ms; this loop does not check the cancellation token.
            const int numberOfRetries = (5*1000)/20; //total time = 5 seconds
            for (int i = 0; i < numberOfRetries; ++i)
            {
                if (stream.CanRead && stream.DataAvailable)
                    return;
                Thread.Sleep(timeout);
            }
            throw new Exception("Cannot read network stream");
        }
    }
}
