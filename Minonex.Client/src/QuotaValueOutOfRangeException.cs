/*
 * Raises an SDPException for a negative quota limit, passing the quota type as the single argument
 * for the message's '{0}' placeholder.
 */
namespace Minonex.Client
{
	using System;
	using Minonex.WVH;

	[ Serializable ( ) ]
	public class QuotaValueOutOfRangeException : SDPException
	{
		public const string message =
				"Error updating quota type '{0}'. Limit cannot be negative";

		public const string description =
				"";

		public QuotaValueOutOfRangeException ( string QuotaType )
			: base ( message, description, new object[] { QuotaType } )
		{
		}
	}
}
