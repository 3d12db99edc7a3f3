namespace GalmeLor.SmartCard
{
	/// <summary>One slot of a card terminal.</summary>
	public class CardTerminalSlot
	{
		public CardTerminalSlot(ICardTerminal aCardTerminal, int nSlot)
		{
			CardTerminal = aCardTerminal;
			SlotNumber = nSlot;
		}

		public ICardTerminal CardTerminal { get; }

		public int SlotNumber { get; }
	}

	/// <summary>A card connected in a terminal slot; commands go to that slot.</summary>
	public class CardHandle
	{
		public CardHandle(CardTerminalSlot aSlot)
		{
			Slot = aSlot ?? throw new System.ArgumentNullException();
		}

		public CardTerminalSlot Slot { get; }

		public CardResponseAPDU SendCommand(CardCommandAPDU aCommand)
		{
			return Slot.CardTerminal.SendCommand(Slot.SlotNumber, aCommand);
		}
	}

	/// <summary>Product data of a card terminal, read through ICardTerminal.</summary>
	public class CardTerminalProperty
	{
		public string ManufacturerName { get; set; }
		public string ProductName { get; set; }
		public string ProductVersion { get; set; }
		public string ProductAdditionalInfo { get; set; }
		public string ProductSerialNumber { get; set; }
		public string PhysicalConnection { get; set; }
	}
}
