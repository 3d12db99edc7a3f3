/*
 * Carries what a channel reports when it detects a card: two identifiers as strings and optional
 * locker and user segment bytes, which stay null when omitted.
 */
namespace DeviceIntegrator.Devices.CardReader.Gantner.Channels
{
	public class ChannelCardDetectedEventArgs
	{
		public ChannelCardDetectedEventArgs(string cardMemberNumber, string cardUniqueNumber, byte[] lockerSegment = null, byte[] userSegment = null)
		{
			CardMemberNumber = cardMemberNumber;
			CardUniqueNumber = cardUniqueNumber;
			LockerSegment = lockerSegment;
			UserSegment = userSegment;
		}

		public string CardMemberNumber { get; private set; }
		
		public string CardUniqueNumber { get; private set; }

		public byte[] LockerSegment { get; private set; }
		
		public byte[] UserSegment { get; private set; }
	}
}
