using System;

namespace DeviceIntegrator.Infrastructure.Wrappers
{
    public interface ITime
    {
        /// <summary>
        /// Now gives local time and NowUtc gives universal time. Do not mix the two when comparing.
        /// </summary>
        DateTime Now();

        DateTime NowUtc();

        TimeSpan DiffFromNow(DateTime date);
    }
}
