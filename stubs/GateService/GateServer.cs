// Stand-in for the access server's GateService: the gates, lockers and fingerprint enrollment devices
// it commands, kept in memory, and the operations the station calls on them (IGateService in
// 001_DeviceIntegratorDevices/src/AccessServer/Remote).
using System.Security.Cryptography;
using System.Xml.Linq;

namespace GateService;

public class GateServer
{
    private static readonly XNamespace LockerNs = "http://schemas.datacontract.org/2004/07/ClubApp.SlimService";
    private static readonly XNamespace DevicesNs = "http://schemas.datacontract.org/2004/07/ClubApp.SlimService.Devices";

    private readonly object _sync = new();
    private readonly Dictionary<string, Gate> _gates = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<long, Locker> _lockers = new();
    private readonly Dictionary<string, FingerprintDevice> _fingerprintDevices = new(StringComparer.OrdinalIgnoreCase);

    public GateServer(IEnumerable<string> fingerprintDeviceIds)
    {
        foreach (var id in fingerprintDeviceIds)
            _fingerprintDevices[id] = new FingerprintDevice();
    }

    /// <summary>Runs one operation of the request wrapper element; returns the reply envelope.</summary>
    public string Handle(string operation, XElement request)
    {
        lock (_sync)
        {
            switch (operation)
            {
                case "OpenGate":
                    return Soap.Reply(operation, Soap.Result(operation,
                        SetGate(Soap.Text(request, "gate"), true, Soap.Int(request, "fortime"))));
                case "SetGateState":
                    return Soap.Reply(operation, Soap.Result(operation,
                        SetGate(Soap.Text(request, "gate"), Soap.Int(request, "state") != 0, 0)));
                case "AssignCard":
                    Assign(Soap.Text(request, "cardNumber"), FindOrAddLocker(Soap.Text(request, "lockerNumber")), null);
                    return Soap.Reply(operation, null);
                case "AssignCardEx":
                {
                    var lockerId = Soap.Long(request, "lockerId");
                    if (!_lockers.TryGetValue(lockerId, out var locker))
                        _lockers[lockerId] = locker = new Locker { LockerId = lockerId };
                    locker.Number = Soap.Text(request, "lockerNumber") ?? locker.Number;
                    locker.RoomId = Soap.Long(request, "roomId");
                    locker.Tag = Soap.Text(request, "tag");
                    Assign(Soap.Text(request, "cardNumber"), locker, Soap.Long(request, "userId"));
                    return Soap.Reply(operation, null);
                }
                case "DetachCard":
                {
                    var locker = FindLocker(Soap.Text(request, "lockerNumber"))
                        ?? throw new SoapFault($"Locker '{Soap.Text(request, "lockerNumber")}' is unknown.");
                    locker.CardNumber = null;
                    locker.UserId = 0;
                    return Soap.Reply(operation, null);
                }
                case "GetUsedLockers":
                    return Soap.Reply(operation, new XElement(Soap.Contract + "GetUsedLockersResult",
                        new XAttribute(XNamespace.Xmlns + "a", LockerNs), new XAttribute(XNamespace.Xmlns + "i", Soap.Xsi),
                        _lockers.Values.Where(l => l.CardNumber != null).OrderBy(l => l.LockerId).Select(l =>
                            new XElement(LockerNs + "LockerInfo",
                                new XElement(LockerNs + "CardNumber", l.CardNumber),
                                new XElement(LockerNs + "LockerId", l.LockerId),
                                new XElement(LockerNs + "UserId", l.UserId)))));
                case "EnrollFingerprint":
                    return EnrollReply(operation, Soap.Text(request, "deviceId"), d => d.TakeFinger());
                case "EnrollFingerprintWith1Image":
                    return EnrollReply(operation, Soap.Text(request, "deviceId"), _ => [Soap.Bytes(request, "image")]);
                case "EnrollFingerprintWith2Image":
                    return EnrollReply(operation, Soap.Text(request, "deviceId"),
                        _ => [Soap.Bytes(request, "image1"), Soap.Bytes(request, "image2")]);
                default:
                    return null;
            }
        }
    }

    /// <summary>Puts a finger image on a device's sensor; the next EnrollFingerprint on it reads it.</summary>
    public bool PlaceFinger(string deviceId, byte[] image)
    {
        lock (_sync)
        {
            if (!_fingerprintDevices.TryGetValue(deviceId, out var device))
                return false;
            device.Finger = image;
            return true;
        }
    }

    public object Snapshot()
    {
        lock (_sync)
        {
            return new
            {
                Gates = _gates.Select(g => new { Name = g.Key, Open = g.Value.IsOpen(DateTime.UtcNow), g.Value.OpenUntilUtc }).ToList(),
                Lockers = _lockers.Values.OrderBy(l => l.LockerId).ToList(),
                FingerprintDevices = _fingerprintDevices.Select(d => new { Id = d.Key, FingerPlaced = d.Value.Finger != null }).ToList()
            };
        }
    }

