using System;
using Microsoft.Win32;
using System.Windows.Forms;

namespace MAPI
{
	/// <summary>
	/// Management of a MAPI session
	/// </summary>
	internal class Session
	{
		private IMAPISession mapiSession;

		private Session(IMAPISession mapiSession)
		{
			this.mapiSession = mapiSession;
		}

		/// <summary>
		/// Log on for a session.
		/// </summary>
		/// <returns>Returns an open session.</returns>
		public static Session Logon()
		{
			// No window handle and no LOGON_UI flag, so no logon dialog is requested; a failed
			// logon surfaces as an exception from MAPILogonEx.
			return new Session(Mapi32.MAPILogonEx(
				IntPtr.Zero, 
				"", 
				"", 
				Mapi32.LogonFlags.EXTENDED));
		}

		/// <summary>
		/// Get the address book for the session.
		/// </summary>
		/// <returns>An address book initialized with the address book for this session.
		/// </returns>
		public AddressBook OpenAddressBook()
		{
			return new AddressBook(mapiSession.OpenAddressBook(IntPtr.Zero, IntPtr.Zero, 0));
		}
	}
}
