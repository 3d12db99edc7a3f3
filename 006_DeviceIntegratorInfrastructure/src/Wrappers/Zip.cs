/*
 * Extracts every entry of the zip archive at source into the destination directory with
 * SharpZipLib's FastZip; the null filter means no entries are skipped.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using ICSharpCode.SharpZipLib.Zip;

namespace DeviceIntegrator.Infrastructure.Wrappers
{
    [Dependency]
    public class Zip : IZip
    {
        public void ExtractZip(string source, string destination)
        {
            var fastZip = new FastZip();
            
            fastZip.ExtractZip(source, destination, null);
        }
    }
}
