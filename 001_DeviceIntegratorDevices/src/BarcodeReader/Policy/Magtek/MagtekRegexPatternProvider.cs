/*
 * Supplies the fixed list of Magtek read layouts as a lazily built sequence, creating new pattern
 * objects on every enumeration. Order matters, because the payment-card policy uses the first
 * pattern whose InputPattern matches.
 */
using System.Collections.Generic;

namespace DeviceIntegrator.Devices.BarcodeReader.Policy.Magtek
{
    [Infrastructure.DependencyInjection.Attributes.Dependency]
    public class MagtekRegexPatternProvider : IMagtekRegexPatternProvider
    {
        public IEnumerable<MagtekRegexPattern> Provide()
        {
            // Arguments are holder group, card number group, validity group, then the whole-input
            // pattern. The layouts differ in whether the name ends at ^ or =, and in how strictly
            // the trailing fields must be digits.
            yield return new MagtekRegexPattern("\\^(.*)/(.*)\\^", "\\?;(.+)\\=", "\\=(\\d+)", @"^(.+)\^(.*)/(.*)\^(.+)\?;(\d+)\=(\d+)\?$");
            yield return new MagtekRegexPattern("\\^(.*)/(.*?)\\=", "\\?;(.+)\\=", "\\=(.+)", @"^(.+)\^(.*)/(.*)\=(.+)\?;(\d+)\=(\d+)\?$");
            yield return new MagtekRegexPattern("\\^(.*)/(.*)\\^", "^(\\D{1,})(\\d{15,16})\\^", "\\=(.+)", @"^(.+)\^(.*)/(.*)\^(.+)\?;(.+)\=(.+)\?$");
            yield return new MagtekRegexPattern("\\^(.*)/(.*)\\^", "\\?;(.+)\\=", "\\=(.+)", @"^(.+)\^(.*)/(.*)\^(.+)\?;(.+)\=(.+)\?$");
            yield return new MagtekRegexPattern("\\^(.*)/(.*?)\\=", "\\?;(.+)\\=", "\\=(.+)", @"^(.+)\^(.*)/(.*)\=(.+)\?;(.+)\=(.+)\?$");
            yield return new MagtekRegexPattern("\\^(.*)/(.*)\\^", "^(.+)\\^", "\\^(.+)\\?;", @"^(.+)\^(.*)/(.*)\^(.+)\?;(.+)\?$");
        }
    }
}
