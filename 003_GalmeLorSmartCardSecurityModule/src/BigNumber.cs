/*
 * Does arbitrary-precision arithmetic on non-negative integers, stored as little-endian arrays of
 * 32-bit digits with a separate count of used digits. Most methods call Trim first so the count
 * excludes leading zero digits. Binary operations then extend both operands in place with
 * MinimizeLength so their arrays can be walked at the same length, which changes the operands'
 * counts but not their values. Results are built in fresh arrays and wrapped by the private
 * constructor, which trims them. Division, modular arithmetic, inverse and GCD are built on Add,
 * Sub, Mult and Div, and random values are decoded from random bytes.
 */
using System;
using System.Text;

namespace GalmeLor.SmartCard.SecurityModule
{

   /// <summary>
   /// This class represents natural numbers (including zero).
   /// </summary>
   public class BigNumber : IComparable
   {

	  // digits, least significant first
	  private UInt32[] digitArray;

	  // number of used digits
	  private int digitCount;

	  // initially allocated number of digits (32 bits each)
	  const int MAX_DIGITS = 65;

	  // public static members
	  public static readonly BigNumber NNFERMAT4; // the Fermat F4 number: 0x10001 = 65537 -> [00 01 00 01]; 65537 = 2^16 + 1
	  public static readonly BigNumber NNZERO;    // zero                                    -> [00]
	  public static readonly BigNumber NNONE;     // one                                     -> [01]

	  static BigNumber()
	  {
		 NNFERMAT4 = new BigNumber(65537);
		 NNZERO = new BigNumber();
		 NNONE = new BigNumber(1);
	  }

	  /// <summary>
	  /// Stores the value as a single digit, so zero starts with a count of 1 until the next Trim
	  /// drops the zero digit.
	  /// </summary>
	  public BigNumber(Int32 nValue)
	  {
		 if (nValue < 0)
			throw new ArgumentException();

		 digitArray = new UInt32[MAX_DIGITS];
		 digitArray[0] = (UInt32)nValue;
		 digitCount = 1;
	  }

	  public BigNumber()
	  {
		 digitArray = new UInt32[MAX_DIGITS];
		 digitCount = 0;
	  }

	  /// <summary>
	  /// Takes the given array without copying and trims it. For example, an Add result whose top
	  /// carry digit is zero ends one digit shorter.
	  /// </summary>
	  private BigNumber(UInt32[] bigint, Int32 digits)
	  {
		 digitArray = bigint;
		 digitCount = digits;

		 Trim();
	  }

	  // Methods
	  // =======

	  // zero omitting leading zero bytes
	  public void AssignZero()
	  {
		 // Only the count is reset and the old digits stay in the array, which is why
		 // MinimizeLength clears any digits it brings back into use.
		 digitCount = 0;
	  }

	  public bool IsZero()
	  {
		 Trim();

		 return digitCount == 0;
	  }

	  // number of digits
	  public int Digits
	  {
		 get
		 {
			Trim();

			return digitCount;
		 }
	  }

	  // number of bytes
	  public int Bytes
	  {
		 get
		 {
			Trim();

			if (digitCount == 0)
			   return 0;

			// Each lower digit counts four bytes, and the top digit counts one to four by its
			// size. For example, two digits with a top digit of 0x1234 give 4 + 2 = 6.
			int ret = (digitCount - 1) * 4;
			UInt32 last = digitArray[digitCount - 1];
			if (last > 0xFFFFFF)
			   ret += 4;
			else if (last > 0xFFFF)
			   ret += 3;
			else if (last > 0xFF)
			   ret += 2;
			else
			   ret++;

			return ret;
		 }
	  }

	  // number of bits
	  public int Bits
	  {
		 get
		 {
			Trim();

			if (digitCount == 0)
			   return 0;

			// NLZ returns the number of significant bits in the top digit, so two digits with a
			// top digit of 0x1234 give 32 + 13 = 45.
			return (digitCount - 1) * 32 + NLZ(digitArray[digitCount - 1]);
		 }
	  }


