/*
 * Wraps every command to an Omnikey reader in an encrypted, MAC-protected envelope, then unwraps
 * and checks each reply. BeginSession sends a fresh 8-byte random, MACed and Triple-DES encrypted
 * under the reader key. That random and the MAC together become the 16-byte session key kept in
 * readerHostRnd. After that, SendCommand runs preCommandEncode2, the native exchange and
 * post_SecureSessionCommand, in that order. These three share rxId, txId and readerHostRnd: each
 * wrap draws a new rxId and complements the stored txId, and each unwrap checks the complemented
 * rxId and stores the reader's next txId, so wraps and unwraps must alternate.
 */
using System;
using System.Runtime.CompilerServices;

using GalmeLor.SmartCard.SecurityModule;

namespace GalmeLor.SmartCard.ReaderModule.Omnikey
{
    public class OK5x21SecureSession : OmnikeyReaderSecureChannel
    {
        /// <summary>
        /// Upper bound of a wrapped command: 5 header bytes, data, 0x80, zero padding and an 8-byte
        /// MAC must fit, so at most 114 data bytes (5 + 114 + 1 = 120, plus MAC = 128); one more
        /// data byte pushes the MAC copy past the end and Array.Copy throws.
        /// </summary>
        private const int SECURE_BUFFER_SIZE = 128;

        private const byte OMNIKEY_CLA = 0x84;

        private const byte OK5x21_INS_SECURESESSION = 0x72;

        /// <summary>
        /// Two fresh random bytes per outgoing message; the reader's reply must carry their bitwise
        /// complement in its bytes 0 and 1.
        /// </summary>
        private byte[] rxId = new byte[2];
        /// <summary>
        /// Two bytes taken from bytes 2 and 3 of each checked reply and sent back complemented in
        /// the next wrapped command; zero in the opening message.
        /// </summary>
        private byte[] txId = new byte[2];
        /// <summary>
        /// Session key: bytes 0..7 are the host random sent in BeginSession, bytes 8..15 the MAC
        /// over that opening message; used as both the Triple-DES key and the MAC key for all later
        /// traffic.
        /// </summary>
        private byte[] readerHostRnd = new byte[16];

        /// <summary>
        ///     Creates a secure session, if the reader supports these modes
        /// </summary>
        /// <returns></returns>
        public override bool BeginSession()
        {
            // A running session is closed first, so the new random, IDs and session key replace
            // the old ones instead of mixing with them.
            if (IsSecureSession)
            {
                EndSession();
            }

            // P1 stays 0 to open a session; EndSession uses the same instruction with P1 = 1, and
            // P2 selects Administrator mode with 1.
            byte P1 = 0;
            byte P2 = 0;

            if (secureSessionParameter.sessionMode == ReaderSessionMode.Administrator)
            {
                P2 = 1; //Administrative mode.
            }

            //Random Generated RND_Rx
            rxId[0] = CryRandom.GetRandomByte();
            rxId[1] = CryRandom.GetRandomByte();

            txId[0] = 0;
            txId[1] = 0;

            byte[] randType = new byte[8];

            // Only the first half of readerHostRnd is random here; the second half is filled with
            // the MAC further down.
            for (int i = 0; i < 8; i++)
            {
                readerHostRnd[i] = CryRandom.GetRandomByte();
                randType[i] = readerHostRnd[i];
            }

            byte[] apdu_out = new CardCommandAPDU(OMNIKEY_CLA, OK5x21_INS_SECURESESSION, P1, P2, randType).GetData();

            // Sized for the expected layout: with an 8-byte apdu_out, 4 ID bytes + 1 length + 8 +
            // 0x80 = 14, padded to 16, plus the 8-byte MAC gives exactly 24.
            byte[] pb_out = new byte[24];

            int i_pos = 0;

            //[ RND_Rx] [ID_Rx] [ ID_Tx] [CMD] [PLD]
            pb_out[i_pos++] = rxId[0];
            pb_out[i_pos++] = rxId[1];
            pb_out[i_pos++] = txId[0];
            pb_out[i_pos++] = txId[1];

            pb_out[i_pos++] = (byte)apdu_out.Length;

            Array.Copy(apdu_out, 0, pb_out, i_pos, apdu_out.Length);
            i_pos += apdu_out.Length;
            // 0x80 marks the end of content and zeros fill to the next multiple of 8, because
            // Encrypt2 and Encrypt throw ArgumentException on any other length.
            pb_out[i_pos++] = 0x80;

            while (i_pos % 8 != 0)
            {
                pb_out[i_pos++] = 0x0;
            }

            //8 byte MAC based on the reader key
            byte[] paddle_byte = S_Enc(secureSessionParameter.readerKey, pb_out, 0, i_pos);

            // The MAC is appended after the padding and also completes the session key; both
            // happen before encryption, so the ciphertext covers content and MAC together.
            Array.Copy(paddle_byte, 0, pb_out, i_pos, paddle_byte.Length);
            i_pos += paddle_byte.Length;

            Array.Copy(paddle_byte, 0, readerHostRnd, 8, paddle_byte.Length);

            // Encrypts the whole envelope in place with the reader key; the sent data keeps its
            // 24-byte length.
            Reader_shared_ENC_ENC(secureSessionParameter.readerKey, ref pb_out);

            //send exchange data
            CardCommandAPDU a = new CardCommandAPDU(OMNIKEY_CLA, OK5x21_INS_SECURESESSION, P1, P2, pb_out);

            // send command
            CardResponseAPDU c = secureSessionAPDUExchange(a);

            // check response from command
            if (!post_SecureSessionCommand(c).IsSuccessful)
            {
                // post_SecureSessionCommand checks the reply with the new session key, so a wrong
                // status, a MAC mismatch or an rxId mismatch all leave the session closed.
                IsSecureSession = false;
            }
            else
            {
                IsSecureSession = true;
            }

            return IsSecureSession;
        }

