#nullable enable

namespace DeviceIntegrator.Infrastructure.PosCommunication
{
    /// <summary>
    /// Public data of a payment card.
    /// </summary>
    public sealed class CardPublicData
    {
        /// <summary>
        /// Comes from the PosWebApi as is, with no format check here.
        /// </summary>
        public string? Number { get; set; }

        public string? Provider { get; set; }
    }
}
