/*
 * Gives every transaction request a terminal-specific base path, built from a fixed manufacturer
 * prefix and the model and serial number in settings.
 */
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.CmDotCom.Api.Dto
{
    public abstract class CmDotComTransactionRequestBase : CmDotComRequestBase
    {
        [JsonIgnore]
        private const string DeviceManufacturer = "SUNMI";
        [JsonIgnore]
        private readonly string _model;
        [JsonIgnore]
        private readonly string _serial;

        /// <summary>
        /// Model P2 and serial 123 give terminals/&lt;prefix&gt;-P2-123.
        /// </summary>
        public override string Endpoint => $"terminals/{DeviceManufacturer}-{_model}-{_serial}";

        protected CmDotComTransactionRequestBase(ICmDotComSettings settings)
        {
            _model = settings.DeviceModel;
            _serial = settings.SerialNumber;
        }
    }
}