	  // property to get digit at specific position
	  public UInt32 this[int nDigitIndex]
	  {
		 get
		 {
			if (nDigitIndex < 0)
			   throw new ArgumentOutOfRangeException();

			// Digits past the used count read as zero, so numbers of different lengths can be
			// indexed alike.
			if (nDigitIndex >= digitCount)
				return 0;
			return digitArray[nDigitIndex];
		 }

		 set
		 {
			if (nDigitIndex < 0)
			   throw new ArgumentOutOfRangeException();

			// Writing past the end grows the number first, filling the gap with zero digits.
			if (nDigitIndex >= digitCount)
			   MinimizeLength(nDigitIndex + 1);

			digitArray[nDigitIndex] = value;
		 }
	  }

	  // Trim determines the count of used digits and removes leading zeros
	  public void Trim()
	  {
		 // Keeps the rule that the top used digit is non-zero, and a count of 0 means zero.
		 while ((digitCount > 0) && (digitArray[digitCount - 1] == 0))
			digitCount--;
	  }

	  private void MinimizeLength(int nTargetLength)
	  {
		 if (nTargetLength < 0)
			throw new ArgumentOutOfRangeException();

		 if (nTargetLength > digitCount)
		 {
			// The array is replaced only when it is too small, and then the used digits are copied
			// into an array of exactly the target size.
			if (digitArray.Length < nTargetLength)
			{
			   UInt32[] newBigInt = new UInt32[nTargetLength];
			   Buffer.BlockCopy(digitArray, 0, newBigInt, 0, digitCount * 4);
			   digitArray = newBigInt;
			}

			// Digits between the old count and the target can still hold values left behind by
			// Trim or AssignZero, so they are cleared.
			for (int i = digitCount; i < nTargetLength; i++)
			   digitArray[i] = 0;

			digitCount = nTargetLength;
		 }
	  }

	  // decodes big-endian octets in [nOffset, nOffset + nLength)
	  public static BigNumber Decode(byte[] vbBlob, int nOffset, int nLength)
	  {
		 if (vbBlob == null)
			throw new ArgumentNullException();

		 if (nOffset < 0 || nLength <= 0 || nOffset + nLength > vbBlob.Length)
			throw new ArgumentOutOfRangeException();

		 // Bytes 01 02 03 04 05 give len32 = 2, digit 0 = 0x02030405 and digit 1 = 0x01.
		 int len32 = (nLength + 3) / 4;
		 UInt32[] bigint = new UInt32[len32];

		 for (int i = nOffset + nLength - 1, j = 0; i >= nOffset; i--)
		 {
			// j counts bytes from the least significant end, and j % 4 picks the byte's place
			// inside digit j >> 2.
			UInt32 cur = ((UInt32)(vbBlob[i])) << ((j % 4) * 8);
			bigint[j >> 2] |= cur;
			j++;
		 }

		 return new BigNumber(bigint, len32);
	  }

	  // decodes this octet string
	  public static BigNumber Decode(byte[] vbBlob)
	  {
		 return Decode(vbBlob, 0, vbBlob.Length);
	  }

	  // encodes this value as big-endian octets in [nOffset, nOffset + nLength)
	  public void Encode(byte[] vbBlob, int nOffset, int nLength)
	  {
		 if (vbBlob == null)
			throw new ArgumentNullException();

		 // A window smaller than Bytes is rejected, while a larger one is left-padded with zero
		 // bytes.
		 if (nOffset < 0 || nLength < 0 || nOffset + nLength > vbBlob.Length || nLength < Bytes)
			throw new ArgumentOutOfRangeException();

		 for (int index = 0, i = nOffset + nLength - 1; i >= nOffset; i--)
		 {
            byte cur;
			// index counts bytes from the least significant end, and bytes beyond the stored
			// digits are written as zero.
			if (index < digitCount * 4) // with padding
			   cur = (byte)((digitArray[index >> 2] >> ((index % 4) * 8)) & 0xFF);
			else // without padding
			   cur = 0;

			vbBlob[i] = cur;
			index++;
		 }
	  }

