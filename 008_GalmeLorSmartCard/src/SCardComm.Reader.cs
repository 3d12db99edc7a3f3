using System;
using System.Resources;

namespace GalmeLor.SmartCard
{
	public partial class SCardComm
	{
		/// <summary>
		/// True when connected to a REINER SCT reader (its PC/SC names start so); those readers are
		/// not asked for their PC/SC Part 10 feature list.
		/// </summary>
		public bool IsReinerSCT
		{
			get { return m_sConnectedReader != null && m_sConnectedReader.StartsWith("REINER SCT", StringComparison.OrdinalIgnoreCase); }
		}

		/// <summary>Resources of the terminal messages; the tables are not part of these sources (lookups hand back their key).</summary>
		protected ResourceManager ResourceManager
		{
			get { return null; }
		}
	}
}
