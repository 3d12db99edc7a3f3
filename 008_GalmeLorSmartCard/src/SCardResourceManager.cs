using System;
using System.Collections.Generic;

namespace GalmeLor.SmartCard
{
	/// <summary>
	/// Holds the PC/SC resource manager context that SCardComm instances connect through.
	/// </summary>
	public class SCardResourceManager : IDisposable
	{
		private IntPtr m_hContext = IntPtr.Zero;

		public IntPtr Context
		{
			get { return m_hContext; }
		}

		/// <summary>Establishes the context once; returns false if PC/SC refuses it.</summary>
		public bool EstablishContext(SCardContextScope nScope)
		{
			if (m_hContext != IntPtr.Zero)
			{
				throw new InvalidOperationException();
			}
			IntPtr hContext;
			uint nResult = NativeCardAttributes.SCardEstablishContext((uint)nScope, IntPtr.Zero, IntPtr.Zero, out hContext);
			if (nResult != PcscError.Success)
			{
				return false;
			}
			m_hContext = hContext;
			return true;
		}

		/// <summary>Names of the readers in the given groups (all readers for none); empty when no reader is attached.</summary>
		public List<string> ListReaders(string[] vsGroups)
		{
			if (m_hContext == IntPtr.Zero)
			{
				throw new InvalidOperationException();
			}
			string sGroups = (vsGroups == null || vsGroups.Length == 0) ? null : string.Join("\0", vsGroups) + "\0\0";
			uint nLength = 0;
			uint nResult = NativeCardAttributes.SCardListReaders(m_hContext, sGroups, null, ref nLength);
			if (nResult == PcscError.Success)
			{
				char[] vcReaders = new char[nLength];
				nResult = NativeCardAttributes.SCardListReaders(m_hContext, sGroups, vcReaders, ref nLength);
				if (nResult == PcscError.Success)
				{
					return new List<string>(new string(vcReaders, 0, (int)nLength).Split('\0', StringSplitOptions.RemoveEmptyEntries));
				}
			}
			if (nResult == PcscError.NoReadersAvailable)
			{
				return new List<string>();
			}
			SCardException.ThrowForStatus(nResult);
			throw new InvalidProgramException();
		}

		public void Dispose()
		{
			if (m_hContext != IntPtr.Zero)
			{
				NativeCardAttributes.SCardReleaseContext(m_hContext);
				m_hContext = IntPtr.Zero;
			}
			GC.SuppressFinalize(this);
		}
	}
}