	  // returns this value as big-endian octet string, left-padded with zeros to `nBytes`
	  public byte[] ToBytes()
	  {
		 return ToBytes(Bytes);
	  }

	  public byte[] ToBytes(int nBytes)
	  {
		 // ToBytes() passes Bytes itself, so the result has no leading zero bytes and zero encodes
		 // as an empty array.
		 if (nBytes < Bytes)
			throw new ArgumentOutOfRangeException();

		 byte[] vbBlob = new byte[nBytes];
		 Encode(vbBlob, 0, vbBlob.Length);
		 return vbBlob;
	  }


	  // decodes the given HEX string
	  public static BigNumber FromHex(string sHex)
	  {
		 if (sHex == null)
			throw new ArgumentNullException();

		 // Odd-length strings are rejected, so each byte needs both of its hex characters.
		 if ((sHex.Length & 1) == 1)
			throw new ArgumentOutOfRangeException();

		 // For "0102030405", len32 = 2: the first pass parses "02030405" at j = 2, and the second
		 // parses the remaining "01" because j is -6.
		 int len32 = (sHex.Length + 7) / 8;
		 uint[] bigint = new uint[len32];

		 int j = sHex.Length - 8;

		 for (int i = 0; i < len32; i++)
		 {
			if (j >= 0)
			   bigint[i] = UInt32.Parse(sHex.Substring(j, 8), System.Globalization.NumberStyles.HexNumber);
			else
			   bigint[i] = UInt32.Parse(sHex.Substring(0, 8 + j), System.Globalization.NumberStyles.HexNumber);

			j -= 8;
		 }

		 return new BigNumber(bigint, len32);
	  }

	  // HEX-encodes this number
	  public string ToHex()
	  {
		 // Prints the stored digits without trimming, each as eight uppercase hex characters, so
		 // 0x1234 gives "00001234" and a number with no digits gives an empty string.
		 StringBuilder sb = new StringBuilder(digitCount * 8);

		 for (int i = digitCount - 1; i >= 0; i--)
		 {
			string s = String.Format("{0:X8}", digitArray[i]);
			sb.Append(s);
		 }

		 return sb.ToString();
	  }

	  // Addition Math
	  public static BigNumber Add(BigNumber nnLeft, BigNumber nnRight)
	  {
		 if (nnLeft == null || nnRight == null)
			throw new ArgumentNullException();

		 nnLeft.Trim();
		 nnRight.Trim();
		 int cnt = Math.Max(nnLeft.digitCount, nnRight.digitCount);

		 nnLeft.MinimizeLength(cnt);
		 nnRight.MinimizeLength(cnt);

		 UInt32[] op0 = nnLeft.digitArray, op1 = nnRight.digitArray, resultBigInt = new UInt32[cnt + 1];

		 UInt32 carry = 0;
		 ulong res = 0;

		 // Each digit sum fits in 64 bits, and its high half becomes the next carry. For example,
		 // 0xFFFFFFFF + 1 gives digit 0 and carry 1, which lands in the extra digit at cnt.
		 for (int i = 0; i < cnt; i++)
		 {
			res = (ulong)op0[i] + op1[i] + carry;
			resultBigInt[i] = (uint)(res & 0xFFFFFFFF);
			carry = (UInt32)(res >> 32);
		 }

		 resultBigInt[cnt] = carry;

		 return new BigNumber(resultBigInt, cnt + 1);
	  }

	  // Subtraction Math
	  public static BigNumber Sub(BigNumber nnLeft, BigNumber nnRight)
	  {
		 if (nnLeft == null || nnRight == null)
			throw new ArgumentNullException();

		 nnLeft.Trim();
		 nnRight.Trim();
		 int cnt = Math.Max(nnLeft.digitCount, nnRight.digitCount);

		 nnLeft.MinimizeLength(cnt);
		 nnRight.MinimizeLength(cnt);

		 UInt32[] op0 = nnLeft.digitArray, op1 = nnRight.digitArray, resultBigInt = new UInt32[cnt];

		 UInt32 carry = 0;

		 for (int i = 0; i < cnt; i++)
		 {
			ulong op0t = op0[i];
			ulong op1t = (ulong)op1[i] + carry;

			// The digit wraps modulo 2^32, and a borrow of 1 moves on whenever the left digit is
			// smaller than the right digit plus the incoming borrow.
			resultBigInt[i] = (uint)(op0t - op1t);
			carry = (UInt32)((op0t < op1t) ? 1 : 0);
		 }

		 // A borrow out of the top digit means nnRight was larger, and negative results cannot be
		 // represented.
		 if (carry != 0)
			throw new OverflowException();

		 return new BigNumber(resultBigInt, cnt);
	  }

