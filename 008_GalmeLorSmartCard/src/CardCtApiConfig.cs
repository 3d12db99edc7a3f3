/*
 * Holds the settings for a CT-API card terminal connection: a DLL name, a CTN, a port and three
 * optional procedure names. The properties validate what callers assign, while the constructor and
 * Load write the fields directly. Load parses an XML string whose elements must come in a fixed
 * order, and Save writes the same layout back, so Save's output can be passed to Load. When no CTN
 * is given, it defaults to the port plus one. Equality and hashing use only the DLL name, CTN and
 * port.
 */
using System;
using System.IO;
using System.Xml;

namespace GalmeLor.SmartCard
{
	public class CardCtApiConfig
	{
		private string ctApiDll;
		/// <summary>
		/// 設定 CtAPI DLL 名
		/// </summary>
		public string CtApiDll
		{
			get
			{
				return this.ctApiDll;
			}
			set
			{
				// Rejects null with ArgumentNullException and the empty string with
				// ArgumentOutOfRangeException; the parameterless constructor leaves the field null
				// until it is set.
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				if (value.Length == 0)
				{
					throw new ArgumentOutOfRangeException();
				}
				this.ctApiDll = value;
			}
		}

		private int ctApiCtn;
		/// <summary>
		/// 設定 CTN
		/// </summary>
		public int CtApiCTN
		{
			get
			{
				return this.ctApiCtn;
			}
			set
			{
				// Accepts 0 through 65535 inclusive, the unsigned 16-bit range, so -1 or 65536
				// throws.
				if (value < 0 || value > 65535)
				{
					throw new ArgumentOutOfRangeException();
				}
				this.ctApiCtn = value;
			}
		}

		private int ctApiPort;
		/// <summary>
		/// 設定通訊埠
		/// </summary>
		public int CtApiPort
		{
			get
			{
				return this.ctApiPort;
			}
			set
			{
				// Same 0–65535 range as the CTN; Load assigns the field directly, so a parsed
				// value outside this range is kept.
				if (value < 0 || value > 65535)
				{
					throw new ArgumentOutOfRangeException();
				}
				this.ctApiPort = value;
			}
		}

		private string initProcName;
		/// <summary>
		/// 初始化指令在 Config 檔中的特殊名稱
		/// </summary>
		public string CtInitProcName
		{
			get
			{
				return this.initProcName;
			}
            set
			{
				// Null is allowed and means the element is absent, so Save omits it; only an empty
				// string is rejected.
				if (value != null && value.Length == 0)
				{
					throw new ArgumentOutOfRangeException();
				}
				this.initProcName = value;
			}
		}

		private string dataProcName;
		/// <summary>
		/// 交易指令在 Config 檔中的特殊名稱
		/// </summary>
		public string CtDataProcName
		{
			get
			{
				return this.dataProcName;
			}
			set
			{
				if (value != null && value.Length == 0)
				{
					throw new ArgumentOutOfRangeException();
				}
				this.dataProcName = value;
			}
		}

		private string closeProcName;
		/// <summary>
		/// 安全關閉指令在 Config 檔中的特殊名稱
		/// </summary>
		public string CtCloseProcName
		{
			get
			{
				return this.closeProcName;
			}
            set
            {
				if (value != null && value.Length == 0)
				{
					throw new ArgumentOutOfRangeException();
				}
				this.closeProcName = value;
			}
		}

		/// <summary>
		/// 建構一個物件
		/// </summary>
		public CardCtApiConfig()
		{
		}

		/// <summary>
		/// 以成員值建構一個物件
		/// </summary>
		/// <param name="sCtApiDll">CtAPI DLL 名</param>
		/// <param name="nCtApiPort">通訊埠</param>
        public CardCtApiConfig(string sCtApiDll, int nCtApiPort)
		{
			// Applies the same checks as the DLL and port setters before any field is written, so
			// a failed call leaves no partly built object.
			if (sCtApiDll == null)
			{
				throw new ArgumentNullException();
			}
			if (sCtApiDll.Length == 0)
			{
				throw new ArgumentOutOfRangeException();
			}
			if (nCtApiPort < 0 || nCtApiPort > 65535)
			{
				throw new ArgumentOutOfRangeException();
			}

			this.ctApiDll = sCtApiDll;
			// The CTN is derived from the port: port 3 gives CTN 4, the same default Load uses
			// when its CTN element is missing.
			this.ctApiCtn = nCtApiPort + 1;
			this.ctApiPort = nCtApiPort;
		}

