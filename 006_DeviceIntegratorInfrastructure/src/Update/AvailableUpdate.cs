/*
 * Immutable record of one update found by the checker: the version label, where its package can be
 * downloaded from, and the local directory it is unpacked into.
 */
using System;

namespace DeviceIntegrator.Infrastructure.Update
{
    public class AvailableUpdate
    {
        public string Version { get; }
        public Uri DownloadUri { get; }
        public string UpdateDirectory { get; }

        public AvailableUpdate(string version, Uri downloadUri, string updateDirectory)
        {
            Version = version;
            DownloadUri = downloadUri;
            UpdateDirectory = updateDirectory;
        }
    }
}