	  // Multiplication Math
	  public static BigNumber Mult(BigNumber nnLeft, BigNumber nnRight)
	  {
		 if (nnLeft == null || nnRight == null)
			throw new ArgumentNullException();

		 nnLeft.Trim();
		 nnRight.Trim();

		 // Uses schoolbook multiplication, and the product needs at most na + nb digits.
		 UInt32[] a = nnLeft.digitArray, b = nnRight.digitArray, p = new UInt32[nnRight.digitCount + nnLeft.digitCount];
		 int na = nnLeft.digitCount, nb = nnRight.digitCount;

		 for (int j = 0; j < nb; j++)
		 {
			UInt32 carry = 0;
			for (int i = 0; i < na; i++)
			{
			   // The term is at most (2^32-1)^2 + 2(2^32-1) = 2^64 - 1, so it cannot overflow the
			   // ulong.
			   ulong t = (ulong)a[i] * b[j] + p[i + j] + carry;
			   p[i + j] = (UInt32)(t & 0xFFFFFFFF);
			   carry = (UInt32)(t >> 32);
			}
			p[j + na] = carry;
		 }

		 return new BigNumber(p, nb + na);
	  }

	  // Division Math
	  public static BigNumber Div(BigNumber nnDividend, UInt32 nDivisor, out UInt32 nMod)
	  {
		 // Divides digit by digit from the top. t stays below the divisor, so each step fits 64
		 // bits; for example, digits [5, 1] divided by 2 give the quotient 0x80000002 and
		 // remainder 1.
		 uint[] uq = nnDividend.digitArray, rs = new UInt32[nnDividend.digitCount];
		 ulong t = 0;
		 Int32 i = nnDividend.digitCount;
		 while (i-- > 0)
		 {
			t <<= 32;
			t |= uq[i];
			rs[i] = (uint)(t / nDivisor);
			t %= nDivisor;
		 }

		 nMod = (uint)t;

		 return new BigNumber(rs, nnDividend.digitCount);
	  }

