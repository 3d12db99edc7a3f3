/*
 * Body posted by CardSupplierStatusNotifier to report a card supplier's status or error, tagged
 * with the station's endpoint id, the device kind and the model.
 */
using Quaratro.Common.Devices;
using System;

namespace DeviceIntegrator.Devices.CardSupplier
{
    public class CardSupplierStatusDto
    {
        public Guid EndpointId { get; set; }
        public string DeviceStatus { get; set; }
        public string DeviceKind { get; set; }
        public string DeviceModel { get; set; }
        public string DeviceErrorMessage { get; set; }
    }
}
