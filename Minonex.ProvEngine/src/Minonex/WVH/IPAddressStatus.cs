/*
 * Single-letter codes for an IP address's assigned, unassigned or reserved status.
 */
using Minonex.WVH;

namespace Minonex.WVH
{
	public class IPAddressStatus
	{
		public static string ASSIGNED = "A";
		public static string UNASSIGNED = "U";
		public static string RESERVED = "R";
		public IPAddressStatus()
		{
		}
	}
}