	  public static BigNumber Div(BigNumber nnDividend, BigNumber nnDivisor, out BigNumber nnMod)
	  {
		 if (nnDividend == null || nnDivisor == null)
			throw new ArgumentNullException();

		 if (nnDividend.IsZero())
		 {
			nnMod = new BigNumber();
			return new BigNumber();
		 }

		 if (nnDivisor.IsZero())
			throw new DivideByZeroException();

		 // A smaller dividend gives quotient 0 with a copy of itself as the remainder, and an
		 // equal one gives 1 with remainder 0.
		 Int32 result = nnDividend.CompareTo(nnDivisor);
		 if (result < 0)
		 {
			nnMod = nnDividend.Clone();
			return new BigNumber();
		 }
		 else if (result == 0)
		 {
			nnMod = new BigNumber();
			return new BigNumber(1);
		 }

		 // trivial divison
		 if (nnDivisor.Digits == 1)
		 {
			// A one-digit divisor uses the short division above, and its remainder is stored
			// through the indexer.
			UInt32 nModT = 0;
			BigNumber nnRetT = BigNumber.Div(nnDividend, nnDivisor[0], out nModT);

			nnMod = new BigNumber();
			nnMod[0] = nModT;

			return nnRetT;
		 }

		 // Long Division

		 // Normalize arguments
		 BigNumber dividend = nnDividend.Clone();
		 BigNumber divisor = nnDivisor.Clone();

		 // Normalize -> make divisor >= 2^31
		 int nShift = 32 - NLZ(divisor.digitArray[divisor.digitCount - 1]);
		 // nShift is the number of leading zero bits in the divisor's top digit; for example,
		 // 0x00012345 gives 15. Both numbers are shifted by it, which keeps the quotient
		 // unchanged, and the extra digit receives the bits pushed out of the top.
		 if (nShift > 0)
		 {
			dividend.MinimizeLength(dividend.digitCount + 1);
			divisor.MinimizeLength(divisor.digitCount + 1);
			dividend.LShift(nShift);
			divisor.LShift(nShift);
		 }

		 // The divisor's added digit is still zero after the shift and is trimmed away.
		 dividend.Trim();
		 divisor.Trim();

		 // Calculate Result Length
		 int n = divisor.digitCount, n0 = dividend.digitCount - n;

		 // Initialize State

		 UInt32[] a = divisor.digitArray;
		 // The dividend's own array is reduced in place and holds the remainder at the end.
		 UInt32[] q = dividend.digitArray;

		 BigNumber quotient = new BigNumber();
		 quotient.MinimizeLength(n0 + 1);

		 // D3: Subtract and correct partial result
		 bool mayBeReduced = true;
		 // Compares the top n digits with the divisor, and equality leaves mayBeReduced true. A
		 // top part that is at least the divisor gives a top quotient digit of 1 and has the
		 // divisor subtracted from it.
		 for (int j = n - 1; j >= 0; j--)
		 {
			if (q[j + n0] > a[j])
			{
			   mayBeReduced = true;
			   break;
			}
			else if (q[j + n0] < a[j])
			{
			   mayBeReduced = false;
			   break;
			}
		 }

		 if (mayBeReduced)
		 {
			quotient[n0] = 1;

			// Subtract un(x b^n0)
			UInt32 borrow = 0;
			for (int j = 0; j < n; j++)
			{
			   UInt32 t = q[n0 + j] - a[j] - borrow;
			   borrow = (UInt32)((t > q[n0 + j]) ? 1 : 0);
			   q[n0 + j] = t;
			}
		 }

		 // Q.D3: Main compute
		 ulong dx = (ulong)a[n - 1];
		 // a[n-2] exists because a one-digit divisor returned earlier.
		 ulong dy = (ulong)a[n - 2];

		 // Each pass produces one quotient digit from the remainder digits starting at position i.
		 for (int i = n0 - 1; i >= 0; i--)
		 {
			// D3: Trial partial division
			ulong sx = (((ulong)q[n + i]) << 32) + q[n + i - 1];
			// Estimates the digit from the top two remainder digits divided by the top divisor
			// digit.
			ulong dz = (ulong)a[n - 1];
			ulong arg = sx / dz;
			ulong mod = sx - (arg * dz);

			do
			{
			   // Lowers the estimate while it equals 2^32 or the second divisor digit shows it is
			   // too big. Once mod reaches 2^32 the test cannot fail, so the loop stops.
			   if (arg != 0x100000000 && arg * dy <= ((mod << 32) + q[n + i - 2]))
				  break;

			   arg--;
			   mod += dx;
			} while (mod < 0x100000000);

			// D3/4: Multiply and subtract
			ulong borrow = 0;
			// Subtracts arg times the divisor from the n+1 digits at i, carrying the product's
			// high half and the borrow together in one ulong.
			for (int j = 0; j <= n; j++)
			{
			   if (j < n)
			   {
				  ulong t = (((UInt32)arg) * (ulong)a[j]);
				  borrow += t;
			   }

			   UInt32 qt = q[i + j];
			   q[i + j] -= (UInt32)borrow;
			   borrow >>= 32;
			   if (q[i + j] > qt)
				  borrow++;
			}

			// D5: Test remainder
			// D6: Add back if subtraction was too big
			if (borrow != 0)
			{
			   // A remaining borrow means arg was one too large, so the divisor is added back and
			   // its final carry cancels the top borrow.
			   arg--;
			   ulong carry = 0;

			   for (int j = 0; j <= n; j++)
			   {
				  if (j < n)
				  {
					 carry += (((ulong)q[i + j]) + a[j]);
					 q[i + j] = (UInt32)carry;
					 carry >>= 32;
				  }
				  else
				  {
					 q[i + j] += (UInt32)carry;
				  }
			   }
			}

			// D7: Loop on j
			quotient[i] = (UInt32)arg;
		 }

		 // Undoes the normalization so the remainder is on the original scale.
		 if (nShift > 0)
			dividend.RShift(nShift);

		 nnMod = dividend;
		 return quotient;
	  }

