// Stand-in for the PocketKey card reader: listens on 127.0.0.1 for the station's PocketKeyReader
// driver, answers its enroll/clear fingerprint requests as a reader with the given card would, and
// sends the card's tag-read and remove frames when told on stdin.
using System.Net;
using System.Net.Sockets;
using PocketKeyReader;

var options = new Dictionary<string, string>();
for (var i = 0; i + 1 < args.Length; i += 2)
    options[args[i].TrimStart('-')] = args[i + 1];
var port = int.Parse(options.GetValueOrDefault("port", "8080"));

var reader = new Reader();
if (options.TryGetValue("finger", out var fingerHex))
    reader.Finger = Convert.FromHexString(fingerHex);
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"PocketKey reader stand-in on 127.0.0.1:{port}");

Stream station = null;
var writeLock = new object();
void Send(Frame frame)
{
    var bytes = frame.ToBytes();
    lock (writeLock)
    {
        if (station == null)
        {
            Console.WriteLine("no station connected; frame not sent");
            return;
        }
        station.Write(bytes);
    }
    Console.WriteLine($"-> {Convert.ToHexString(bytes)}");
}

if (options.TryGetValue("card", out var cardHex))
    reader.PresentCard(Convert.FromHexString(cardHex), options.TryGetValue("locker", out var l) ? int.Parse(l) : null);

_ = Task.Run(() =>
{
    while (true)
    {
        var client = listener.AcceptTcpClient();
        Console.WriteLine("station connected");
        lock (writeLock)
            station = client.GetStream();
        try
        {
            while (true)
            {
                Frame request;
                try
                {
                    if ((request = Frame.Read(client.GetStream())) == null)
                        break;
                }
                catch (InvalidDataException e)
                {
                    // A frame that fails its CRC is dropped unanswered, as the driver drops such frames.
                    Console.WriteLine($"ignored: {e.Message}");
                    continue;
                }
                Console.WriteLine($"<- cmd 0x{request.Cmd:X2} code 0x{request.Code:X2} payload {Convert.ToHexString(request.Payload)}");
                var reply = reader.Answer(request);
                if (reply != null)
                    Send(reply);
            }
        }
        catch (IOException e)
        {
            Console.WriteLine($"connection dropped: {e.Message}");
        }
        lock (writeLock)
            station = null;
        client.Dispose();
        Console.WriteLine("station disconnected");
    }
});

// stdin: card <uid hex> [locker] | remove | finger <template hex> | state | drop | quit
string line;
while ((line = Console.ReadLine()) != null)
{
    var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (parts.Length == 0)
        continue;
    try
    {
        switch (parts[0])
        {
            case "card" when parts.Length >= 2:
                Send(reader.PresentCard(Convert.FromHexString(parts[1]), parts.Length > 2 ? int.Parse(parts[2]) : null));
                break;
            case "remove":
                var removed = reader.RemoveCard();
                if (removed != null)
                    Send(removed);
                break;
            case "finger" when parts.Length >= 2:
                reader.Finger = Convert.FromHexString(parts[1]);
                break;
            case "state":
                var template = reader.CardUid == null ? null : reader.TemplateOn(reader.CardUid);
                Console.WriteLine($"card {(reader.CardUid == null ? "none" : Convert.ToHexString(reader.CardUid))}, locker {reader.Locker?.ToString() ?? "none"}, " +
                    $"template on card {(template == null ? "none" : Convert.ToHexString(template))}, finger {(reader.Finger == null ? "none" : "placed")}");
                break;
            case "drop":
                // The reader closes the station's connection (as when it restarts) and takes the next one.
                lock (writeLock)
                    (station as NetworkStream)?.Socket.Shutdown(SocketShutdown.Both);
                break;
            case "quit":
                return;
            default:
                Console.WriteLine("commands: card <uid hex> [locker] | remove | finger <template hex> | state | drop | quit");
                break;
        }
    }
    catch (Exception e) when (e is FormatException or ArgumentException or IOException)
    {
        Console.WriteLine(e.Message);
    }
}