		public void Load(string sXmlConfig)
		{
			// Any malformed XML or wrong element name raises XmlException from the reader calls
			// below.
			StringReader stringReader = new StringReader(sXmlConfig);
			XmlTextReader reader = new XmlTextReader(stringReader);
			// With no resolver, the reader does not fetch external resources referenced by the
			// input.
			reader.XmlResolver = null;
			// Skipping whitespace keeps indentation between elements from turning into text nodes
			// that would break the strict element sequence below.
			reader.WhitespaceHandling = WhitespaceHandling.None;
			// Moves onto the first node; ReadStartElement then skips past a leading declaration to
			// the root element and throws if the root's name does not match.
			reader.Read();
			reader.ReadStartElement(unchecked(SecretStore.Decrypt(EncryptedStrings.DecryptString("¶C¿åé´", -(1298670537 ^ 583538584 ^ -464222472)), ~-((~((-(1527791332) + -395401948 ^ -123063987) - -106143142) ^ 542404517) + -~675073294) + (~(-(1226204273) + 336374326) + -322962109))));
			// The DLL and port elements are required and must appear in this order;
			// ReadElementString with a name throws when the current element has a different name.
			this.ctApiDll = reader.ReadElementString(unchecked(SecretStore.Decrypt(EncryptedStrings.DecryptString("ú¹[ÎkM¹/", ~(1024706364 ^ 395108360) + -580927085 - -456626444 + 181362663 - -355162613), ~-(668065506) + 601919378 + ~(-(-(-341368417) - -612131746) + 357491796) ^ (609481407 ^ 555013982) - -367812787)));
			// XmlConvert.ToInt32 throws on non-numeric text or values outside the Int32 range.
			this.ctApiPort = XmlConvert.ToInt32(reader.ReadElementString(unchecked(SecretStore.Decrypt(EncryptedStrings.DecryptString("Ç?W3^\u0093\u008C/Ë", 1492608258 - -645193225 ^ 191301030), ((-~(1487173511 + -347921635) ^ ~-(-128357963 + 624176165)) >> -(-290901901 ^ 290901901)) - (~~(~(~2094707718 - -452321730) + -699528640) + -436251055) ^ ~(-(26044663) + 129038260 - 672446823) + -189597933 - 34171414))));
			// Optional CTN element; when it is absent, the CTN falls back to the port plus one, so
			// port 10 gives CTN 11.
			if (reader.IsStartElement(unchecked(SecretStore.Decrypt(EncryptedStrings.DecryptString("Ê\u0014y(h#òÍ", ~(~-(-(-~-(-1443572415) - -278916994)) - 224405319)), ~-(-~198861064 ^ -433553216)))))
			{
				this.ctApiCtn = XmlConvert.ToInt32(reader.ReadElementString());
			}
			else
			{
				this.ctApiCtn = this.ctApiPort + 1;
			}
			// Each optional procedure element is tested in a fixed order; a missing one resets its
			// field to null, so values from an earlier Load or setter do not survive.
			if (reader.IsStartElement(unchecked(SecretStore.Decrypt(EncryptedStrings.DecryptString("", ~~(-(76488227) + 673841548 ^ 613769451) ^ -352490978), ((~(~(~(-~139169892 + ((~(~(~(1819139755 + 135408868) + -192196137) >> 2) ^ 172128273) >> 4)) ^ -(-(~-248067775 - -184500218) + -307910518 ^ 163570353)) >> -~((-245427061 << 1 ^ 529394455) + 46939647 >> 2)) ^ (~((-241726371 + -139131238 ^ -458326893) - 441749314 << 1 ^ 33778569) - 568476833 ^ -497141536)) << (~(-(466124022) ^ 358030705) + -142598678 ^ 102727532)) - (-755263981 - -312961169)))))
			{
				this.initProcName = reader.ReadElementString();
			}
			else
			{
				this.initProcName = null;
			}
			if (reader.IsStartElement(unchecked(SecretStore.Decrypt(EncryptedStrings.DecryptString("Î\u0093N¹\u008EÅ|'(]¢ã\u0008ý", -~-~(-(-1035631665 - 259469116) - -651796218)), -~(((-343843549 - -211883080 ^ 586530506 ^ (~-1620077233 ^ 537560144) - 591392361) - (-~-(-202443013) + -700202922) ^ -((~-~((-270973465 ^ 208116977) >> 1) ^ -441439463) - -20463287) + 126698265) + (-(-67754321 - -50604149 + -304178274) - 623932441))))))
			{
				this.dataProcName = reader.ReadElementString();
			}
			else
			{
				this.dataProcName = null;
			}
			if (reader.IsStartElement(StringDecoder.Decode(EncryptedStrings.DecryptString("", 1946896685))))
			{
				this.closeProcName = reader.ReadElementString();
			}
			else
			{
				this.closeProcName = null;
			}
			// Requires the root's closing tag next, so an extra or misordered element throws here.
			reader.ReadEndElement();
			reader.Close();
			stringReader.Close();
		}