	  public static BigNumber Mod(BigNumber nnDividend, BigNumber nnDivisor)
	  {
		 if (nnDividend == null || nnDivisor == null)
			throw new ArgumentNullException();

		 BigNumber nnMod;
		 BigNumber.Div(nnDividend, nnDivisor, out nnMod);

		 return nnMod;
	  }

	  // Modular Multiplication Math
	  public static BigNumber ModMult(BigNumber nnLeft, BigNumber nnRight, BigNumber nnMod)
	  {
		 // The full product is formed before reducing it, so it can have as many digits as both
		 // inputs together.
		 return BigNumber.Mod(BigNumber.Mult(nnLeft, nnRight), nnMod);
	  }

	  /// <summary>
	  /// Shifts the whole allocated array, not only the used digits, and returns the bits pushed
	  /// out of the last slot.
	  /// </summary>
	  public UInt32 LShift(int nBits)
	  {
		 if (nBits < 0 || nBits > 31)
			throw new ArgumentOutOfRangeException();

		 if (nBits == 0)
			return 0;

		 UInt32 rem = 0;
		 int rsh = 32 - nBits;
		 for (int i = 0; i < digitArray.Length; i++)
		 {
			UInt32 v = digitArray[i];
			digitArray[i] = (UInt32)((v << nBits) | rem);
			rem = (UInt32)(v >> rsh);
		 }

		 return rem;
	  }

	  /// <summary>
	  /// Walks from the top slot down, and returns the low bits shifted out of digit 0,
	  /// left-aligned.
	  /// </summary>
	  public UInt32 RShift(int nBits)
	  {
		 if (nBits < 0 || nBits > 31)
			throw new ArgumentOutOfRangeException();

		 if (nBits == 0)
			return 0;

		 UInt32 rem = 0;
		 int lsh = 32 - nBits;
		 for (int i = digitArray.Length - 1; i >= 0; i--)
		 {
			UInt32 v = digitArray[i];
			digitArray[i] = (UInt32)((v >> nBits) | rem);
			rem = (UInt32)(v << lsh);
		 }

		 return rem;
	  }

	  // Modular Exponentiation Math
	  public static BigNumber ModExp(BigNumber nnBase, BigNumber nnExponent, BigNumber nnModulus)
	  {
		 nnBase.Trim();
		 nnExponent.Trim();
		 nnModulus.Trim();

		 // Holds base^1, base^2 and base^3 mod nnModulus, indexed by a 2-bit exponent window value
		 // minus one.
		 BigNumber[] oddPowers = new BigNumber[3];
		 oddPowers[0] = nnBase.Clone();
		 oddPowers[1] = ModMult(nnBase, nnBase, nnModulus);
		 oddPowers[2] = ModMult(nnBase, oddPowers[1], nnModulus);

		 BigNumber result = new BigNumber(1);
		 // An exponent of zero skips the loop and returns 1.
		 int count = nnExponent.Digits;
		 UInt32[] exp = nnExponent.digitArray;

		 for (int dig = count - 1; dig >= 0; dig--)
		 {
			UInt32 w = exp[dig];

			// number of bits to process with this digit
			// normally 32
			// fewer for the most significant digit
			int steps = 32;

			// Drops leading zero bit pairs of the top digit. For 65537 = 0x00010001, seven shifts
			// leave 18 bits, or 9 windows: 01, seven 00 windows and 01, giving base^(4^8+1).
			if (dig == count - 1)
			{
			   // skip leading zeros
			   //
			   // w is always non-zero
			   while (S2bits(w) == 0)
			   {
				  w <<= 2;
				  steps -= 2;
			   }
			}

			// For each 2-bit window, squares twice and then multiplies by base^t when t is
			// non-zero.
			for (int bit = 0; bit < steps; bit += 2, w <<= 2)
			{
			   result = ModMult(result, result, nnModulus);
			   result = ModMult(result, result, nnModulus);
			   UInt32 t = S2bits(w);
			   if (t > 0)
				  result = ModMult(result, oddPowers[t - 1], nnModulus);
			}
		 }

		 result.Trim();
		 return result;
	  }

