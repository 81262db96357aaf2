/*
 * GUID string constants for the quota group and instance metadata tags; the tag values repeat
 * literals in the config's attributes.
 */
using System;

namespace Minonex.Services.MySQL
{
	public class QuotaGroupID
	{
		public const String WebHosting = "A053B184-325C-4f0b-9F45-0A3E095667CE";
	}

	// GUIDs for instance metadata tags 
	public struct GUIDs
	{
		public const String Instance = "2B424BEF-6189-4F0C-AF1D-134F6B89AA3C";
		public const String NumDatabases = "F5A42777-48CE-46ed-8274-1E7400B54BD1";
	}
}
