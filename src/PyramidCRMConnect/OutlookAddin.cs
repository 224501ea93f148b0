/*
 * Connects the add-in to Outlook and performs the CRM actions started from explorer bars,
 * inspector bars and ribbon buttons. OnConnection stores the application, computes IsTrusted once,
 * hooks explorer, inspector, options-page and quit events, and creates a SentItemCatcher on the
 * Sent Mail folder. OnDisconnection removes those hooks. IsTrusted splits several actions into an
 * object-model route and a MAPI or simulated-keystroke route. Login and CRM calls go through the
 * Connect object via Krut and MakeSureIsLoggedIn.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

using Pyramid;
using MAPI;
using Message = MAPI.Message;

namespace PyramidCRMConnect
{
	class OutlookAddin : OfficeAddin
	{
		/// <summary>
		/// This object owns the CRM object and the login logic. Krut and MakeSureIsLoggedIn only
		/// forward to it.
		/// </summary>
		Connect connect;
		/// <summary>
		/// Watches the Sent Mail folder for messages sent through SendAndCopy. It is armed before
		/// sending and cancelled when sending fails.
		/// </summary>
		SentItemCatcher sentItemCatcher;
		Outlook9.Explorers explorers;
		Outlook9.Inspectors inspectors;

		public Outlook9.Application OutlookApplication;

		/// <summary>
		/// Computed once in OnConnection. When true, object-model access is used; when false, the
		/// MAPI or keystroke workarounds are used.
		/// </summary>
		internal bool IsTrusted;

		[DllImport("user32.dll")]
		private static extern IntPtr GetForegroundWindow();

		/// <summary>
		/// Returns the major component of Application.Version, parsed with System.Version: a string
		/// of the form major.minor.build.revision gives its first number. CheckIfTrusted switches
		/// on this value.
		/// </summary>
		public int OutlookVersion
		{
			get
			{
				Version v = new Version(OutlookApplication.Version);
				return v.Major;
			}
		}

		public Pyramid.CRMKrut Krut
		{
			get
			{
				return connect.Krut;
			}
		}

		public string OutlookVersionString = "";
		
		public OutlookAddin(Connect connect)
		{
			this.connect = connect;
		}

		public void OnConnection(object application)
		{
			OutlookApplication = (Outlook9.Application)application;
			OutlookVersionString = OutlookApplication.Version;
			// This must follow the assignment above, since CheckIfTrusted reads the version
			// through OutlookApplication.
			IsTrusted = CheckIfTrusted();

			explorers = OutlookApplication.Explorers;
			explorers.NewExplorer += NewExplorer;
			inspectors = OutlookApplication.Inspectors;
			inspectors.NewInspector += NewInspector;
			((Outlook9.ApplicationEvents_Event)OutlookApplication).OptionsPagesAdd += AddPropertyPage;
			((Outlook9.ApplicationEvents_Event)OutlookApplication).Quit += QuitCallback;

			sentItemCatcher = new SentItemCatcher(this, OutlookApplication.Session.GetDefaultFolder(Outlook9.OlDefaultFolders.olFolderSentMail));

			// Utforskaren som redan är öppen.
			if (OutlookApplication.ActiveExplorer() != null)
				NewExplorer(OutlookApplication.ActiveExplorer());
		}

		public void OnDisconnection()
		{
			explorers.NewExplorer -= NewExplorer;
			inspectors.NewInspector -= NewInspector;
			((Outlook9.ApplicationEvents_Event)OutlookApplication).OptionsPagesAdd -= AddPropertyPage;
			((Outlook9.ApplicationEvents_Event)OutlookApplication).Quit -= QuitCallback;
			sentItemCatcher.Unhook();
		}

		public void QuitCallback()
		{
			if (Krut != null && Krut.IsLoggedIn)
				Krut.Logout();
		}

		public bool MakeSureIsLoggedIn()
		{
			return connect.MakeSureIsLoggedIn();
		}

		public void CopyToPyramidRibbonCallback(Office.IRibbonControl control)
		{
			try
			{
				if (MakeSureIsLoggedIn())
				{
					// For inspector ribbon controls, Context is the inspector that hosts the
					// button. Its window becomes the parent, and its open item is copied.
					Outlook9.Inspector inspector = (Outlook9.Inspector)control.Context;
					CopyItemToPyramid(((IOleWindow)inspector).GetWindow(), ((Outlook9._Inspector)inspector).CurrentItem);
				}
			}
			catch (Exception ex)
			{
				ExceptionBox.Show(ex);
			}
		}

		public void PickContactRibbonCallback(Office.IRibbonControl control)
		{
			try
			{
				if (MakeSureIsLoggedIn())
				{
					Outlook9.Inspector inspector = (Outlook9.Inspector)control.Context;
					// Type 1 is the default. A control Id starting with "Cc" gives 2 and one
					// starting with "Bcc" gives 3, so an Id like "BccPick" gives 3. These values
					// match Outlook's To, CC and BCC recipient types.
					int recipientType = 1;
					if (control.Id.StartsWith("Cc"))
						recipientType = 2;
					else if (control.Id.StartsWith("Bcc"))
						recipientType = 3;

					PickContact(inspector, recipientType);
				}
			}
			catch (Exception ex)
			{
				ExceptionBox.Show(ex);
			}
		}

		public void PickCustomerRibbonCallback(Office.IRibbonControl control)
		{
			try
			{
				if (MakeSureIsLoggedIn())
				{
					Outlook9.Inspector inspector = (Outlook9.Inspector)control.Context;
					int recipientType = 1;
					if (control.Id.StartsWith("Cc"))
						recipientType = 2;
					else if (control.Id.StartsWith("Bcc"))
						recipientType = 3;

					PickCustomer(inspector, recipientType);
				}
			}
			catch (Exception ex)
			{
				ExceptionBox.Show(ex);
			}
		}

		public void PickStaffRibbonCallback(Office.IRibbonControl control)
		{
			try
			{
				if (MakeSureIsLoggedIn())
				{
					Outlook9.Inspector inspector = (Outlook9.Inspector)control.Context;
					int recipientType = 1;
					if (control.Id.StartsWith("Cc"))
						recipientType = 2;
					else if (control.Id.StartsWith("Bcc"))
						recipientType = 3;

					PickStaff(inspector, recipientType);
				}
			}
			catch (Exception ex)
			{
				ExceptionBox.Show(ex);
			}
		}

		public void SendAndCopyRibbonCallback(Office.IRibbonControl control)
		{
			try
			{
				if (MakeSureIsLoggedIn())
				{
					Outlook9.Inspector inspector = (Outlook9.Inspector)control.Context;
					
					IntPtr formParent = IntPtr.Zero;
					if (inspector.Application.ActiveExplorer() != null)
						formParent = ((IOleWindow)inspector.Application.ActiveExplorer()).GetWindow();

					SendAndCopy(formParent, (Outlook9.MailItem)inspector.CurrentItem);
				}
			}
			catch (Exception ex)
			{
				ExceptionBox.Show(ex);
			}
		}

		
		/// <summary>
		/// Versions 9 and 10 are treated as untrusted. Version 11 is trusted when the
		/// CheckAdminSettings policy value is absent or zero. Any other version asks Outlook's own
		/// IsTrusted property.
		/// </summary>
		private bool CheckIfTrusted()
		{
			switch (OutlookVersion)
			{
				case 9:
					return false;

				case 10:
					return false;

				case 11:
					object val = Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\Policies\\Microsoft\\Security", "CheckAdminSettings", null);
					return (val == null || ((int)val) == 0);

				default:
					// IsTrusted is read by reflection on the live COM object rather than through
					// the typed Outlook9 interface.
					object trusted = OutlookApplication.GetType().InvokeMember("IsTrusted", 
						BindingFlags.GetProperty, 
						null, 
						OutlookApplication, 
						null);
					return (bool)trusted;
			}
		}

		private void AddPropertyPage(Outlook9.PropertyPages pages)
		{
			try
			{
				pages.Add(new PyramidPropertyPage(this), "Pyramid");
			}
			catch (Exception ex)
			{
				ExceptionBox.Show(ex);
			}
		}

		private void NewExplorer(Outlook9.Explorer explorer)
		{
			try
			{
				new ExplorerCommandBar(explorer, this);
				if (new UserSettings().AutoLogin)
					MakeSureIsLoggedIn();
			}
			catch (Exception ex)
			{
				ExceptionBox.Show(ex, OutlookVersionString);
			}
		}

		private void NewInspector(Outlook9.Inspector inspector)
		{
			try
			{
				// Note items get no command bar, and the inspector's COM reference is released at
				// once.
				if (inspector.CurrentItem is Outlook9.NoteItem)
				{
						Marshal.ReleaseComObject(inspector);
						return;
				}
				
				InspectorCommandBar.CreateCommandBarWrapper(inspector, this);
			}
			catch (Exception ex)
			{
				ExceptionBox.Show(ex, OutlookVersionString);
			}
		}

		/// <summary>
		/// True when the mail's parent folder has the same EntryID as the default Sent Mail folder.
		/// </summary>
		private bool IsSentMail(Outlook9.MailItem mail)
		{
			Outlook9.MAPIFolder folder = (Outlook9.MAPIFolder)mail.Parent;
			Outlook9.MAPIFolder sentItems = mail.Session.GetDefaultFolder(Outlook9.OlDefaultFolders.olFolderSentMail);
			return folder.EntryID == sentItems.EntryID;
		}

		/// <summary>
		/// Sent mail yields its recipients and other mail its sender, both read as SMTP addresses
		/// through MAPI. A contact yields its own addresses. Any other item, or null, yields an
		/// empty list.
		/// </summary>
		internal List<EmailAddress> GetEmailAddresses(object selectedItem)
		{
			if (selectedItem is Outlook9.MailItem)
			{
				Outlook9.MailItem mail = (Outlook9.MailItem)selectedItem;
				Message message = new Message(mail.MAPIOBJECT);
				
				if (IsSentMail(mail))
					return message.RecipientSMTPEmailAddresses;
				else
					return message.SenderSMTPEmailAddresses;
			}
			else if (selectedItem is Outlook9.ContactItem)
			{
				Outlook9.ContactItem currentContact = (Outlook9.ContactItem)selectedItem;

				Contact mapiContact = new Contact(currentContact.MAPIOBJECT);
				return mapiContact.SMTPEmailAddresses;
			}

			return new List<EmailAddress>();
		}

		/// <summary>
		/// Reserves a new empty .msg file in the folder and returns its path. Names are the hex
		/// form of a serial seeded from the low 32 bits of the current ticks. For example, serial
		/// 0x1A2B gives "1A2B.msg"; if that file exists, CreateNew fails and 1A2C is tried next. An
		/// IOException for a name that does not exist is rethrown.
		/// </summary>
		string CreateUniqueEmptyMsgFile(string folder)
		{
			uint serial = (uint)DateTime.Now.Ticks;
			FileStream stream = null;
			string temp = Path.Combine(folder, "{0:X}.msg");
			string fn;
			do
			{
				fn = string.Format(temp, serial);
				try
				{
					stream = new FileStream(fn, FileMode.CreateNew);
				}
				catch (IOException)
				{
					if (!File.Exists(fn))
					{
						throw;
					}
				}
				serial++;
			} while (stream == null);
			stream.Close();
			return fn;
		}

		internal void CopyItemToPyramid(IntPtr parentWindow, object item)
		{
			if (item is Outlook9.MailItem)
			{
				Outlook9.MailItem mail = (Outlook9.MailItem)item;

				string path;

				// The CRM supplies the folder for the .msg copy, and a false return stops the
				// copy.
				if (!Krut.GetEmailDefaultPath(parentWindow, out path))
					return;

				Message message = new Message(mail.MAPIOBJECT);

				string body;
				
				// Trusted sessions read HTMLBody from the object model. Otherwise it is read
				// through MAPI, and a not-found error (the MAPI_E_NOT_FOUND value) falls back to
				// the plain Body.
				if (IsTrusted)
					body = mail.HTMLBody;
				else
				{
					try
					{
						body = message.HTMLBody;
					}

					catch (System.Runtime.InteropServices.COMException ex)
					{
						if (ex.ErrorCode == unchecked((int)0x8004010F))
						{
							body = message.Body;
						}
						else
							throw;
					}
				}

				// The whole message is written to a fresh .msg file. Its path goes to CopyMail
				// together with the addresses, entry ID, subject, body and sent flag.
				string tempMsgFilename = CreateUniqueEmptyMsgFile(path);
				message.CopyToFile(tempMsgFilename);

				string addresses = AddressListTool.Join(GetEmailAddresses(mail));
				
				Krut.CopyMail(parentWindow, 
					addresses,
					mail.EntryID,
					mail.Subject,
					body,
					tempMsgFilename,
					IsSentMail(mail));
			}
			else if (item is Outlook9.ContactItem)
			{
				Outlook9.ContactItem contact = (Outlook9.ContactItem)item;
			}
			else if (item is Outlook9.TaskItem)
			{
				Outlook9.TaskItem task = (Outlook9.TaskItem)item;

				string importance = "";
				switch (task.Importance)
				{
					case Outlook9.OlImportance.olImportanceHigh:
						importance = "H";
						break;
					case Outlook9.OlImportance.olImportanceNormal:
						importance = "N";
						break;
					case Outlook9.OlImportance.olImportanceLow:
						importance = "L";
						break;
				}

				// A start date equal to the fixed date compared here is sent as new DateTime()
				// instead of as a start date.
				if (task.StartDate == new DateTime(4501, 1, 1))
					Krut.CopyTask(parentWindow, 
						task.EntryID, 
						task.Subject, 
						task.Body, 
						importance,
						new DateTime());
				else
					Krut.CopyTask(parentWindow, 
						task.EntryID, 
						task.Subject, 
						task.Body, 
						importance,
						task.StartDate);
			}
			else if (item is Outlook9.AppointmentItem)
			{
				Outlook9.AppointmentItem appointment = (Outlook9.AppointmentItem)item;

				string importance = "";
				
				switch (appointment.Importance)
				{
					case Outlook9.OlImportance.olImportanceHigh:
						importance = "H";
						break;
					case Outlook9.OlImportance.olImportanceNormal:
						importance = "N";
						break;
					case Outlook9.OlImportance.olImportanceLow:
						importance = "L";
						break;
				}
				
				Krut.CopyAppointment(parentWindow, 
					appointment.EntryID, 
					appointment.Subject,
					appointment.Body,
					importance,
					appointment.Location,
					appointment.AllDayEvent,
					appointment.Start,
					appointment.End);
			}
		}
		
		/// <summary>
		/// Lets the user pick contact e-mails in the CRM and adds them to the open mail. The picker
		/// is parented to the inspector window, or to the foreground window when the inspector
		/// exposes no IOleWindow. A false return or an empty string adds nothing.
		/// </summary>
		internal void PickContact(Outlook9.Inspector inspector, int recipientType)
		{
			IOleWindow oleWindow = inspector as IOleWindow;
			IntPtr windowHandle = oleWindow != null ? oleWindow.GetWindow() : GetForegroundWindow();

			string email;
			if (Krut.PickContactEmail(windowHandle, out email))
			{
				if (email == "")
					return;
				
				Outlook9.MailItem mail = (Outlook9.MailItem)inspector.CurrentItem;

				if (IsTrusted)
				{
					// On the trusted route the ';'-separated result is split with empty parts
					// dropped. For example, "a@x;b@y;" adds two recipients, each given
					// recipientType and resolved.
					string[] addresses = email.Split(new char[] {';'}, StringSplitOptions.RemoveEmptyEntries);
					foreach (string a in addresses)
					{
						Outlook9.Recipient r = mail.Recipients.Add(a);
						r.Type = recipientType;
						r.Resolve();
					}
				}
				else
				{
					// On the untrusted route focus moves to a control of the inspector window, and
					// the addresses plus a trailing ';' are typed with SendKeys. The previous
					// focus is then restored.
					WindowFocus.SetFocusToControl(windowHandle, 0x1003);

					SendKeys.SendWait(email + ';');
					WindowFocus.RestoreFocus();
				}
			}
		}

		internal void PickCustomer(Outlook9.Inspector inspector, int recipientType)
		{
			IOleWindow oleWindow = inspector as IOleWindow;
			IntPtr windowHandle = oleWindow != null ? oleWindow.GetWindow() : GetForegroundWindow();

			string email;
			if (Krut.PickCustomerEmail(windowHandle, out email))
			{
				if (email == "")
					return;

				Outlook9.MailItem mail = (Outlook9.MailItem)inspector.CurrentItem;

				if (IsTrusted)
				{
					string[] addresses = email.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
					foreach (string a in addresses)
					{
						Outlook9.Recipient r = mail.Recipients.Add(a);
						r.Type = recipientType;
						r.Resolve();
					}
				}
				else
				{
					WindowFocus.SetFocusToControl(windowHandle, 0x1003);

					SendKeys.SendWait(email + ';');
					WindowFocus.RestoreFocus();
				}
			}
		}
		
		internal void PickStaff(Outlook9.Inspector inspector, int recipientType)
		{
			IOleWindow oleWindow = inspector as IOleWindow;
			IntPtr windowHandle = oleWindow != null ? oleWindow.GetWindow() : GetForegroundWindow();

			string email;
			if (Krut.PickStaffEmail(windowHandle, out email))
			{
				if (email == "")
					return;

				Outlook9.MailItem mail = (Outlook9.MailItem)inspector.CurrentItem;

				if (IsTrusted)
				{
					string[] addresses = email.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
					foreach (string a in addresses)
					{
						Outlook9.Recipient r = mail.Recipients.Add(a);
						r.Type = recipientType;
						r.Resolve();
					}
				}
				else
				{
					WindowFocus.SetFocusToControl(windowHandle, 0x1003);

					SendKeys.SendWait(email + ';');
					WindowFocus.RestoreFocus();
				}
			}
		}

		internal void SendAndCopy(IntPtr parentWindow, Outlook9.MailItem mail)
		{
			mail.Save();
			// The catcher is armed with the subject and the original DeleteAfterSubmit before that
			// flag is cleared. This keeps the sent copy in Sent Items, the folder the catcher was
			// created on.
			sentItemCatcher.Activate(parentWindow, mail.Subject, mail.DeleteAfterSubmit);
			mail.DeleteAfterSubmit = false;

			if (IsTrusted)
			{
				try
				{
					mail.Send();
				}
				catch (Exception ex)
				{
					// If Send throws, the catcher is cancelled so it stops waiting for a mail that
					// was never sent, and the error text is shown.
					sentItemCatcher.Cancel();
					MessageBox.Show("Det gick inte att skicka meddelandet.\n(" + ex.Message + ")");
				}
			}
			else
			{
				// On the untrusted route, Ctrl+Enter is sent as keystrokes to the focused window
				// to send the open item.
				SendKeys.SendWait("^{ENTER}");

				bool sent;
				try
				{
					sent = mail.Sent;
				}
				catch (System.Runtime.InteropServices.COMException)
				{
					// A COMException when reading Sent is counted as sent, so the catcher stays
					// armed.
					sent = true;
				}

				if (!sent)
					sentItemCatcher.Cancel();
			}
		}
	}
}
