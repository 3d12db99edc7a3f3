/*
 * Treats a nullable response code as approved only when it has a value equal to one of the four
 * approval codes; null gives false.
 */
using System.Linq;

namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Madaapi;

public static class MadaapiResponseCodeExtensions
{
    public static bool IsApproved(this MadaapiResponseCode? responseCode)
    {
        if (!responseCode.HasValue)
            return false;

        return new[]
        {
            MadaapiResponseCode.Approved,
            MadaapiResponseCode.ApprovedIcc,
            MadaapiResponseCode.ApprovedOffline,
            MadaapiResponseCode.ApprovedVip
        }
            .Contains(responseCode.Value);
    }
}
