// Stand-in for the PocketKey card reader: the card on it (with the fingerprint template stored on the
// card), the finger on its sensor, and its answers to the enroll (0x11) and clear (0x12) requests the
// station's PocketKeyReader sends.
namespace PocketKeyReader;

public class Reader
{
    public const byte EnrollRequest = 0x11, ClearRequest = 0x12, Config = 0x17;
    public const byte EnrollReply = 0x91, ClearReply = 0x92, RemoveTag = 0x01, ReadTagExtended = 0x03;
    public const byte Ok = 0x00, NoCard = 0x01, NoFinger = 0x02, BadRequest = 0x03;

    private readonly object _sync = new();
    private readonly Dictionary<string, byte[]> _templates = new();

    public byte[] CardUid { get; private set; }
    public int? Locker { get; private set; }
    public byte[] Finger { get; set; }

    /// <summary>A card's fingerprint template, as stored on it; null when it holds none.</summary>
    public byte[] TemplateOn(byte[] uid)
    {
        lock (_sync)
            return _templates.GetValueOrDefault(Convert.ToHexString(uid));
    }

    /// <summary>Puts a card (4 to 10 UID bytes) on the reader; the tag-read frame the reader sends.</summary>
    public Frame PresentCard(byte[] uid, int? locker)
    {
        if (uid.Length < 4 || uid.Length > 10)
            throw new ArgumentException("A card UID has 4 to 10 bytes.");
        if (locker is < 0 or > 0x7FFF)
            throw new ArgumentException("A locker number is 0 to 32767.");
        lock (_sync)
        {
            CardUid = uid;
            Locker = locker;
        }
        // Length, UID, two bytes, then two locker blocks: 0x00, 0x00, high byte (0x80 = closed), low byte.
        var payload = new byte[uid.Length + 11];
        payload[0] = (byte)uid.Length;
        uid.CopyTo(payload, 1);
        if (locker is > 0)
        {
            payload[uid.Length + 5] = (byte)(0x80 | (locker.Value >> 8));
            payload[uid.Length + 6] = (byte)(locker.Value & 0xFF);
        }
        return new Frame(ReadTagExtended, Ok, payload);
    }

    /// <summary>Takes the card off the reader; the remove-tag frame, or null when no card was on it.</summary>
    public Frame RemoveCard()
    {
        lock (_sync)
        {
            if (CardUid == null)
                return null;
            var frame = new Frame(RemoveTag, Ok, [(byte)CardUid.Length, .. CardUid]);
            CardUid = null;
            Locker = null;
            return frame;
        }
    }

    /// <summary>
    /// The reply to a request frame, or null for a frame the reader does not answer. A request with a
    /// payload, no card, or (to enroll) no finger on the sensor gets the reply command with an error
    /// code and no payload, which the driver reads as a failure.
    /// </summary>
    public Frame Answer(Frame request)
    {
        lock (_sync)
        {
            switch (request.Cmd)
            {
                case EnrollRequest:
                case ClearRequest:
                    var reply = request.Cmd == EnrollRequest ? EnrollReply : ClearReply;
                    if (request.Payload.Length != 0)
                        return new Frame(reply, BadRequest, []);
                    if (CardUid == null)
                        return new Frame(reply, NoCard, []);
                    var key = Convert.ToHexString(CardUid);
                    if (request.Cmd == ClearRequest)
                    {
                        _templates.Remove(key);
                        return new Frame(reply, Ok, [(byte)CardUid.Length, .. CardUid]);
                    }
                    if (Finger == null || Finger.Length == 0)
                        return new Frame(reply, NoFinger, []);
                    _templates[key] = Finger;
                    Finger = null;
                    return new Frame(reply, Ok, [(byte)CardUid.Length, .. CardUid, .. _templates[key]]);
                default:
                    return null;
            }
        }
    }
}
