/*
 * Declares an internal exception type, derived from ApplicationException, for signalling a missing
 * property.
 */
using System;

namespace Minonex.WebServices
{
	internal class MissingPropertyException : ApplicationException
	{
		public MissingPropertyException()
		{
		}

		public MissingPropertyException(string propertyname)
		{
		}
	}
}
