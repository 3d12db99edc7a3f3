#nullable enable

namespace DeviceIntegrator.Infrastructure.PosCommunication
{
    /// <summary>
    /// PosWebApi response schema for the card public data.
    /// </summary>
    public sealed class CardPublicDataResponsePayload
    {
        /// <summary>
        /// Read with a null-forgiving operator once the call succeeds.
        /// </summary>
        public CardPublicData? Card { get; set; }
    }
}
