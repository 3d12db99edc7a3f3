/*
 * Abstract base for fiscalization devices. It keeps the selection settings passed in by
 * subclasses, gives Initialize a default of true and Dispose an empty body, and leaves the on/off
 * flag, the status check and receipt sending to subclasses.
 */
using System;
using NLog;

namespace DeviceIntegrator.Devices.FiscalizationControl
{
    public abstract class BaseFiscalizationControl : IFiscalizationControl
    {
        public abstract bool IsFiscalizationSettingsOn { get; }
        private readonly IFiscalizationControlSettings _fiscalizationControlSettings;

        protected BaseFiscalizationControl(IFiscalizationControlSettings fiscalizationControlSettings)
        {
            _fiscalizationControlSettings = fiscalizationControlSettings;
        }

        /// <summary>
        /// Defaults to the runtime type name, so log lines written by subclasses name the concrete
        /// class without extra code.
        /// </summary>
        protected virtual string FiscalizationControlImplementationName => GetType().Name;

        public virtual bool Initialize()
        {
            return true;
        }

        public virtual void Dispose()
        {
        }

        private bool IsImplementationSelected()
        {
            return FiscalizationControlImplementationName.ToLower()
                .Contains(_fiscalizationControlSettings.FiscalizationControlSelected);
        }

        private new static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public abstract void CheckStatus();
        public abstract string SendReceipt(SendReceiptDto sendReceiptDto);
    }
}
