/*
 * Wraps a MAPI message and reads its sender and recipient addresses and its plain and HTML bodies,
 * and can save it as a file. Address lookups first take entry IDs from the message, then log on a
 * session and open each entry in the address book to gather its primary and proxy addresses. Body
 * reads open the property as a stream, read its whole size into a buffer and decode it as
 * ISO-8859-1, one byte per character.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Win32;
using System.Collections.Generic;

namespace MAPI
{
	/// <summary>
	/// Ett Outlook-message.
	/// </summary>

	internal class Message : MapiProp
	{
		IMessage mapiMessage;

		public Message(object mapiMessage) : base(mapiMessage)
		{
			this.mapiMessage = (IMessage)mapiMessage;
		}

		public EmailAddress SenderEmailAddress
		{
			get
			{
				var emailAddress = GetStringProperty(Mapi32.PR.SENDER_EMAIL_ADDRESS_A);
				var addressType = GetStringProperty(Mapi32.PR.SENDER_ADDRTYPE_A);
				return new EmailAddress (addressType, emailAddress);
			}
		}

		public List<EmailAddress> SenderSMTPEmailAddresses
		{
			get
			{
				var result = new List<EmailAddress>();

				// The primary address is kept only if its type is SMTP. Proxy addresses are then
				// appended with no check for duplicates, so the primary can appear twice.
				EmailAddress primaryAddress = SenderEmailAddress;
				if (primaryAddress.IsSMTP)
					result.Add(primaryAddress);
				
				// A new session is logged on here, because turning the sender's entry ID into
				// proxy addresses needs the address book.
				Session session = Session.Logon();
				AddressBook addressBook = session.OpenAddressBook();
				AddressEntry senderEntry = addressBook.OpenEntry(SenderEntryID);
				result.AddRange(EmailAddress.OnlySMTP(senderEntry.ProxyAddresses));
				return result;

			}
		}

		public EntryID SenderEntryID
		{
			get
			{
				return GetEntryIDProperty(Mapi32.PR.SENDER_ENTRYID);
			}
		}

		public unsafe List<EmailAddress> RecipientSMTPEmailAddresses
		{
			get
			{
				var result = new List<EmailAddress>();

				var entryIDs = new List<EntryID>();

				// Entry IDs are copied out of the row set first, because the rows are freed and
				// the table released in the finally block before any address-book lookup runs.
				IMAPITable iTable = mapiMessage.GetRecipientsTable(0);
				SRowSet* rows = null;
				try
				{
					rows = Mapi32.HrQueryAllRows(iTable, null, IntPtr.Zero, IntPtr.Zero, 0);
					for (uint i = 0; i < rows->cRows; i++)
					{
						// aRow is the first element of an inline array, so adding i steps to the
						// i-th row.
						SRow* row = &rows->aRow + i;
						// Gå igenom alla tags och kolla vilken som är entryID
						SPropValue* pVal = Mapi32.PpropFindProp(row->lpProps, row->cValues, Mapi32.PR.ENTRYID);
						// A recipient row without an ENTRYID column is skipped and contributes no
						// addresses.
						if (pVal != null)
							entryIDs.Add(new EntryID(pVal->Value.bin));
					}
				}
				finally
				{
					if (rows != null)
						Mapi32.FreeProws(rows);
					Marshal.ReleaseComObject(iTable);
				}

				Session session = Session.Logon();
				AddressBook addressBook = session.OpenAddressBook();
				foreach (EntryID entryID in entryIDs)
				{
					AddressEntry recipientEntry = addressBook.OpenEntry(entryID);
					result.Add(recipientEntry.PrimaryEmailAddress);
					result.AddRange(recipientEntry.ProxyAddresses);
				}
				// Each recipient's primary address and all its proxies are gathered before
				// filtering to SMTP, so non-SMTP primaries are dropped only here.
				return EmailAddress.OnlySMTP(result);
			}
		}

		public unsafe void CopyToFile(string fileName)
		{
			// OpenIMsgOnIStg needs pointers to the allocation and free functions, so they are
			// looked up by name in mapi32.dll. A failed load throws with the Win32 error code.
			IntPtr moduleHandle = Kernel32.LoadLibrary("mapi32.dll");
			if (moduleHandle == IntPtr.Zero)
			{
				string errorMsg = "LoadLibrary(\"mapi32.dll\") returnerade null\n"
					+ "GetLastWin32Error = " + Marshal.GetLastWin32Error().ToString();
				throw new Exception (errorMsg);
			}
			IntPtr lpAllocateBuffer = Kernel32.GetProcAddress(moduleHandle, "MAPIAllocateBuffer");
			IntPtr lpAllocateMore = Kernel32.GetProcAddress(moduleHandle, "MAPIAllocateMore");
			IntPtr lpFreeBuffer = Kernel32.GetProcAddress(moduleHandle, "MAPIFreeBuffer");

			Guid IID_StorageIID = new Guid ("00020D0B-0000-0000-C000-000000000046");
			Guid IID_Message = new Guid ("00020307-0000-0000-C000-000000000046");

			IMalloc defaultMalloc = null;
			IStorage storage = null;
			IMessage pMessage = null;
			try
			{
				defaultMalloc = Mapi32.MAPIGetDefaultMalloc();

				// The docfile is opened transacted, so nothing reaches disk until the Commit at
				// the end.
				storage = Ole32.StgCreateDocfile (
					fileName, 
					Ole32.STGM.TRANSACTED
						| Ole32.STGM.READWRITE
						| Ole32.STGM.CREATE, 
					0);	// reserved

				if (storage == null)
					throw new Exception ("StgCreateDocFile returnerade null.\nfileName = " + fileName);

				pMessage = Mapi32.OpenIMsgOnIStg ( 
					IntPtr.Zero,		//lpMsgSess
					lpAllocateBuffer,
					lpAllocateMore,
					lpFreeBuffer,
					defaultMalloc,
					IntPtr.Zero,		//lpMapiSup
					storage, 
					IntPtr.Zero,		//lpfMsgCallRelease
					0,					//ulCallerData, 
					0);					//ulFlags

				Ole32.WriteClassStg (storage, IID_StorageIID);

				// No interfaces or tags are excluded, so all properties are copied into the
				// file-backed message.
				mapiMessage.CopyTo(
					0,						//ciidExclude
					IntPtr.Zero,			//rgiidExclude
					(SPropTagArray*)null,	//lpExcludeProps
					IntPtr.Zero,			//ulUIParam
					IntPtr.Zero,			//lpProgress
					IID_Message,			//interfaceID, 
					pMessage, 
					0,						//copyFlags,
					IntPtr.Zero);			//problems

				// SaveChanges writes the message into the storage, and Commit then flushes the
				// transacted storage to the file. Skipping either leaves the file without the
				// message.
				pMessage.SaveChanges(0);

				storage.Commit(Ole32.STGC.DEFAULT);

			}
			catch (Exception e)
			{
				// Any failure is rethrown as a new exception that carries the file name and the
				// pointers and objects obtained so far, with the original as its inner exception.
				string errorMsg = "CopyToFile-undantag\n"
					+ "fileName: " + fileName + "\n"
					+ "moduleHandle: " + moduleHandle.ToString() + "\n"
					+ "lpAllocateBuffer: " + lpAllocateBuffer.ToString() + "\n"
					+ "lpAllocateMore: " + lpAllocateMore.ToString() + "\n"
					+ "lpFreeBuffer: " + lpFreeBuffer.ToString() + "\n"
					+ "defaultMalloc: " + ((defaultMalloc==null) ? "null" : defaultMalloc.ToString()) + "\n"
					+ "storage: " + ((storage==null) ? "null" : storage.ToString()) + "\n"
					;
				throw new Exception(errorMsg, e);
			}
			finally
			{
				if (defaultMalloc != null)
					Marshal.ReleaseComObject(defaultMalloc);
				
				if (storage != null)
					Marshal.ReleaseComObject(storage);

				if (pMessage != null)
					Marshal.ReleaseComObject(pMessage);
			}
		}

		public string HTMLBody
		{
			get
			{
				Guid IID_IStream = new Guid ("0000000C-0000-0000-C000-000000000046");
				IStream iStream = null;
				byte[] buf = null;
				bool retryFlag = false;
				try
				{
					// If the provider reports MAPI_E_NO_SUPPORT for the text HTML tag, the binary
					// HTML tag is opened instead. Any other COM error propagates.
					iStream = (IStream)mapiMessage.OpenProperty(Mapi32.PR.BODY_HTML_A, IID_IStream, 0, 0);
				}
				catch (COMException e)
				{
					const int MAPI_E_NO_SUPPORT = unchecked((int)0x80040102);

					if (e.ErrorCode == MAPI_E_NO_SUPPORT)
						retryFlag = true;
					else
						throw;
				}
				if (retryFlag)
					iStream = (IStream)mapiMessage.OpenProperty(Mapi32.PR.BODY_HTML_BIN, IID_IStream, 0, 0);

				try
				{
					System.Runtime.InteropServices.ComTypes.STATSTG stat;
					// Only cbSize from Stat is used: it sizes the buffer that a single Read call
					// fills.
					iStream.Stat(out stat, 1);

					buf = new byte[stat.cbSize];
					iStream.Read(buf, buf.Length, IntPtr.Zero);
				}
				finally
				{
					if (iStream != null)
						Marshal.ReleaseComObject(iStream);
				}
				return System.Text.Encoding.GetEncoding("iso-8859-1").GetString(buf);
			}
		}

		public string HTMLBodyBinary
		{
			get
			{
				Guid IID_IStream = new Guid ("0000000C-0000-0000-C000-000000000046");
				IStream iStream = null;
				byte[] buf = null;
				try
				{
					// Reads the binary HTML tag directly, with no fallback. A COM error when
					// opening it propagates to the caller.
					iStream = (IStream)mapiMessage.OpenProperty(Mapi32.PR.BODY_HTML_BIN, IID_IStream, 0, 0);
					System.Runtime.InteropServices.ComTypes.STATSTG stat;
					iStream.Stat(out stat, 1);

					buf = new byte[stat.cbSize];
					iStream.Read(buf, buf.Length, IntPtr.Zero);
				}
				finally
				{
					if (iStream != null)
						Marshal.ReleaseComObject(iStream);
				}
				return System.Text.Encoding.GetEncoding("iso-8859-1").GetString(buf);
			}
		}

		public string Body
		{
			get
			{
				Guid IID_IStream = new Guid ("0000000C-0000-0000-C000-000000000046");
				IStream iStream = null;
				byte[] buf = null;
				try
				{
					iStream = (IStream)mapiMessage.OpenProperty(Mapi32.PR.BODY_A, IID_IStream, 0, 0);
					System.Runtime.InteropServices.ComTypes.STATSTG stat;
					iStream.Stat(out stat, 1);

					buf = new byte[stat.cbSize];
					iStream.Read(buf, buf.Length, IntPtr.Zero);
				}
				catch (COMException ce)
				{
					// A COM error with code MAPI_E_NOT_FOUND yields an empty string, so a message
					// without a plain-text body reads as empty. Other errors propagate.
					if (ce.ErrorCode == MAPI_E_NOT_FOUND)
						return "";
					else
						throw;
				}
				finally
				{
					if (iStream != null)
						Marshal.ReleaseComObject(iStream);
				}
				return System.Text.Encoding.GetEncoding("iso-8859-1").GetString(buf);
			}
		}
	}
}