	  // Modular Inverse Math
	  public static BigNumber ModInv(BigNumber nnInvExponent, BigNumber nnModulus)
	  {

		 // x1, x2, q
		 BigNumber x1 = new BigNumber(1);
		 BigNumber x2 = new BigNumber();

		 // y1, y2, q
		 BigNumber y1 = nnInvExponent;
		 BigNumber y2 = nnModulus;

		 Int32 s = 1;

		 // Runs Euclid's algorithm on y1 and y2. x1 and x2 hold the coefficient magnitudes, which
		 // alternate in sign, and s tracks the sign of x1.
		 while (!y2.IsZero())
		 {
			BigNumber Q, T;
			Q = BigNumber.Div(y1, y2, out T);

			BigNumber T2 = BigNumber.Mult(Q, x2);
			BigNumber x = BigNumber.Add(x1, T2);

			x1 = x2;
			x2 = x;

			y1 = y2;
			y2 = T;

			s = -s;
		 }

		 // A negative coefficient is turned into its value mod nnModulus by subtracting it from
		 // nnModulus.
		 if (s < 0)
			return BigNumber.Sub(nnModulus, x1);

		 return x1;
	  }

	  // Clone Math
	  public BigNumber Clone()
	  {
		 // The copy gets the same capacity as the original, but only the used digits are copied.
		 UInt32[] cp = new UInt32[digitArray.Length];
		 Buffer.BlockCopy(digitArray, 0, cp, 0, digitCount * 4);

		 return new BigNumber(cp, digitCount);
	  }

	  // Equals Math
	  public override bool Equals(object aObject)
	  {
		 return this.CompareTo(aObject) == 0;
	  }

	  public override int GetHashCode()
	  {
		 // Trimming first makes equal values with different counts of leading zero digits hash
		 // alike.
		 Trim();

		 int xor = 0;
		 for (int i = 0; i < digitCount; i++)
			xor ^= (int)digitArray[i];

		 return xor;
	  }

	  #region IComparable Member

	  public int CompareTo(Object aObject)
	  {
		 // Any argument other than a BigNumber fails at this cast.
		 BigNumber nnRight = (BigNumber)aObject;
		 Trim();
		 nnRight.Trim();

		 int cnt = Math.Max(digitCount, nnRight.digitCount);
		 MinimizeLength(cnt);
		 nnRight.MinimizeLength(cnt);

		 // After padding both numbers to cnt digits, the first differing digit from the top
		 // decides the order.
		 for (int i = cnt - 1; i >= 0; i--)
		 {
			if (digitArray[i] < nnRight.digitArray[i])
			   return -1;
			else if (digitArray[i] > nnRight.digitArray[i])
			   return 1;
		 }

		 return 0;
	  }

	  #endregion IComparable Member

	  // ENCAPSULATING
	  // =============

	  // number of significant bits
	  private static int NLZ(UInt32 sig)
	  {
		 // Returns the number of significant bits by scanning down from the top bit, so 0 gives 0
		 // and 0x80000000 gives 32.
		 uint fir = 0x80000000;

		 int n;
		 for (n = 32; n > 0 && (fir & sig) == 0; fir >>= 1, n--)
			;

		 return n;
	  }

	  // two significant bits
	  private static UInt32 S2bits(UInt32 w)
	  {
		 // Returns the top two bits, 0 to 3, which is the current exponent window in ModExp.
		 return (uint)((w >> 30) & 0x03);
	  }

