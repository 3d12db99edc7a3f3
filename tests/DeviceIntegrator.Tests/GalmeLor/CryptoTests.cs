using System;
using System.Text;
using GalmeLor.SmartCard.SecurityModule;
using Xunit;

namespace DeviceIntegrator.Tests.GalmeLor
{
    public class CryptoTests
    {
        private static byte[] Hex(string s) => Convert.FromHexString(s.Replace(" ", ""));

        /// <summary>
        /// This 56-byte message leaves no room for the length field in the first 64-byte block, so
        /// padding spills into a second block.
        /// </summary>
        private const string TwoBlocks = "abcdbcdecdefdefgefghfghighijhijkijkljklmklmnlmnomnopnopq";

        [Theory]
        [InlineData(CryDigestAlgorithm.SHA1, "abc", "a9993e364706816aba3e25717850c26c9cd0d89d")]
        [InlineData(CryDigestAlgorithm.SHA1, TwoBlocks, "84983e441c3bd26ebaae4aa1f95129e5e54670f1")]
        [InlineData(CryDigestAlgorithm.SHA224, "abc", "23097d223405d8228642a477bda255b32aadbce4bda0b3f7e36c9da7")]
        [InlineData(CryDigestAlgorithm.SHA256, "abc", "ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad")]
        [InlineData(CryDigestAlgorithm.SHA256, TwoBlocks, "248d6a61d20638b8e5c026930c3e6039a33ce45964ff2167f6ecedd419db06c1")]
        [InlineData(CryDigestAlgorithm.SHA384, "abc", "cb00753f45a35e8bb5a03d699ac65007272c32ab0eded1631a8b605a43ff5bed8086072ba1e7cc2358baeca134c825a7")]
        [InlineData(CryDigestAlgorithm.SHA512, "abc", "ddaf35a193617abacc417349ae20413112e6fa4e89a97ea20a9eeee64b55d39a2192992a274fc1a836ba3c23a3feebbd454d4423643ce80e2a9ac94fa54ca49f")]
        [InlineData(CryDigestAlgorithm.MDC2, "The quick brown fox jumps over the lazy dog", "000ed54e093d61679aefbeae05bfe33a")]
        public void Digest_matches_known_vector_and_can_be_reused(CryDigestAlgorithm nAlgorithm, string sMessage, string sDigest)
        {
            CryDigest aDigest = CryDigestFactory.Create(nAlgorithm);
            // The MDC2 vector assumes zero padding, so it is set before any data is hashed.
            if (aDigest is Mdc2Digest aMdc2)
            {
                aMdc2.PadType = CryHashPadType.PadZero;
            }
            // Running twice checks that HashFinal resets the state and the same object can hash
            // again from scratch.
            for (int nRun = 0; nRun < 2; nRun++)
            {
                aDigest.HashCore(Encoding.ASCII.GetBytes(sMessage));
                Assert.Equal(Hex(sDigest), aDigest.HashFinal());
            }
        }

        [Theory]
        [InlineData(CryDigestAlgorithm.SHA1, "0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b", "Hi There", "b617318655057264e28bc0b6fb378c8ef146be00")]
        [InlineData(CryDigestAlgorithm.SHA1, "4a656665", "what do ya want for nothing?", "effcdf6ae5eb2fa2d27416d5f184df9c259a7c79")]
        [InlineData(CryDigestAlgorithm.SHA256, "0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b", "Hi There", "b0344c61d8db38535ca8afceaf0bf12b881dc200c9833da726e9376c2e32cff7")]
        [InlineData(CryDigestAlgorithm.SHA256, "4a656665", "what do ya want for nothing?", "5bdcc146bf60754e6a042426089575c75a003f089d2739839dec58b964ec3843")]
        [InlineData(CryDigestAlgorithm.SHA256, null /* 131 bytes AA */, "Test Using Larger Than Block-Size Key - Hash Key First", "60e431591ee0b67f0d8a26aacbf5b77f8e0bc6213728c5140546040f0ee37f54")]
        public void Hmac_matches_rfc_vectors(CryDigestAlgorithm nAlgorithm, string sKey, string sMessage, string sMac)
        {
            // A null key becomes 262 hex 'A' digits, which is 131 bytes of 0xAA. That exceeds the
            // 64-byte SHA-256 block, so the key is hashed first.
            byte[] vbKey = sKey == null ? Hex(new string('A', 262)) : Hex(sKey);
            var aHmac = new CryHMAC(nAlgorithm);
            // The key must be set before HashCore.
            aHmac.Initialize(vbKey);
            aHmac.HashCore(Encoding.ASCII.GetBytes(sMessage));

            Assert.Equal(Hex(sMac), aHmac.HashFinal());
        }

