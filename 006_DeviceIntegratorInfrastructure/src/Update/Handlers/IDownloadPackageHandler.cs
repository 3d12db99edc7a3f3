#nullable enable
using System;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace DeviceIntegrator.Infrastructure.Update.Handlers
{
    public interface IDownloadPackageHandler
    {
        /// <summary>
        /// downloadUri may be null, and the result is optional, so callers must handle absence.
        /// </summary>
        IOptional<Uri> Handle(Uri? downloadUri, string updateDirectory, string newVersion);
    }
}
