/*
 * Implements the SHA-512 compression function over 128-byte blocks; a subclass supplies the digest
 * length and the initial hash values. OnHashByte packs incoming bytes big-endian into the first 16
 * words of _W and calls ProcessBlock each time a block fills. OnHashFinal appends the 0x80 marker
 * and the bit length, runs the last block and emits the first DigestSize / 8 words of _H.
 * OnInitialize must run before any hashing, since it loads _H from the IV and clears the block
 * state.
 */
namespace GalmeLor.SmartCard.SecurityModule
{
    using System;

    public abstract class CryLongSHA2 : CryDigest
    {
        private const int BLOCK_SIZE = 0x80;
        /// <summary>
        /// Chaining state, updated by every ProcessBlock call.
        /// </summary>
        private ulong[] _H;
        private ulong[] _IV;
        /// <summary>
        /// Message schedule: words 0 to 15 hold the current block, and words 16 to 79 are derived
        /// in ProcessBlock.
        /// </summary>
        private ulong[] _W;
        /// <summary>
        /// Bytes in the current block, 0 to 127; _processed counts all bytes hashed and feeds the
        /// length field.
        /// </summary>
        private int _count;
        private int _processed;
        /// <summary>
        /// Round constants, read in order from index 0 to 79 by ProcessBlock.
        /// </summary>
        internal static readonly ulong[] RoundConstants = new ulong[] { 4794697086780616226UL, 8158064640168781261UL, 13096744586834688815UL, 16840607885511220156UL, 4131703408338449720UL, 6480981068601479193UL, 10538285296894168987UL, 12329834152419229976UL, 15566598209576043074UL, 1334009975649890238UL, 2608012711638119052UL, 6128411473006802146UL, 8268148722764581231UL, 9286055187155687089UL, 11230858885718282805UL, 13951009754708518548UL, 16472876342353939154UL, 17275323862435702243UL, 1135362057144423861UL, 2597628984639134821UL, 3308224258029322869UL, 5365058923640841347UL, 6679025012923562964UL, 8573033837759648693UL, 10970295158949994411UL, 12119686244451234320UL, 12683024718118986047UL, 13788192230050041572UL, 14330467153632333762UL, 15395433587784984357UL, 489312712824947311UL, 1452737877330783856UL, 2861767655752347644UL, 3322285676063803686UL, 5560940570517711597UL, 5996557281743188959UL, 7280758554555802590UL, 8532644243296465576UL, 9350256976987008742UL, 10552545826968843579UL, 11727347734174303076UL, 12113106623233404929UL, 14000437183269869457UL, 14369950271660146224UL, 15101387698204529176UL, 15463397548674623760UL, 17586052441742319658UL, 1182934255886127544UL, 1847814050463011016UL, 2177327727835720531UL, 2830643537854262169UL, 3796741975233480872UL, 4115178125766777443UL, 5681478168544905931UL, 6601373596472566643UL, 7507060721942968483UL, 8399075790359081724UL, 8693463985226723168UL, 9568029438360202098UL, 10144078919501101548UL, 10430055236837252648UL, 11840083180663258601UL, 13761210420658862357UL, 14299343276471374635UL, 14566680578165727644UL, 15097957966210449927UL, 16922976911328602910UL, 17689382322260857208UL, 500013540394364858UL, 748580250866718886UL, 1242879168328830382UL, 1977374033974150939UL, 2944078676154940804UL, 3659926193048069267UL, 4368137639120453308UL, 4836135668995329356UL, 5532061633213252278UL, 6448918945643986474UL, 6902733635092675308UL, 7801388544844847127UL };

        internal CryLongSHA2(int digestSize, ulong[] iv) : base(digestSize, BLOCK_SIZE)
        {
            this._H = new ulong [8];
            this._IV = iv;
            this._W = new ulong [80];
        }

        protected override byte[] OnHashFinal()
        {
            // Captured before the marker byte is hashed, because hashing that byte increments
            // _processed as well. Example: 3 message bytes give 24.
            ulong bitLength = (ulong) this._processed * 8UL;
            base.HashByte(0x80);
            // The 16-byte length field occupies bytes 112 to 127. If the marker went past byte 111
            // there is no room, so this block is compressed and a fresh zeroed block carries the
            // length.
            if (this._count > 112)
            {
                this.ProcessBlock();
                this.ResetBlock();
            }
            // The high 64 bits of the 128-bit length are zero here, since _processed is an int.
            this._W[14] = 0L;
            this._W[15] = bitLength;
            this.ProcessBlock();
            byte[] digest = new byte [base.DigestSize];
            // Only DigestSize / 8 words are written, so a shorter digest truncates the state; for
            // example, 48 bytes takes words 0 to 5.
            for (int words = base.DigestSize / 8, i = 0; i < words; i++)
            {
                this.Pack(this._H[i], digest, i * 8);
            }
            return digest;
        }

        protected override void OnHashByte(byte value)
        {
            // Big-endian packing: byte index 9 goes into word 1, shifted left by 48 bits. The OR
            // relies on ResetBlock having zeroed the word.
            this._W[this._count >> 3] |= ((ulong) value) << (((7 - this._count % 8)) << 3);
            this._count++;
            this._processed++;
            // A full 128-byte block is compressed, and the buffer is cleared for the next one.
            if (this._count == 0x80)
            {
                this.ProcessBlock();
                this.ResetBlock();
            }
        }

