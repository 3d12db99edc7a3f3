using System;

namespace DeviceIntegrator.Infrastructure.Update
{
    public interface IUpdateDelayCalculator
    {
        void Increment();

        void Reset();

        /// <summary>
        /// Calculate gives the delay. Increment and Reset change the state it uses.
        /// </summary>
        TimeSpan Calculate();
    }
}
