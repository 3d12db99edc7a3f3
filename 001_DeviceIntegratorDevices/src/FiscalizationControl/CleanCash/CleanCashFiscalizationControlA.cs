/*
 * Registers a fiscalization control device variant shown as CleanCash type A. It adds no behaviour
 * of its own and passes its four dependencies unchanged, in the same order, to
 * CleanCashFiscalizationControl.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Devices.FiscalizationControl.CleanCash
{
    /// <summary>
    /// The attribute ties this class to the fiscalization control device kind and lists the two
    /// settings interfaces it uses. The Sweden settings and the communication factory come in only
    /// through the constructor.
    /// </summary>
    [DeviceAttribute(DeviceKind.FiscalizationControl, "CleanCashFiscalizationControlA", "CleanCash type A", typeof(IFiscalizationControlSettings) , typeof(ICleanCashSettings))]
    public class CleanCashFiscalizationControlA : CleanCashFiscalizationControl
    {
        public CleanCashFiscalizationControlA(IFiscalizationControlSettings fiscalizationControlSettings, ICleanCashSettings settings, ISwedenFiscalizationOnSettings swedenFiscalizationOnSettings, ICleanCashCommunicationFactory cleanCashCommunicationFactory) : base(fiscalizationControlSettings, settings, swedenFiscalizationOnSettings, cleanCashCommunicationFactory)
        {
        }
    }
}
