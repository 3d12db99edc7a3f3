/*
 * Checks internet connectivity asynchronously and exposes the checker's settings. Unknown is the
 * first enum member, so a default ConnectionState reads as Unknown.
 */
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace DeviceIntegrator.Infrastructure.Network
{
    public enum ConnectionState
    {
        Unknown,
        Connected,
        Disconnected,
    }

    public interface IInternetConnectionChecker
    {
        Task<ConnectionState> CheckInternetConnectionAsync();

        IInternetConnectionCheckerSettings Configuration { get; }
    }
}
