/*
 * Wraps a connected smart-card session and answers two questions about it: whether the card sits
 * on a contactless reader, and what UID it reports. isContactless matches the connected reader's
 * name against a fixed set of substrings and then sends the UID command. GetUID repeats that check
 * and sends the command a second time, returning the response data or null. SelectCardApplication
 * records the outcome of an application select in CardType, which stays Unknown until then.
 */
using GalmeLor.SmartCard;

namespace DeviceIntegrator.Devices.CardReader.NFC
{
    public class NfcCard
    {
        private readonly CardQuickXs m_aCard = null;
        private CardAppType m_nCardType = CardAppType.Unknown;

        public NfcCard(CardQuickXs aCard)
        {
            this.m_aCard = aCard;
        }

        public CardQuickXs Card
        {
            get { return this.m_aCard; }
        }

        public CardAppType CardType
        {
            get { return this.m_nCardType; }
        }

        public bool SelectCardApplication(byte[] aid)
        {
            CardResponseAPDU aApduResp = m_aCard.SelectApplication(aid);
            if (!(aApduResp.IsError))
            {
                this.m_nCardType = CardAppType.Application1;
                return true;
            }
            this.m_nCardType = CardAppType.Unknown;
            return false;
        }

        public bool isContactless()
        {
            // The name test alone is not enough: the UID command must also succeed, so a matching
            // reader whose command returns an error counts as not contactless.
            if ((m_aCard.ConnectedReader.Contains("OMNIKEY") && m_aCard.ConnectedReader.Contains("CL")) || m_aCard.ConnectedReader.Contains("contactless") || m_aCard.ConnectedReader.Contains("Contactless")
                || m_aCard.ConnectedReader.Contains("ACR"))
            {
                CardResponseAPDU resp = _GetUID();
                if (!resp.IsError)
                {
                    return true;
                }
            }
            return false;
        }

        public byte[] GetUID()
        {
            if (isContactless())
            {
                CardResponseAPDU resp = _GetUID();
                if (!resp.IsError)
                {
                    return resp.GetData();
                }
            }
            return null;
        }

        private CardResponseAPDU _GetUID()
        {
            // The response is returned unchecked; both callers test IsError before using it.
            CardCommandAPDU aGetUIDApduReq = new CardCommandAPDU(0xFF, 0xCA, 0x00, 0x00, 256);
            CardResponseAPDU aGetUIDApduResp = m_aCard.SendCommand(aGetUIDApduReq);
            return aGetUIDApduResp;
        }

        /// <summary>
        /// Porównanie 2 tablic
        /// </summary>
        public static bool IsEqual(byte[] a1, byte[] a2)
        {
            // Both arrays must be non-null, since Length is read from each; arrays of different
            // length are unequal without any byte being compared.
            if (a1.Length != a2.Length) return false;

            for (int i = 0; i < a1.Length; i++)
            {
                if (a1[i] != a2[i]) return false;
            }

            return true;
        }
    }
}
