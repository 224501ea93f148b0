/*
 * Wraps an address-book entry and reads its addresses. The primary address comes from two separate
 * string properties, and the proxy list comes from one multi-valued property whose items each hold
 * the type and the address joined by a colon.
 */
using System.Collections.Generic;

namespace MAPI
{
	/// <summary>
	/// AddressEntry is any kind of entry in the address book.
	/// </summary>

	internal class AddressEntry : MapiProp
	{
		public AddressEntry(object mapiMailUser) : base(mapiMailUser)
		{
		}

		public EmailAddress PrimaryEmailAddress
		{
			get
			{
				string emailAddress = GetStringProperty(Mapi32.PR.EMAIL_ADDRESS_A);
				string addressType = GetStringProperty(Mapi32.PR.ADDRTYPE_A);
				return new EmailAddress(addressType, emailAddress);
			}
		}

		public List<EmailAddress> ProxyAddresses
		{
			get
			{
				var result = new List<EmailAddress>();
				foreach (string compoundAddress in GetManyStringsProperty(Mapi32.PR.EMS_AB_PROXY_ADDRESSES))
				{
					var address = new EmailAddress(compoundAddress);
					result.Add(address);
				}
				return result;
			}
		}
	}
}
