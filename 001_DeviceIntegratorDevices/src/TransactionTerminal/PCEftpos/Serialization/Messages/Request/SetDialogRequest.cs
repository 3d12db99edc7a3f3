
/*
 * Command '2' request that sets the client's dialog; both handlers send it with all defaults. Each
 * default is already padded to its declared width of 4, 4, 12, 1 or 32 characters. The widths sum
 * to 61, so Length renders "0061".
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Request
{
    [PCEftposMessage('2')]
    public sealed class SetDialogRequest : RequestBase
    {
        private const string _ACTIVE = "0";
        private const string _HIDDEN = "2";

        [SerializeField(5, 1)]
        public string Type { get; }

        [SerializeField(6, 4)]
        public string DialogX { get; }

        [SerializeField(7, 4)]
        public string DialogY { get; }

        [SerializeField(8, 12)]
        public string DialogPosition { get; }

        [SerializeField(9, 1)]
        public string TopMost { get; }

        [SerializeField(10, 32)]
        public string Title { get; }

        public SetDialogRequest(string subCode = " ", string type = "0", string dialogX = "0000", string dialogY = "0000", string dialogPosition = "            ", string topMost = " ", string title = "                                ") : base(subCode)
        {
            Type = type;
            DialogX = dialogX;
            DialogY = dialogY;
            DialogPosition = dialogPosition;
            TopMost = topMost;
            Title = title;
        }
    }
}