        [Theory]
        [InlineData(1, "0c60c80f961f0e71f3a9b524af6012062fe037a6")]
        [InlineData(2, "ea6c014dc72d6f8ccd1ed92ace1d41f0d8de8957")]
        [InlineData(4096, "4b007901b765489abead49d926f721d065a429c1")]
        public void Password_key_derivation_matches_rfc6070(int nIterations, string sKey)
        {
            // The 20-byte output equals one SHA-1 digest. Iteration counts 1, 2 and 4096 check
            // that the rounds chain correctly.
            byte[] vbKey = new CryPasswordPKCS().DeriveKey("password", Encoding.ASCII.GetBytes("salt"), nIterations, CryDigestAlgorithm.SHA1, 20);

            Assert.Equal(Hex(sKey), vbKey);
        }

        /// <summary>
        /// Each case gets a fresh cipher from its factory. Keys are 8 bytes for DES, 24 for
        /// three-key triple DES, and 16 and 32 for AES.
        /// </summary>
        public static TheoryData<Func<CryBlockCipher>, string, string, string> BlockVectors => new()
        {
            { () => new CryDES(), "133457799BBCDFF1", "0123456789ABCDEF", "85E813540F0AB405" },
            { () => new CryTripleDES(24), "0123456789ABCDEF23456789ABCDEF01456789ABCDEF0123", "5468652071756663", "A826FD8CE53B855F" },
            { () => new AesCipher(16), "000102030405060708090a0b0c0d0e0f", "00112233445566778899aabbccddeeff", "69c4e0d86a7b0430d8cdb78070b4c55a" },
            { () => new AesCipher(32), "000102030405060708090a0b0c0d0e0f101112131415161718191a1b1c1d1e1f", "00112233445566778899aabbccddeeff", "8ea2b7ca516745bfeafc49904b496089" },
        };

        [Theory]
        [MemberData(nameof(BlockVectors))]
        public void Block_cipher_matches_known_answer_both_ways(Func<CryBlockCipher> fCreate, string sKey, string sPlain, string sCipher)
        {
            CryBlockCipher aCipher = fCreate();
            byte[] vbBlock = Hex(sPlain);

            aCipher.Initialize(Hex(sKey), true);
            // This encrypts in place, using the same buffer and offset for input and output.
            aCipher.CryptBlock(vbBlock, 0, vbBlock, 0);
            Assert.Equal(Hex(sCipher), vbBlock);

            // Re-initializing with the same key for decryption must turn the ciphertext back into
            // the plaintext.
            aCipher.Initialize(Hex(sKey), false);
            aCipher.CryptBlock(vbBlock, 0, vbBlock, 0);
            Assert.Equal(Hex(sPlain), vbBlock);
        }

        [Fact]
        public void Cbc_chains_blocks_into_the_fips113_mac()
        {
            // The 28 ASCII bytes are zero-padded to 32, giving four DES blocks.
            byte[] vbData = new byte[32];
            Encoding.ASCII.GetBytes("7654321 Now is the time for ").CopyTo(vbData, 0);
            var aCbc = new CryCBC(new CryDES());
            aCbc.Initialize(Hex("0123456789ABCDEF"), true);
            // Each block is chained through the previous output, so the last 8 bytes are the MAC.
            for (int i = 0; i < vbData.Length; i += 8)
            {
                aCbc.CryptBlock(vbData, i, vbData, i);
            }

            Assert.Equal(Hex("F1D30F6849312CA4"), vbData[24..]);
        }

        [Fact]
        public void Simple_crypt_pads_to_whole_blocks_and_needs_the_same_password()
        {
            var aCrypt = new CrySimpleCrypt();
            aCrypt.SetPassword("secret");
            // 16 bytes encrypt to 32: a whole padding block is added even when the input is
            // already block-aligned.
            byte[] vbCrypt = aCrypt.Encrypt(new byte[16]);

            Assert.Equal(32, vbCrypt.Length);
            Assert.Equal(new byte[16], aCrypt.Decrypt(vbCrypt));
            aCrypt.SetPassword("other");
            // With the wrong password, decryption either throws FormatException, mapped to null,
            // or yields other bytes. Both differ from the plaintext.
            Assert.NotEqual(new byte[16], SafeDecrypt(aCrypt, vbCrypt));
        }

        private static byte[] SafeDecrypt(CrySimpleCrypt aCrypt, byte[] vbCrypt)
        {
            try { return aCrypt.Decrypt(vbCrypt); } catch (FormatException) { return null; }
        }

        [Fact]
        public void Rsa_public_and_private_operations_invert_each_other()
        {
            // Textbook key p = 61, q = 53: n = 3233, e = 17, d = 2753; 65^17 mod 3233 = 2790.
            var aKey = new RsaKey(new BigNumber(3233), new BigNumber(17), new BigNumber(2753));

            Assert.Equal(new BigNumber(2790), aKey.Encrypt(new BigNumber(65)));
            Assert.Equal(new BigNumber(65), aKey.Decrypt(new BigNumber(2790)));
            Assert.Equal(new BigNumber(65), aKey.Verify(aKey.Sign(new BigNumber(65))));
        }
    }
}
