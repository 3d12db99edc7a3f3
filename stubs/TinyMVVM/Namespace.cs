// Stand-in for the TinyMVVM library: EpsonPrinterProvider imports the namespace and uses no member
// of it, so the namespace is all there is (an internal type is what makes it exist).
namespace TinyMVVM
{
    internal static class Namespace
    {
    }
}
