namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums
{
    /// <summary>
    /// These codes do not match the entry method list on TAG_GLA_ACCOUNT_ENTRY_TYPE. There, '3'
    /// means barcode and '4' means chip, while here 3 is Inserted and 4 is Waved. Do not convert
    /// one set to the other by numeric value.
    /// </summary>
    public enum EntryMethod
    {
		/// <summary>
		/// In the trailing comments, each character is the digit '0' plus the member value, so
		/// value 0 is '0' and value 6 is '6'.
		/// </summary>
		None = 0,               //'0' : Undefined by the ECR
		Keyed = 1,              //'1' : Manual entry, Mail Order or Telephone Order transaction 
		Swiped = 2,             //'2' : Card Swiped through a magnetic card reader 
		Inserted = 3,           //'3' : Card inserted in a chip card reader 
		Waved = 4,              //'4' : Card waved / contactless
		KeyedNotPresent = 5,	//'5' : Keyed Not Present (Like keyed but specifically for card not present) 
		SwipedFallback = 6,	    //'6' : Swiped Fallback (Emulation of chip card with magnetic card EMV Level1 Fallback) 
		/// <summary>
		/// The value 10 goes past the digits. '0' is 0x30 in ASCII, and 0x30 plus 10 is 0x3A, which
		/// is ':'. This is why the comment shows ':' and not a two-character code. The values 7 to
		/// 9 are not used.
		/// </summary>
		Unknown = 10            //':' : Un-specified(authorisation ID from TOM server)
    }
}