	  // Static Power Calculator
	  // 2^nExpnonent
	  public static BigNumber Pow2(Int32 nExponent)
	  {
		 if (nExponent < 0)
			throw new ArgumentOutOfRangeException();

		 // nExponent 32 gives 33 bits and 2 digits, with digit 1 set to 1 << 0.
		 int nBitCount = nExponent + 1;
		 int nDigits = (nBitCount / 32) + ((nBitCount & 31) == 0 ? 0 : 1);

		 BigNumber nn = new BigNumber();
		 nn.MinimizeLength(nDigits);

		 nn[nDigits - 1] = ((uint)1 << (nExponent & 31));
		 return nn;
	  }

	  // Greatest Common Divisor
	  public static BigNumber CalculateGCD(BigNumber nnLeft, BigNumber nnRight)
	  {
		 if (nnLeft == null || nnRight == null)
			throw new ArgumentNullException();

		 if (nnLeft.IsZero() && nnRight.IsZero())
			throw new DivideByZeroException();

		 // Runs Euclid's loop, where three keeps the last non-zero value. A zero nnLeft skips the
		 // loop and returns a copy of nnRight.
		 BigNumber one = nnLeft.Clone();
		 BigNumber two = nnRight;
		 BigNumber three = nnRight.Clone();
		 while (!one.IsZero())
		 {
			three = one;
			one = BigNumber.Mod(two, one);
			two = three;
		 }

		 return three;
	  }

	  // Generate Random BigNumbers
	  public static BigNumber GenerateRandom(BigNumber nnLeftIncl, BigNumber nnRightIncl)
	  {
		 if (nnLeftIncl == null || nnRightIncl == null)
			throw new ArgumentNullException();

		 BigNumber nnLowerIncl, nnUpperIncl;

		 if (nnLeftIncl.CompareTo(nnRightIncl) > 0)
		 {
			nnLowerIncl = nnRightIncl;
			nnUpperIncl = nnLeftIncl;
		 }
		 else
		 {
			nnLowerIncl = nnLeftIncl;
			nnUpperIncl = nnRightIncl;
		 }

		 // Shifts a draw from [0, upper - lower] into the range, after ordering the bounds.
		 BigNumber nnDif = BigNumber.Sub(nnUpperIncl, nnLowerIncl);
		 return BigNumber.Add(nnLowerIncl, GenerateRandom(nnDif));
	  }

	  public static BigNumber GenerateRandom(BigNumber nnMaxInclusive)
	  {
		 if (nnMaxInclusive == null)
			throw new ArgumentNullException();

		 if (nnMaxInclusive.IsZero())
			return new BigNumber();

		 // Draws numbers of the same bit length and rejects those above the bound. The bound's top
		 // bit is set, so over half of the draws are accepted.
		 int bitCount = nnMaxInclusive.Bits;

		 while (true)
		 {
			BigNumber randomValue = BigNumber.GenerateRandom(bitCount);

			if (randomValue.CompareTo(nnMaxInclusive) <= 0)
			   return randomValue;
		 }
	  }

	  public static BigNumber GenerateRandom(int bitCount)
	  {
		 if (bitCount <= 0)
			throw new ArgumentOutOfRangeException();

		 // Rounds up to whole bytes, so 12 bits take 2 bytes.
		 int byteCount = bitCount >> 3;
		 int remainder = bitCount & 0x07;
		 int nBytes = (remainder == 0) ? byteCount : (byteCount + 1);
		 byte[] arnd = new byte[nBytes];
		 CryRandom.FillRandomBytes(arnd, 0, arnd.Length);

		 BigNumber ret = BigNumber.Decode(arnd);
		 // Drops excess low bits by shifting right. For example, a 16-bit draw for 12 bits shifts
		 // by 4, and the result may still have fewer bits than requested.
		 if (ret.Bits > bitCount)
		 {
			int bits = ret.Bits - bitCount;
			ret.RShift(bits);
		 }

		 return ret;
	  }

   } // class BigNumber

} // namespace GalmeLor.SmartCard.SecurityModule
