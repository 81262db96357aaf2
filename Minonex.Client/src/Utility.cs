/*
 * Scans a list of service status strings for any entry that starts with the given service name and
 * ends in the marker letter R or A.
 */
using System;
using System.Collections;

namespace Minonex.Client
{
	internal class Utility 
	{

		public static bool needToRemove(string ServiceName,ArrayList servicestatus) 
		{
			foreach (string s in (string[])servicestatus.ToArray(typeof(string)))
			{
				// Matching is by prefix, so an entry "WebR" also matches ServiceName "We".
				if (s.StartsWith(ServiceName) && s.EndsWith("R"))
				{
					return true;
				}
			}
			return false;
		}

		public static bool needToAdd(string ServiceName,ArrayList servicestatus) 
		{
			foreach (string s in (string[])servicestatus.ToArray(typeof(string)))
			{
				if (s.StartsWith(ServiceName) && s.EndsWith("A"))
				{
					return true;
				}
			}
			return false;
		}
		
	}

}
