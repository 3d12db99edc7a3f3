/*
 * Immutable result of a card scan: the card number, whether the card is empty, an optional owner
 * id, and the selected user id, all set once by the constructor.
 */
namespace DeviceIntegrator.Devices.AccessServer;

public class CardData
{
    public string CardNumber { get; private set; }

    public bool IsEmptyCard { get; private set; }

    public long? UserId { get; private set; }

    public long SelectedUserId { get; private set; }

    public CardData(string cardNumber, bool isEmptyCard, long? userId, long selectedUserId)
    {
        IsEmptyCard = isEmptyCard;
        CardNumber = cardNumber;
        UserId = userId;
        SelectedUserId = selectedUserId;
    }
}