        protected override void OnInitialize()
        {
            for (int i = 0; i < 8; i++)
            {
                this._H[i] = this._IV[i];
            }
            this.ResetBlock();
            this._processed = 0;
        }

        /// <summary>
        /// Writes v as 8 big-endian bytes starting at offset.
        /// </summary>
        private void Pack(ulong v, byte[] bits, int offset)
        {
            bits[offset] = (byte) (v >> 0x38);
            bits[offset + 1] = (byte) (v >> 0x30);
            bits[offset + 2] = (byte) (v >> 0x28);
            bits[offset + 3] = (byte) (v >> 0x20);
            bits[offset + 4] = (byte) (v >> 0x18);
            bits[offset + 5] = (byte) (v >> 0x10);
            bits[offset + 6] = (byte) (v >> 8);
            bits[offset + 7] = (byte) (v & 0xffL);
        }

        private void ProcessBlock()
        {
            // Expands the 16 block words into the full 80-word schedule.
            for (int t = 16; t <= 79; t++)
            {
                this._W[t] = sigma1(this._W[t - 2]) + this._W[t - 7] + sigma0(this._W[t - 15]) + this._W[t - 16];
            }
            ulong a = this._H[0];
            ulong b = this._H[1];
            ulong c = this._H[2];
            ulong d = this._H[3];
            ulong e = this._H[4];
            ulong f = this._H[5];
            ulong g = this._H[6];
            ulong h = this._H[7];
            int k = 0;
            // Ten passes of eight unrolled rounds make 80 rounds. Rather than shifting a through h
            // after each round, the variables swap roles, and after eight rounds they are back in
            // their starting roles; k advances once per round.
            for (int round = 0; round < 10; round++)
            {
                h += (Sum1(e) + Choice(e, f, g)) + RoundConstants[k] + this._W[k++];
                d += h;
                h += Sum0(a) + Majority(a, b, c);
                g += (Sum1(d) + Choice(d, e, f)) + RoundConstants[k] + this._W[k++];
                c += g;
                g += Sum0(h) + Majority(h, a, b);
                f += (Sum1(c) + Choice(c, d, e)) + RoundConstants[k] + this._W[k++];
                b += f;
                f += Sum0(g) + Majority(g, h, a);
                e += (Sum1(b) + Choice(b, c, d)) + RoundConstants[k] + this._W[k++];
                a += e;
                e += Sum0(f) + Majority(f, g, h);
                d += (Sum1(a) + Choice(a, b, c)) + RoundConstants[k] + this._W[k++];
                h += d;
                d += Sum0(e) + Majority(e, f, g);
                c += (Sum1(h) + Choice(h, a, b)) + RoundConstants[k] + this._W[k++];
                g += c;
                c += Sum0(d) + Majority(d, e, f);
                b += (Sum1(g) + Choice(g, h, a)) + RoundConstants[k] + this._W[k++];
                f += b;
                b += Sum0(c) + Majority(c, d, e);
                a += (Sum1(f) + Choice(f, g, h)) + RoundConstants[k] + this._W[k++];
                e += a;
                a += Sum0(b) + Majority(b, c, d);
            }
            // Feed-forward: the round output is added to the previous chaining value.
            this._H[0] += a;
            this._H[1] += b;
            this._H[2] += c;
            this._H[3] += d;
            this._H[4] += e;
            this._H[5] += f;
            this._H[6] += g;
            this._H[7] += h;
        }

        private void ResetBlock()
        {
            this._count = 0;
            // Clears all 80 words, because OnHashByte ORs bytes in and needs zeros underneath.
            Array.Clear(this._W, 0, this._W.Length);
        }

        /// <summary>
        /// Takes bits of y where x is 1 and bits of z where x is 0; Majority returns the majority
        /// bit at each position.
        /// </summary>
        private static ulong Choice(ulong x, ulong y, ulong z) =>
            (x & y) ^ (~x & z);

        private static ulong Majority(ulong x, ulong y, ulong z) =>
            ((x & y) ^ (x & z)) ^ (y & z);

        /// <summary>
        /// Rotations are written as shift pairs; for example, (x &lt;&lt; 63) | (x &gt;&gt; 1)
        /// rotates right by 1.
        /// </summary>
        private static ulong sigma0(ulong x) =>
            ((x << 63) | (x >> 1)) ^ ((x << 56) | (x >> 8)) ^ (x >> 7);

        private static ulong sigma1(ulong x) =>
            ((x << 45) | (x >> 19)) ^ ((x << 3) | (x >> 61)) ^ (x >> 6);

        private static ulong Sum0(ulong x) =>
            ((x << 36) | (x >> 28)) ^ ((x << 30) | (x >> 34)) ^ ((x << 25) | (x >> 39));

        private static ulong Sum1(ulong x) =>
            ((x << 50) | (x >> 14)) ^ ((x << 46) | (x >> 18)) ^ ((x << 23) | (x >> 41));
    }
}
