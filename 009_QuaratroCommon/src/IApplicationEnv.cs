/*
 * Declares lookups for an application data folder and for a named data file.
 */
namespace Quaratro.Common
{
    public interface IApplicationEnv
    {
        string GetApplicationDataFolder();

        string GetApplicationDataFile(string name);
    }
}
