using System;
using System.IO;

namespace Quaratro.Common
{
    /// <summary>
    /// Application data lives machine-wide in the common application data folder, under
    /// Quaratro\VelvoLix, the folder that also holds the station's context files.
    /// </summary>
    public sealed class ApplicationEnvironment : IApplicationEnv
    {
        public static ApplicationEnvironment Instance { get; } = new ApplicationEnvironment();

        private ApplicationEnvironment()
        {
        }

        public string GetApplicationDataFolder()
        {
            var folder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Quaratro",
                "VelvoLix");
            Directory.CreateDirectory(folder);
            return folder;
        }

        public string GetApplicationDataFile(string name)
        {
            return Path.Combine(GetApplicationDataFolder(), name);
        }
    }
}
