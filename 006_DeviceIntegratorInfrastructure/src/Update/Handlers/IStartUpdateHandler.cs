using System;

namespace DeviceIntegrator.Infrastructure.Update.Handlers
{
    public interface IStartUpdateHandler
    {
        /// <summary>
        /// Starts the update from the package at input, within updateDirectory.
        /// </summary>
        void Handle(Uri input, string updateDirectory);
    }
}
