namespace GalmeLor.SmartCard
{
    /// <summary>
    /// Reader driver contract. Every card-level call names its slot through nSlot, and Slots and
    /// UserSlots give the slot counts.
    /// </summary>
    public interface ICardTerminal
    {
        CardTerminalConfig Config { get; }
        /// <summary>Driver implementations return the friendly 
        /// reader device-name as used by the OS, e.g. as in  
        /// "OMNIKEY CardMan 3x21".</summary>        
        string InternalName { get; }
        /// <summary>Manufacturer name.</summary>        
        string ManufacturerName { get; }
        /// <summary>Product name.</summary>        
        string ProductName { get; }
        /// <summary>
        /// A Version string. Refer to product documentation for exact syntax.
        /// </summary>        
        string ProductVersion { get; }
        /// <summary> 
        ///           A product-specific additional information string, for example version string of a IFD subordinated remote 
        ///           reader device. 
        /// </summary>        
        string ProductAdditionalInfo { get; }
        /// <summary>Product serial number.</summary>
        string ProductSerialNumber { get; }
        /// <summary>Physical connection (USB, RS-232, ...).</summary>
        string PhysicalConnection { get; }
        /// <summary>Terminal functional unit.</summary>
        CardTerminalFunctionalUnits FunctionalUnits { get; }
        /// <summary>Total number of slots.</summary>
        int Slots { get; }
        /// <summary>Number of user accessible slots.</summary>
        int UserSlots { get; }
        
        void Init(CardTerminalConfig aConfig);
        
        void ResetCardTerminal();
        
        /// <summary>
        /// Returns whether a card is in the slot. The driver may also set fRequiresRemoval through
        /// the ref, so callers must assign it before the call.
        /// </summary>
        bool IsCardPresent(int nSlot, ref bool fRequiresRemoval);

        CardTransactionResult BeginTransaction(int nSlot);

        CardTransactionResult EndTransaction(int nSlot);
        
        /// <summary>
        /// The driver must assign vbATR on every normal return, whatever the result, because it is
        /// an out parameter.
        /// </summary>
        CardActivationResult ConnectCard(int nSlot, CardTypes nCardType, out byte[] vbATR);
        
        CardActivationResult ReconnectCard(int nSlot, out byte[] vbATR);
        
        CardResponseAPDU SendCommand(int nSlot, CardCommandAPDU aCommand);
        
        void DisconnectCard(int nSlot);
        
        void DeliverCard(int nSlot, bool fCapture);
    }

    public interface ICardTerminalClass2
    {
        bool IsClass2 { get; }
    }
}
