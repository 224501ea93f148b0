/*
 * Holds an address type and an address, parses them from a "type:address" string, and filters
 * lists down to entries whose type is SMTP in any letter case.
 */
using System.Collections.Generic;

namespace MAPI
{
	public class EmailAddress
	{
		public string Type;
		public string Address;
		public EmailAddress(string type, string address)
		{
			Type = type;
			Address = address;
		}

		public EmailAddress(string compoundAddress)
		{
			// Splits at the first colon, so "X:a:b" gives Type "X" and Address "a:b". With no
			// colon, IndexOf returns -1 and Substring throws.
			int i = compoundAddress.IndexOf(':');
			Type = compoundAddress.Substring(0, i);
			Address = compoundAddress.Substring(i+1);
		}

		public bool IsSMTP
		{
			get { return Type.ToUpper() == "SMTP"; }
		}

		public override string ToString()
		{
			return Type + ":" + Address;
		}

		public static List<EmailAddress> OnlySMTP(List<EmailAddress> addresses)
		{
			var result = new List<EmailAddress>();
			foreach (EmailAddress address in addresses)
				if (address.IsSMTP)
					result.Add(address);
			return result;
		}
	}
}
