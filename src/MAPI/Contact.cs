/*
 * Reads a contact's three e-mail slots, which are stored as named properties in the PSETID_Address
 * property set rather than under fixed tags. Each slot's type and address are fetched by resolving
 * a numeric name ID to the message's property tag and then reading that tag as a string. The SMTP
 * view only filters the combined list.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MAPI
{

	/// <summary>
	/// Ett kontaktflände (kontaktperson) i outlook (OutLook-objekttyp 40).
	/// </summary>

	unsafe internal class Contact : Message
	{
		const string PSETID_Address				= "00062004-0000-0000-C000-000000000046";
		const int dispidEmailAddrType			= 32898;
		const int dispidEmailEmailAddress		= 32899;
		const int dispidEmail2AddrType			= 32914;
		const int dispidEmail2EmailAddress		= 32915;
		const int dispidEmail3AddrType			= 32930;
		const int dispidEmail3EmailAddress		= 32931;
		const uint MNID_ID						= 0;

		IMessage mapiContact;

		public Contact(object contact) : base(contact)
		{
			mapiContact = (IMessage) contact;
		}

		/// <summary>
		/// The guid bytes stay pinned by fixed, and the name struct lives on the stack for the
		/// whole call, because GetIDsFromNames reads both through raw pointers. The first returned
		/// tag is copied into a local before MAPIFreeBuffer releases the native array, so reading
		/// the property afterwards uses no freed memory.
		/// </summary>
		string GetNamedStringProperty(System.Guid guid, int ID)
		{
			fixed (byte* IID_Ptr = guid.ToByteArray())
			{
				MAPINAMEID* namedProperty = stackalloc MAPINAMEID[1];
				namedProperty->lpguid = IID_Ptr;
				namedProperty->ulKind = MNID_ID;
				namedProperty->Kind.lID = ID;

				MAPINAMEID** namesArray = stackalloc MAPINAMEID*[1];
				namesArray[0] = namedProperty;
				SPropTagArray* idsArray = mapiContact.GetIDsFromNames(1, namesArray, 0);
				Mapi32.PR propTag = idsArray->aulPropTag;
				Mapi32.MAPIFreeBuffer(idsArray);

				return GetStringProperty(propTag);
			}
		}

		/// <summary>
		/// Retrieves only the SMTP e-mail addresses in the contact.
		/// </summary>
		public System.Collections.Generic.List<EmailAddress> SMTPEmailAddresses
		{
			get { return EmailAddress.OnlySMTP(EmailAddresses); }
		}

		/// <summary>
		/// Retrieves all e-mail addresses in the contact.
		/// </summary>

		public System.Collections.Generic.List<EmailAddress> EmailAddresses
		{
			get
			{
				Guid PSETID_AddressGuid = new Guid(PSETID_Address);
				var result = new System.Collections.Generic.List<EmailAddress>();
				// Slots are read in the order 1, 2, 3. A slot is skipped when its type or its
				// address equals the empty string, so the list holds zero to three entries.
				string type = GetNamedStringProperty(PSETID_AddressGuid, dispidEmailAddrType);
				string address = GetNamedStringProperty(PSETID_AddressGuid, dispidEmailEmailAddress);
				if (type != "" && address != "")
					result.Add(new EmailAddress(type, address));

				type = GetNamedStringProperty(PSETID_AddressGuid, dispidEmail2AddrType);
				address = GetNamedStringProperty(PSETID_AddressGuid, dispidEmail2EmailAddress);
				if (type != "" && address != "")
					result.Add(new EmailAddress(type, address));

				type = GetNamedStringProperty(PSETID_AddressGuid, dispidEmail3AddrType);
				address = GetNamedStringProperty(PSETID_AddressGuid, dispidEmail3EmailAddress);
				if (type != "" && address != "")
					result.Add(new EmailAddress(type, address));

				return result;
			}
		}
	}
}