		public string Save()
		{
			// Writes no XML declaration. The element order is DLL, port, CTN, then the non-null
			// procedure names, which is the order Load reads.
			StringWriter stringWriter = new StringWriter();
			XmlTextWriter writer = new XmlTextWriter(stringWriter);
			writer.WriteStartElement(unchecked(SecretStore.Decrypt(EncryptedStrings.DecryptString("X\u0082O;:¡", ~(1988495978 + 103748117)), -(-(-((((~-1757035311 >> 1) + 627371400 ^ 324249536) - -424710228 ^ 193127263) - 63433563)) + ((-239014161 + 523487607 - -179466878 ^ -519110562) - -494140231)))));
			writer.WriteElementString(unchecked(SecretStore.Decrypt(EncryptedStrings.DecryptString("'ÿyèù«\u0095\u008B", ~((-988526357 ^ 380719091) + -291271815 - -202192624) - -210660733), -~-(-(1205059986) + -301777787) + ~(-(-856577459) - 393638895))), this.ctApiDll);
			writer.WriteElementString(unchecked(SecretStore.Decrypt(EncryptedStrings.DecryptString("úp¥\u00A0\u009AÂ#\u0087¥", -(-(1270438061 + 487339588)) ^ -342923915), -(1625364570 - 261228547 ^ -202992733) ^ (~(-(901182116 + 211187754) - -615954519 ^ 217116441) ^ -361521585) - 486089918)), XmlConvert.ToString(this.ctApiPort));
			// The CTN is always written, so reloading keeps the stored value instead of
			// recomputing port plus one.
			writer.WriteElementString(unchecked(SecretStore.Decrypt(EncryptedStrings.DecryptString("ý´(\u001Ab\u0013\u001Bö", ~(-~(1614709586 ^ 237688013) - 417335626 ^ 696344483)), ((858908542 - 632342807 ^ 370783785) - 664155589 ^ -397231334) - (-(697554357 + 215246576) + 643428951 << 1) ^ ~(~(360552004 - 642704990) + -321339752))), XmlConvert.ToString(this.ctApiCtn));
			// Null names are skipped, which makes Load set them back to null.
			if (this.initProcName != null)
			{
				writer.WriteElementString(unchecked(SecretStore.Decrypt(EncryptedStrings.DecryptString("\u009FÆkÂVn\u001F@ù\u000FÈavÓ", ~(~-1991873315 ^ 168593281)), -((-(-(1005372207 + -524905151 - -174617940) + 98798547) ^ -479518883) + -339968036 - (-(~-(1412002340 ^ -92974179) ^ 349315627) - 554084836)) - (-(-616479535 + 670304790) ^ -647970882) + ((-1178398738 - -82451818 ^ -209796868) >> 2 ^ -33308206))), this.initProcName);
			}
			if (this.dataProcName != null)
			{
				writer.WriteElementString(unchecked(SecretStore.Decrypt(EncryptedStrings.DecryptString("jþ¶?Ô\u008D÷%\u001Bº\u008BV\u0006Y", ~(-~-1420078562 - 550698256 + 380051890) ^ 132087561 ^ -633006209), ~((1050686685 - 355474877 - -403627444 + ((738101715 - -32860619 ^ -581102968 ^ -26668091) + -96480950) ^ (-~(-(-990803769) - -82658750) ^ 535369399)) - (-~(~(-11586564 + -666634600) - 506430225 + -128833850) - 224720662)) - (~-1198039905 - 643735927 - 523706766 << 2))), this.dataProcName);
			}
			if (this.closeProcName != null)
			{
				writer.WriteElementString(StringDecoder.Decode(EncryptedStrings.DecryptString("", unchecked(-(~-2130971061 ^ 61939676)))), this.closeProcName);
			}
			writer.WriteEndElement();
			// Closing the writer flushes the root's end tag into the StringWriter before its text
			// is read.
			writer.Close();
			stringWriter.Flush();
			string xml = stringWriter.ToString();
			stringWriter.Close();
			return xml;
		}

		public override bool Equals(object rhs)
		{
			// The as cast yields null both for a null argument and for any other type, and both
			// cases return false.
			CardCtApiConfig other = rhs as CardCtApiConfig;
			if (other == null)
			{
				return false;
			}
			// Uses an ordinal string comparison for the DLL name. Two configs that differ only in
			// procedure names compare equal.
			return this.ctApiDll == other.ctApiDll && this.ctApiCtn == other.ctApiCtn && this.ctApiPort == other.ctApiPort;
		}

		public override int GetHashCode()
		{
			// XORs the same three fields Equals compares, with a null DLL counting as 0, so equal
			// objects hash alike. For example, CTN 2 and port 1 contribute 2 ^ 1 = 3.
			return (this.ctApiDll == null ? 0 : this.ctApiDll.GetHashCode()) ^ this.ctApiCtn ^ this.ctApiPort;
		}
    }
}
