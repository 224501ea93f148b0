/*
 * Copies a native binary entry ID into a managed array, so it stays usable after the native buffer
 * holding it is freed.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace MAPI
{
	// EntryID

	internal class EntryID
	{
		public byte[] Bytes;

		public EntryID(SBinary entryID)
		{
			Bytes = new byte[entryID.cb];
			Marshal.Copy(entryID.lpb, Bytes, 0, (int)entryID.cb);
		}

		public int Length
		{
			get { return Bytes.Length; }
		}

	}
}
