/*
 * A single Sweden sales flag, stored under Sales.Sweden. but filed as a fiscalization control
 * setting; its default is false.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.FiscalizationControl.CleanCash
{
    [Settings("Sales.Sweden.", kind: DeviceKind.FiscalizationControl)]
    public interface ISwedenFiscalizationOnSettings
    {
        [DeviceKey(defaultValue: "false", ConfigValueType.Boolean)]
        bool IsFiskalizationOn { get; }
    }
}
