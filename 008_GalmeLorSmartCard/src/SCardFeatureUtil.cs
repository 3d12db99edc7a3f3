/*
 * Reads the feature list of a smart card reader and interprets it. GetFeatureListFromReader sends
 * a control request through the SCardComm given to the constructor and returns the raw reply
 * bytes. The caller then passes those bytes to ExtractControlCodeFromFeatureList, which walks them
 * in 6-byte entries to find the control code for one tag; the lookup keeps no state between calls.
 * StringifyFeature maps a tag number to display text and needs neither the reader nor the list.
 */
using System;
using System.Runtime.CompilerServices;

namespace GalmeLor.SmartCard {
    public class SCardFeatureUtil {
        /// <summary>
        /// Control code sent to the reader, with no input buffer, to ask for its feature list.
        /// </summary>
        private const int CM_IOCTL_GET_FEATURE_REQUEST = 0x313520;

        /// <summary>
        /// Connection used by every Control call; it is set once in the constructor and cannot be
        /// null afterwards.
        /// </summary>
        private readonly SCardComm m_Scard;

        /// <summary>
        /// No method of this class reads or writes this property.
        /// </summary>
        public int m_nCtlVerifyPinStart { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public SCardFeatureUtil(SCardComm scard) {
            // Rejecting null here means GetFeatureListFromReader cannot fail on a missing
            // connection later.
            if (scard == null) {
                throw new ArgumentNullException(unchecked(SecretStore.Decrypt(EncryptedStrings.DecryptString("\u0007\u0003åíª", ~(1573536126 - 370111091) + -273317471), (-(((~187543369 ^ -314871446) + 340930028 ^ -365220077) - -495923703) + ((~((1060497961 - -123188075 >> 2) + -86964059) ^ 420909168) + -295782422) - (-((-(-(972464907 ^ 7044798) - -290414266) ^ -198409140) - -439326517) + -570655977) ^ (((-506640477 ^ -61989554) - 227795981 << 1) + 144284634 ^ -180553825)) - ((~~(~736886310 + -708425528 - -403055572) - -115892123 ^ 291096075) + 436603316))));
            }

            m_Scard = scard;
        }

        /// <summary>
        /// Gets feature list from smartcard reader.
        /// </summary>
        /// <returns>
        /// The feature list, or null when the reader does not report one.
        /// </returns>
        public byte[] GetFeatureListFromReader() {
            byte[] AttrFeature;

            try {
                // The reader's reply arrives in the out array; no request data is sent.
                m_Scard.Control(CM_IOCTL_GET_FEATURE_REQUEST, null,
                    out AttrFeature);
            } catch (Exception) {
                // Any exception from Control yields null instead of propagating, so callers must
                // check for null before walking the list.
                AttrFeature = null;
            }

            return AttrFeature;
        }

        /// <summary>
        /// Extracts the I/O control code that the reader reports for a feature tag.
        /// Each entry of the feature list holds 6 bytes: tag, length and a 4 byte control code.
        /// </summary>
        /// <param name="featureList">
        /// Feature list as returned by the reader.
        /// </param>
        /// <param name="featureTag">
        /// The feature tag to look up.
        /// </param>
        /// <returns>
        /// The I/O control code, or 0 when the tag is not in the list.
        /// </returns>
        public int ExtractControlCodeFromFeatureList(byte[] featureList, int featureTag)
        {
            bool found = false;
            int controlCode = 0;
            // The i + 6 bound skips a trailing partial entry; for example, a 14-byte list is read
            // at offsets 0 and 6 only. An empty list ends the loop at once and gives 0.
            for (int i = 0; i + 6 <= featureList.Length; i += 6)
            {
                byte tag = featureList[i];
                controlCode = 0;
                // Bytes 2 to 5 are first read little endian; for example, 20 35 31 00 gives
                // 0x00313520.
                controlCode = featureList[i + 2] + (featureList[i + 3] <<  8) + (featureList[i + 4] << 16) +
                              (featureList[i + 5] << 24);
                // Only codes whose upper half is 0x0031 or 0x0022 are accepted as read. For
                // example, bytes 00 31 35 20 first give 0x20353100, fail this check, and are
                // re-read as 0x00313520.
                if ((controlCode & 0xFFFF0000L) != 0x310000L && (controlCode & 0xFFFF0000L) != 0x220000L)
                {
                    // Not a known control code in little endian order: read it in big endian order.
                    controlCode = (featureList[i + 2] << 24) + (featureList[i + 3] << 16)
                                  + (featureList[i + 4] << 8) + featureList[i + 5];
                }
                // The tag is cast to byte, so only its low 8 bits count: featureTag 0x105 matches
                // an entry tagged 0x05.
                if (tag == (byte)featureTag)
                {
                    found = true;
                    break;
                }
            }
            // Returns the code of the first matching entry; a missing tag returns 0, which looks
            // the same as a listed code of 0.
            return found ? controlCode : 0;
        }

        /// <summary>
        /// Stringify Feature
        /// </summary>
        /// <param name="featureTag">
        /// Tag from a list of features.
        /// </param>
        /// <returns>
        /// Text for the given feature tag.
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public string StringifyFeature(int featureTag) {
            // Default text for tags outside 0x01 to 0x13; each case below replaces it.
            string featureString = StringDecoder.Decode(EncryptedStrings.DecryptString("®ÜÅ9yIl\u008D~ñ:_", unchecked(-~-(~-1143645768 ^ 604163184)) >> 1));

            // Tags 0x01, 0x03, 0x0B, 0x0C and 0x0E give an empty string instead of the default;
            // every other tag from 0x01 to 0x13 gets its own text.
            switch (featureTag) {
                case 0x01:
                    featureString = string.Empty;
                break;
                
                case 0x02:
                    featureString = StringDecoder.Decode(EncryptedStrings.DecryptString("M\u00176Ï¹IUûev\u0012Ï", unchecked(-(-~-(-2140680496))) ^ 363193095));
                break;
                
                case 0x03:
                    featureString = string.Empty;
                break;

                case 0x04:
                    featureString = StringDecoder.Decode(EncryptedStrings.DecryptString(")QÑý½é\0$²×9¤", (unchecked(-~(-(1234449981 ^ -254327158) + -643925314)) ^ 348803400) << 1 ^ -52390280));
                break;
                
                case 0x05:
                    featureString = "Get Key Pressed";
                break;
                
                case 0x06:
                    featureString = StringDecoder.Decode(EncryptedStrings.DecryptString("?áÂ©X\u009EÅë`³\u0085i", unchecked(~(-(-(-1047936407 - 702615250)) - -142673275) + -233606262 - -210954865 + -625179011) ^ -153950216));
                break;

                case 0x07:
                    featureString = "Modify PIN Direct";
                break;
                
                case 0x08:
                    featureString = "MCT Reader Direct";
                break;

                case 0x09:
                    featureString = "MCT Universal";
                break;

                case 0x0A:
                    featureString = "IFD PIN Properties";
                break;

                case 0x0B:
                    featureString = string.Empty;
                break;

                case 0x0C:
                    featureString = string.Empty;
                break;

                case 0x0D:
                    featureString = StringDecoder.Decode(EncryptedStrings.DecryptString("\u009Eôº_\u0088=Ê?'±µH", unchecked((-183933005 ^ 346776951) + -297154879)));
                break;
                
                case 0x0E:
                    featureString = string.Empty;
                break;

                case 0x0F:
                    featureString = StringDecoder.Decode(EncryptedStrings.DecryptString("C×u\u0006¶\u00ADªyÆ4\u001Cq", unchecked(-((-(-1821853107) ^ 597920471 ^ 275411652) - -182391854))));
                break;
                
                case 0x10:
                    featureString = "Get Key";
                break;
                
                case 0x11:
                    featureString = StringDecoder.Decode(EncryptedStrings.DecryptString("UÊGªÄJ5\rÙû\u0016]", unchecked(-(-~-((-710164363 + 612714809 ^ 508735946) + 29098321) + 372503459))));
                break;
                
                case 0x12:
                    featureString = "Get TLV Properties";
                break;
                
                case 0x13:
                    featureString = StringDecoder.Decode(EncryptedStrings.DecryptString("\u0091LwÈSG7±ie\u00A0Ð", unchecked(-(-(~255639016 ^ 382070836))) ^ 703427264));
                break;
            }

            return featureString;
        }
    }
}
