/*
 * Adds a Pyramid command bar or menu to one Outlook explorer and routes each button click to the
 * add-in's CRM object. The bar is built lazily: the constructor hooks the explorer's Activate
 * event, and BuildNow unhooks it before adding buttons, so the controls are created once. Most
 * handlers first call MakeSureIsLoggedIn and stop when it returns false. Handlers that use the
 * current selection take only its first item and turn it into e-mail addresses through
 * OutlookAddin. Every handler catches all exceptions and shows them with ExceptionBox instead of
 * letting them leave the click handler.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Outlook9;
using Office9;

using Pyramid;
using MAPI;
using Message = MAPI.Message;

namespace PyramidCRMConnect
{
	class ExplorerCommandBar : CommandBarBase
	{
		/// <summary>
		/// This is the explorer whose selection and window the handlers use. It is set once in the
		/// constructor.
		/// </summary>
		Explorer explorer;
		CommandBarButton pyramidButton;

		/// <summary>
		/// The constructor only subscribes to Activate. No controls exist until BuildNow runs,
		/// either from that event or when called directly.
		/// </summary>
		internal ExplorerCommandBar(Explorer explorer, OutlookAddin outlookAddin)
			: base(outlookAddin)
		{
			this.explorer = explorer;
			((ExplorerEvents_Event)explorer).Activate += BuildNow;
		}

		/// <summary>
		/// Bygger Pyramids verktygsrad, eller meny, i utforskaren; annars byggs den när utforskaren först aktiveras.
		/// </summary>
		internal void BuildNow()
		{
			((ExplorerEvents_Event)explorer).Activate -= BuildNow;

			// Because Activate was unhooked just above, this runs once per explorer.
			// ShowMenuInstead is read fresh from UserSettings and decides what CreateOwnBar
			// builds.
			CommandBarControls controls = CreateOwnBar(explorer.CommandBars, new UserSettings().ShowMenuInstead);
			AddButton(controls, Text("Logga in", "Log in"), LoginHandler);
			AddButton(controls, Text("Logga ut", "Log out"), LogoutHandler);
			AddButton(controls, Text("Kopiera till Pyramid", "Copy to Pyramid"), CopyToPyramidHandler);
			AddButton(controls, Text("Ny aktivitet", "New activity"), NewActivityHandler);
			AddButton(controls, Text("Kalender", "Calendar"), CalendarHandler);
			AddButton(controls, Text("Sök kontakt", "Search contact"), SearchContactHandler);
			AddButton(controls, Text("Kontaktcentral", "Contact central"), ContactCentralHandler);
			AddButton(controls, Text("Personalcentral", "Staff central"), StaffCentralHandler);
			AddButton(controls, Text("Kundcentral", "Customer central"), CustomerCentralHandler);
			AddButton(controls, Text("Leverantörscentral", "Supplier central"), SupplierCentralHandler);
			// The SMS label is the same in both languages, so it is passed as a plain string
			// instead of through Text.
			AddButton(controls, "SMS", SendSMSHandler);
			AddButton(controls, Text("Ny kontakt", "New contact"), NewContactHandler);
			AddButton(controls, Text("Aktivitetsstudio", "Activity studio"), ActivityStudioHandler);
			AddButton(controls, Text("Mappstudio", "Folder studio"), FolderStudioHandler);
		}

		/// <summary>
		/// This is the explorer's native window, obtained through IOleWindow and passed as the
		/// parent window argument to Krut calls.
		/// </summary>
		IntPtr WindowHandle
		{
			get
			{
				return ((IOleWindow)explorer).GetWindow();
			}
		}

		/// <summary>
		/// Returns null both when Outlook throws a COMException on Selection and when nothing is
		/// selected. Callers therefore test only for null before using Item(1).
		/// </summary>
		Selection GetSelection()
		{
			Selection res;

			try
			{
				res = explorer.Selection;
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				return null;
			}

			return res.Count > 0 ? res: null;
		}
			   		
		/// <summary>
		/// There is no login guard here, since logging in is the action itself.
		/// </summary>
		void LoginHandler(CommandBarButton button, ref bool cancelDefault)
		{
			try
			{
				outlookAddin.MakeSureIsLoggedIn();
			}
			catch (System.Exception ex)
			{
				// Login, logout and copy show the Outlook version string with the exception. The
				// other handlers pass only the exception.
				ExceptionBox.Show(ex, outlookAddin.OutlookVersionString);
			}
		}

		void LogoutHandler(CommandBarButton button, ref bool cancelDefault)
		{
			try
			{
				outlookAddin.Krut.Logout();
			}
			catch (System.Exception ex)
			{
				ExceptionBox.Show(ex, outlookAddin.OutlookVersionString);
			}
		}
		
		/// <summary>
		/// Copies only the first selected item, since Item is 1-based. With no selection nothing
		/// happens.
		/// </summary>
		void CopyToPyramidHandler(CommandBarButton button, ref bool cancelDefault)
		{
			try
			{
				if (outlookAddin.MakeSureIsLoggedIn())
				{
					Selection selection = GetSelection();
					if (selection != null)
						outlookAddin.CopyItemToPyramid(WindowHandle, selection.Item(1));
				}
			}
			catch (System.Exception ex)
			{
				ExceptionBox.Show(ex, outlookAddin.OutlookVersionString);
			}
		}
		
		/// <summary>
		/// Opens a new activity after a successful login, without using the selection.
		/// </summary>
		void NewActivityHandler(CommandBarButton button, ref bool cancelDefault)
		{		
			try
			{
				if (outlookAddin.MakeSureIsLoggedIn())
					outlookAddin.Krut.NewActivity(WindowHandle);
			}
			catch (System.Exception ex)
			{
				ExceptionBox.Show(ex);
			}
		}

		void CalendarHandler(CommandBarButton button, ref bool cancelDefault)
		{
			try
			{
				if (outlookAddin.MakeSureIsLoggedIn())
					outlookAddin.Krut.Calendar(WindowHandle);
			}
			catch (System.Exception ex)
			{
				ExceptionBox.Show(ex);
			}
		}

		void SearchContactHandler(CommandBarButton button, ref bool cancelDefault)
		{
			try
			{
				if (outlookAddin.MakeSureIsLoggedIn())
					outlookAddin.Krut.SearchContact(WindowHandle);
			}
			catch (System.Exception ex)
			{
				ExceptionBox.Show(ex);
			}
		}

		void ContactCentralHandler(CommandBarButton button, ref bool cancelDefault)
		{
			try
			{
				if (!outlookAddin.MakeSureIsLoggedIn())
					return;

				Selection selection = GetSelection();
				string addresses;
				// With nothing selected the contact central still opens, given an empty address
				// string.
				if (selection == null)
				{
					outlookAddin.Krut.ContactCentral(WindowHandle, "");
					return;
				}

				// Addresses come from the first selected item: recipients for sent mail, the
				// sender for other mail, the contact's own addresses for a contact, and none
				// otherwise. AddressListTool.Join combines them into one string.
				addresses = AddressListTool.Join(outlookAddin.GetEmailAddresses(selection.Item(1)));
				outlookAddin.Krut.ContactCentral(WindowHandle, addresses);
			}
			catch (System.Exception ex)
			{
				ExceptionBox.Show(ex);
			}
		}

		/// <summary>
		/// Same flow as ContactCentralHandler, but it opens the staff central.
		/// </summary>
		void StaffCentralHandler(CommandBarButton button, ref bool cancelDefault)
		{
			try
			{
				if (!outlookAddin.MakeSureIsLoggedIn())
					return;

				Selection selection = GetSelection();
				string addresses;
				if (selection == null)
				{
					outlookAddin.Krut.StaffCentral(WindowHandle, "");
					return;
				}

				addresses = AddressListTool.Join(outlookAddin.GetEmailAddresses(selection.Item(1)));
				outlookAddin.Krut.StaffCentral(WindowHandle, addresses);
			}
			catch (System.Exception ex)
			{
				ExceptionBox.Show(ex);
			}
		}

		/// <summary>
		/// Same flow, opening the customer central.
		/// </summary>
		void CustomerCentralHandler(CommandBarButton button, ref bool cancelDefault)
		{
			try
			{
				if (!outlookAddin.MakeSureIsLoggedIn())
					return;

				Selection selection = GetSelection();
				string addresses;
				if (selection == null)
				{
					outlookAddin.Krut.CustomerCentral(WindowHandle, "");
					return;
				}

				addresses = AddressListTool.Join(outlookAddin.GetEmailAddresses(selection.Item(1)));
				outlookAddin.Krut.CustomerCentral(WindowHandle, addresses);
			}
			catch (System.Exception ex)
			{
				ExceptionBox.Show(ex);
			}
		}

		/// <summary>
		/// Same flow, opening the supplier central.
		/// </summary>
		void SupplierCentralHandler(CommandBarButton button, ref bool cancelDefault)
		{
			try
			{
				if (!outlookAddin.MakeSureIsLoggedIn())
					return;

				Selection selection = GetSelection();
				string addresses;
				if (selection == null)
				{
					outlookAddin.Krut.SupplierCentral(WindowHandle, "");
					return;
				}

				addresses = AddressListTool.Join(outlookAddin.GetEmailAddresses(selection.Item(1)));
				outlookAddin.Krut.SupplierCentral(WindowHandle, addresses);
			}
			catch (System.Exception ex)
			{
				ExceptionBox.Show(ex);
			}
		}

		void SendSMSHandler(CommandBarButton button, ref bool cancelDefault)
		{
			try
			{
				if (!outlookAddin.MakeSureIsLoggedIn())
					return;


				Selection selection = GetSelection();
				if (selection == null)
				{
					outlookAddin.Krut.SMS(WindowHandle);
					return;
				}

				List<EmailAddress> addresses = outlookAddin.GetEmailAddresses(selection.Item(1));
				// Only the first address is passed to SMS. A selected item that yields no address
				// opens SMS without one, just as with no selection.
				if (addresses.Count == 0)
					outlookAddin.Krut.SMS(WindowHandle);
				else
					outlookAddin.Krut.SMS(WindowHandle, addresses[0].Address);
			}
			catch (System.Exception ex)
			{
				ExceptionBox.Show(ex);
			}
		}
	
		void NewContactHandler(CommandBarButton button, ref bool cancelDefault)
		{
			try
			{
				if (outlookAddin.MakeSureIsLoggedIn())
				{
					Selection selection = GetSelection();
					if (selection == null)
					{
						outlookAddin.Krut.NewContact(WindowHandle);
						return;
					}

					// Any selected item that is not a mail, such as a contact, falls through to a
					// blank new contact.
					MailItem mail = selection.Item(1) as MailItem;
					if (mail != null)
					{
						Message message = new Message(mail.MAPIOBJECT);
						List<EmailAddress> addresses;
						MAPIFolder folder = (MAPIFolder)mail.Parent;
						MAPIFolder sentItems = folder.Application.Session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail);

						// Mail in the default Sent Items folder proposes its first recipient, and
						// any other mail its sender. Folders are compared by EntryID.
						if (folder.EntryID != sentItems.EntryID)
							addresses = message.SenderSMTPEmailAddresses;
						else
							addresses = message.RecipientSMTPEmailAddresses;

						if (addresses.Count > 0)
							outlookAddin.Krut.NewContact(WindowHandle, addresses[0].Address);
						else
							outlookAddin.Krut.NewContact(WindowHandle);
					}
					else
						outlookAddin.Krut.NewContact(WindowHandle);
				}
			}
			catch (System.Exception ex)
			{
				ExceptionBox.Show(ex);
			}
		}

		void ActivityStudioHandler(CommandBarButton button, ref bool cancelDefault)
		{		
			try
			{
				if (outlookAddin.MakeSureIsLoggedIn())
					outlookAddin.Krut.ActivityStudio(WindowHandle);
			}
			catch (System.Exception ex)
			{
				ExceptionBox.Show(ex);
			}
		}

		void FolderStudioHandler(CommandBarButton button, ref bool cancelDefault)
		{
			try
			{
				if (outlookAddin.MakeSureIsLoggedIn())
					outlookAddin.Krut.FolderStudio(WindowHandle);
			}
			catch (System.Exception ex)
			{
				ExceptionBox.Show(ex);
			}
		}

	}
}
