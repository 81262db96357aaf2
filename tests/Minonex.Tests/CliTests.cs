/*
 * Calls the updatelicense assembly's entry point with too few arguments and checks that it returns
 * 1 and prints its usage line.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace Minonex.Tests
{
	// The command-line programs built on the CLI core (056), through their Main.
	public class CliTests
	{
		[Fact]
		public void UpdateLicenseWithTooFewArgumentsPrintsUsage()
		{
			TextWriter old = Console.Out;
			StringWriter sw = new StringWriter();
			Console.SetOut(sw);
			// Console output stays redirected only within the try, so a throwing Invoke still
			// restores it.
			try { Assert.Equal(1, Assembly.Load("updatelicense").EntryPoint.Invoke(null, new object[] { new[] { "-t", "updatelicense" } })); }
			finally { Console.SetOut(old); }
			Assert.StartsWith("Usage: updatelicense -t updatelicense", sw.ToString());
		}
	}
}