        /// <summary>
        ///     Ends the secure session
        /// </summary>
        public override void EndSession()
        {
            if (IsSecureSession)
            {
                // The close command is wrapped like any other command, so it needs the current
                // session key and IDs, which is why it is only sent while a session is open.
                CardCommandAPDU a = new CardCommandAPDU(OMNIKEY_CLA, OK5x21_INS_SECURESESSION, 0x01, 0x00);

                CardCommandAPDU b = preCommandEncode2(a);

                CardResponseAPDU c = secureSessionAPDUExchange(b);

                CardResponseAPDU d = post_SecureSessionCommand(c);

                IsSecureSession = false;
            }

            // Cleared whatever the reader answered, so a failed close still ends the session on
            // the host side.
            IsSecureSession = false;

            readerHostRnd.Initialize();
        }


        public override byte[] GetPacsBits()
        {
            return null;
        }


        //we need to make sure the function is not inlined
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        private CardResponseAPDU secureSessionAPDUExchange(CardCommandAPDU secureCApdu)
        {
            // The cast throws InvalidCastException when the card's terminal is not a
            // CardPcScTerminal.
            var comm = (CardPcScTerminal)secureSessionParameter.cardHandle.Slot.CardTerminal;
            byte[] sendBuf = secureCApdu.GenerateBytes();
            // 0x206 = 518 bytes of room; the native wrapper shrinks the array to the number of
            // bytes actually received.
            byte[] rcvBuffer = new byte[0x206];
            int ret = UnsafeNativeMethods.SCardCLICCTransmit(comm.CardComm.NativePcscCardHandle, sendBuf, ref rcvBuffer);

            if (ret != (int)PcscError.Success)
            {
                // A transport error becomes status word 0x6800 rather than an exception, so
                // callers see an unsuccessful response.
                return new CardResponseAPDU(0x6800);
            }

            if (rcvBuffer.Length < 2)
            {
                throw new Exception(StringDecryptor.Resolve("B4DeRef6+9w="));
            }

            // The status word is the last two bytes, big-endian: a reply ending 0x90 0x00 gives
            // 0x9000.
            ushort sw = (ushort)((rcvBuffer[rcvBuffer.Length - 2] << 8) + rcvBuffer[rcvBuffer.Length - 1]);

            // With exactly two bytes received this is empty, and the status-only constructor below
            // is used instead.
            byte[] respBuf = new byte[rcvBuffer.Length - 2];

            Array.Copy(rcvBuffer, respBuf, rcvBuffer.Length - 2);

            //response APDU has data and status words
            if (rcvBuffer.Length > 2)
            {
                return new CardResponseAPDU(respBuf, sw);
            }

            //response ADPU has status words only
            return new CardResponseAPDU(sw);
        }

