/*
 * Joins only the Address parts with semicolons: [a@x, b@y] gives "a@x;b@y", and an empty list
 * gives an empty string.
 */
using System.Collections.Generic;

namespace MAPI
{
	public class AddressListTool
	{
		public static string Join(List<EmailAddress> addresses)
		{
			string all = "";
			if (addresses.Count > 0)
			{
				all = addresses[0].Address;
				for (int i = 1; i < addresses.Count; i++)
				{
					all += ";" + addresses[i].Address;
				}
			}
			return all;
		}
	}
}
