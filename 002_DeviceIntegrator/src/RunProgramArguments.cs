/*
 * Constant argument strings named for run modes; being const, their values are compiled into
 * callers.
 */
namespace DeviceIntegrator
{
    internal static class RunProgramArguments
    {
        public const string NoService = "noservice";
        public const string Revive = "revive";
        public const string EmergencyUpdate = "update";
    }
}