        public override string Info
        {
            [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
            get { return StringDecryptor.Resolve("rEYp1YgQdUI="); }
        }

        public override void _internalInit()
        {
        }

        public override void _internalRelease()
        {
        }


        /// <summary>
        ///     This method Send the command received to the Exchange and return the response
        ///     given by the Exchange.
        /// </summary>
        /// <param name="cApdu"></param>
        /// <returns></returns>
        public override CardResponseAPDU SendCommand(CardCommandAPDU cApdu)
        {
            // Every command given here goes through the secure wrap, the exchange and the reply
            // check.
            return secureSessionCommand(cApdu);
        }

        private CardResponseAPDU secureSessionCommand(CardCommandAPDU cApdu)
        {
            CardCommandAPDU c = preCommandEncode2(cApdu);

            CardResponseAPDU responseRPU = secureSessionAPDUExchange(c);

            if (responseRPU == null)
            {
                // 0x6499 stands in for a missing response object at either stage.
                return new CardResponseAPDU(0x6499);
            }

            CardResponseAPDU reply = post_SecureSessionCommand(responseRPU);
            if (reply == null)
            {
                reply = new CardResponseAPDU(0x6499);
            }
            else if (!reply.IsSuccessful)
            {
                // An unsuccessful reply is reduced to its status word alone.
                return new CardResponseAPDU(reply.SW);
            }

            return reply;
        }

        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        private CardResponseAPDU post_SecureSessionCommand(CardResponseAPDU response)
        {
            // Replies with an error status are not decrypted or checked; only their status word is
            // passed on.
            if (!response.IsSuccessful)
            {
                return new CardResponseAPDU(response.SW);
            }

            byte[] rData = response.GenerateBytes();

            if (rData.Length < 2)
            {
                throw new Exception(StringDecryptor.Resolve("0WiBzEuGQt0="));
            }

            // GenerateBytes yields data followed by the two status bytes; those are dropped so
            // only the encrypted envelope remains, whose length must be a multiple of 8 or Decrypt
            // throws.
            byte[] readerResponse = new byte[rData.Length - 2];

            Array.Copy(rData, readerResponse, rData.Length - 2);

            Reader_shared_ENC_DEC(readerHostRnd, ref readerResponse);

            // The MAC is recomputed over everything but the last 8 bytes and must match those
            // bytes; a mismatch returns 0x6986 without touching txId.
            byte[] calc8EncBytes = S_Enc(readerHostRnd, readerResponse, 0,
                readerResponse.Length - 8);

            if (
                !CryUtil.CompareBytes(calc8EncBytes, 0, readerResponse, readerResponse.Length - 8,
                    calc8EncBytes.Length))
            {
                return new CardResponseAPDU(0x6986);
            }

            // The reader must echo the complement of the rxId just sent: for rxId 0x3C 0xA5 it
            // returns 0xC3 0x5A.
            if (readerResponse[0] != (byte)~rxId[0] ||
                readerResponse[1] != (byte)~rxId[1])
            {
                return new CardResponseAPDU(0x6986);
            }

            //reassign new Id2
            txId[0] = readerResponse[2];
            txId[1] = readerResponse[3];

            //response Parameter
            //if no data return
            //Process data size
            int rplen = readerResponse[4];

            // Byte 4 is the payload length and the payload starts at byte 5: a decrypted reply
            // 0xC3 0x5A t1 t2 0x02 d1 d2 0x80 … yields data d1 d2 with the outer status word, and
            // t1 t2 become the new txId.
            if (rplen > 0)
            {
                byte[] n = new byte[rplen];

                Array.Copy(readerResponse, 5, n, 0, rplen);

                CardResponseAPDU emb = new CardResponseAPDU(n, response.SW);

                return emb;
            }

            return new CardResponseAPDU(response.SW);
        }

        /// <summary>
        /// Builds [rxId][txId][Lc][data][0x80][zeros][MAC], encrypts it with the session key and
        /// writes it back into the same APDU object, so the caller's command is changed.
        /// </summary>
        private CardCommandAPDU preCommandEncode2(CardCommandAPDU cApdu)
        {
            //get original request
            byte[] data = cApdu.GetData();

            //copy into secure data
            byte[] secureData = new byte[SECURE_BUFFER_SIZE];

            int j = 0;

            rxId[0] = CryRandom.GetRandomByte();
            rxId[1] = CryRandom.GetRandomByte();

            // Runs once per wrapped command; it complements the value stored from the last reply,
            // and a second run would undo it.
            txId[0] = (byte)~txId[0];
            txId[1] = (byte)~txId[1];

            secureData[j++] = rxId[0];
            secureData[j++] = rxId[1];

            secureData[j++] = txId[0];
            secureData[j++] = txId[1];

            secureData[j++] = (byte)cApdu.Lc;

            //Original Request to bundle
            if (cApdu.Lc > 0)
            {
                // With Lc 0 no data is copied. Example: Lc 3 gives 5 + 3 = 8, 0x80 makes 9, zeros
                // pad to 16 and the MAC brings the total to 24.
                Array.Copy(data, 0, secureData, j, data.Length);
                j += data.Length;
            }

            secureData[j++] = 0x80;

            // Paddle per Block
            while (j % 8 != 0)
            {
                secureData[j++] = 0x0;
            }

            //8 byte MAC based on the session key
            byte[] paddle_byte = S_Enc(readerHostRnd, secureData, 0, j);

            Array.Copy(paddle_byte, 0, secureData, j, paddle_byte.Length);
            j += paddle_byte.Length;

            // Trims the 128-byte buffer to the used length, a multiple of 8 thanks to the padding
            // plus the 8-byte MAC, as Encrypt requires.
            Array.Resize<byte>(ref secureData, j);

            //Encrypt in Place
            Reader_shared_ENC_ENC(readerHostRnd, ref secureData);

            cApdu.SetData(secureData);
            // Only CLA is replaced; INS, P1 and P2 of the caller's command are kept.
            cApdu.CLA = OMNIKEY_CLA;

            return cApdu;
        }

        /// <summary>
        /// Copies the first enclen bytes of encin and returns their 8-byte MAC under enckey; enclen
        /// must be a multiple of 8.
        /// </summary>
        private byte[] S_Enc(byte[] enckey, byte[] encin, int encoff, int enclen)
        {
            byte[] outbuf = new byte[enclen];

            Array.Copy(encin, outbuf, outbuf.Length);

            return Encrypt2(outbuf, enckey);
        }

        /// <summary>
        /// Passes every block through the CryCBC/CryDES pair, initialized with the first 8 bytes of
        /// key, and keeps only the last 8-byte output block as the MAC.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        private byte[] Encrypt2(byte[] plainBytes, byte[] key)
        {
            CryCBC cbc = new CryCBC(new CryDES());

            byte[] Vec = new byte[8];

            byte[] outBytes = new byte[plainBytes.Length];

            Array.Copy(key, Vec, 8);

            cbc.Initialize(Vec, true);

            int written = 0;

            if (plainBytes.Length % 8 != 0)
            {
                throw new ArgumentException(StringDecryptor.Resolve("DQ1/iwiirFod+cqn8ns3+g=="));
            }

            while (written < plainBytes.Length)
            {
                cbc.CryptBlock(plainBytes, written, outBytes, written);

                written += 8;
            }

            byte[] shortenBytes = new byte[8];

            Array.Copy(outBytes, outBytes.Length - 8, shortenBytes, 0, 8);

            return shortenBytes;
        }

        /// <summary>
        /// Runs each 8-byte block through CryTripleDES set to decrypt, using the first 16 bytes of
        /// key; a shorter key makes Array.Copy throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        private byte[] Decrypt(byte[] cipherBytes, byte[] key)
        {
            CryTripleDES es = new CryTripleDES(16);

            byte[] Vec = new byte[16];

            byte[] outBytes = new byte[cipherBytes.Length];

            Array.Copy(key, Vec, 16);

            es.Initialize(Vec, false);

            int written = 0;

            if (cipherBytes.Length % 8 != 0)
            {
                throw new ArgumentException(StringDecryptor.Resolve("DQ1/iwiirFod+cqn8ns3+g=="));
            }

            while (written < cipherBytes.Length)
            {
                es.CryptBlock(cipherBytes, written, outBytes, written);
                written += 8;
            }

            return outBytes;
        }

        /// <summary>
        /// Same block loop as Decrypt but initialized for encryption; output length equals input
        /// length.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        private byte[] Encrypt(byte[] plainBytes, byte[] key)
        {
            CryTripleDES es = new CryTripleDES(16);

            byte[] Vec = new byte[16];

            byte[] outBytes = new byte[plainBytes.Length];

            Array.Copy(key, Vec, 16);

            es.Initialize(Vec, true);

            int written = 0;

            if (plainBytes.Length % 8 != 0)
            {
                throw new ArgumentException(StringDecryptor.Resolve("DQ1/iwiirFod+cqn8ns3+g=="));
            }

            while (written < plainBytes.Length)
            {
                es.CryptBlock(plainBytes, written, outBytes, written);
                written += 8;
            }

            return outBytes;
        }


        /// <summary>
        /// Copies the ciphertext back into the caller's array, so the array keeps its identity and
        /// length.
        /// </summary>
        private void Reader_shared_ENC_ENC(byte[] key, ref byte[] inbuff)
        {
            byte[] bufEnc2 = Encrypt(inbuff, key);

            Array.Copy(bufEnc2, inbuff, bufEnc2.Length);
        }

        /// <summary>
        /// Copies the plaintext back over the caller's array, leaving the same array object and
        /// length.
        /// </summary>
        private void Reader_shared_ENC_DEC(byte[] key, ref byte[] inbuff)
        {
            byte[] bufEnc3 = Decrypt(inbuff, key);

            Array.Copy(bufEnc3, inbuff, bufEnc3.Length);
        }
    }
}