    /// <summary>Opens (for milliseconds, 0 = until closed) or closes a gate; false for a gate with no name.</summary>
    private bool SetGate(string name, bool open, int milliseconds)
    {
        if (string.IsNullOrWhiteSpace(name))
            return false;
        if (!_gates.TryGetValue(name, out var gate))
            _gates[name] = gate = new Gate();
        gate.Open = open;
        gate.OpenUntilUtc = open && milliseconds > 0 ? DateTime.UtcNow.AddMilliseconds(milliseconds) : null;
        return true;
    }

    private void Assign(string cardNumber, Locker locker, long? userId)
    {
        if (string.IsNullOrWhiteSpace(cardNumber))
            throw new SoapFault("Card number is empty.");
        if (locker.CardNumber != null && !string.Equals(locker.CardNumber, cardNumber, StringComparison.OrdinalIgnoreCase))
            throw new SoapFault($"Locker {locker.LockerId} is already used by card {locker.CardNumber}.");
        // A card opens one locker: assigning it again moves it.
        foreach (var other in _lockers.Values.Where(l => l != locker && string.Equals(l.CardNumber, cardNumber, StringComparison.OrdinalIgnoreCase)))
        {
            other.CardNumber = null;
            other.UserId = 0;
        }
        locker.CardNumber = cardNumber;
        locker.UserId = userId ?? locker.UserId;
    }

    /// <summary>The locker of that number, else the one whose id the text is.</summary>
    private Locker FindLocker(string lockerNumber)
    {
        if (string.IsNullOrWhiteSpace(lockerNumber))
            throw new SoapFault("Locker number is empty.");
        return _lockers.Values.FirstOrDefault(l => l.Number == lockerNumber)
            ?? (long.TryParse(lockerNumber, out var id) && _lockers.TryGetValue(id, out var byId) ? byId : null);
    }

    /// <summary>A locker number the server does not know yet and that is a number names the locker of that id.</summary>
    private Locker FindOrAddLocker(string lockerNumber)
    {
        var locker = FindLocker(lockerNumber);
        if (locker != null)
            return locker;
        if (!long.TryParse(lockerNumber, out var id))
            throw new SoapFault($"Locker '{lockerNumber}' is unknown.");
        return _lockers[id] = new Locker { LockerId = id, Number = lockerNumber };
    }

    /// <summary>
    /// An unknown device answers nil (no reader connected). Otherwise the images are read: none or an
    /// empty one is a failure, else the template is computed from them and the quality is the share
    /// of non-blank bytes (lowest over the images), below 40 reported as BadQuality.
    /// </summary>
    private string EnrollReply(string operation, string deviceId, Func<FingerprintDevice, byte[][]> images)
    {
        if (deviceId == null || !_fingerprintDevices.TryGetValue(deviceId.Trim(), out var device))
            return Soap.Reply(operation, Soap.NilResult(operation));

        var taken = images(device);
        string status, error = null;
        int quality = 0;
        byte[] template = null;
        if (taken == null || taken.Any(i => i == null || i.Length == 0))
        {
            status = "OtherError";
            error = taken == null ? "No finger on the reader." : "Image is empty.";
        }
        else
        {
            quality = taken.Min(i => i.Count(b => b != 0x00 && b != 0xFF) * 100 / i.Length);
            status = quality < 40 ? "BadQuality" : "Ok";
            if (status == "Ok")
                template = SHA256.HashData(taken.SelectMany(i => i).ToArray());
        }

        return Soap.Reply(operation, new XElement(Soap.Contract + operation + "Result",
            new XAttribute(XNamespace.Xmlns + "a", DevicesNs), new XAttribute(XNamespace.Xmlns + "i", Soap.Xsi),
            Nillable(DevicesNs + "ErrorMessage", error),
            Nillable(DevicesNs + "Fingerprint", template == null ? null : Convert.ToBase64String(template)),
            new XElement(DevicesNs + "Quality", quality),
            new XElement(DevicesNs + "Status", status)));
    }

    private static XElement Nillable(XName name, string value) =>
        value == null ? new XElement(name, new XAttribute(Soap.Xsi + "nil", true)) : new XElement(name, value);

    private class Gate
    {
        public bool Open { get; set; }
        public DateTime? OpenUntilUtc { get; set; }
        public bool IsOpen(DateTime nowUtc) => Open && (OpenUntilUtc == null || nowUtc < OpenUntilUtc);
    }

    public class Locker
    {
        public long LockerId { get; set; }
        public string Number { get; set; }
        public string CardNumber { get; set; }
        public long UserId { get; set; }
        public long RoomId { get; set; }
        public string Tag { get; set; }
    }

    private class FingerprintDevice
    {
        public byte[] Finger { get; set; }

        /// <summary>The finger on the sensor is read once; null when none is placed.</summary>
        public byte[][] TakeFinger()
        {
            var finger = Finger;
            Finger = null;
            return finger == null ? null : [finger];
        }
    }
}
