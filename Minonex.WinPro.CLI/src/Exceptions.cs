/*
 * Defines UsageException for bad command-line arguments and MissingPropertyException, which
 * Operation catches, logs and rethrows.
 */
using System;

namespace Minonex.WinPro.CLI
{
	public class UsageException : ApplicationException
	{
		public UsageException()
		{
		}
	}
	public class MissingPropertyException : ApplicationException
	{
		public MissingPropertyException()
		{
		}
		public MissingPropertyException(String propertyname)
		{
		}
	}
}
