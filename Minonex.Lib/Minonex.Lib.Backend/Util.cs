using System;
using System.Collections;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Minonex.Lib.Backend
{
	public static class Util
	{
		public static string Run(string cmd, string args, int timeout)
		{
			return Run(cmd, args, null, null, timeout);
		}

		/// <summary>
		/// Runs cmd with args, feeds it stdin (when given) and the extra environment variables in
		/// env, and returns what it wrote to standard output. timeout is in seconds; 0 or less waits
		/// without limit. A program that cannot start, runs over its time (it is killed) or exits
		/// with a code other than 0 throws.
		/// </summary>
		public static string Run(string cmd, string args, string stdin, IDictionary env, int timeout)
		{
			ProcessStartInfo psi = new ProcessStartInfo(cmd, args ?? "");
			psi.UseShellExecute = false;
			psi.CreateNoWindow = true;
			psi.RedirectStandardInput = true;
			psi.RedirectStandardOutput = true;
			psi.RedirectStandardError = true;
			if (env != null)
				foreach (DictionaryEntry e in env)
					psi.EnvironmentVariables[e.Key.ToString()] = e.Value == null ? null : e.Value.ToString();

			using (Process p = Process.Start(psi))
			{
				Task<string> output = p.StandardOutput.ReadToEndAsync();
				Task<string> error = p.StandardError.ReadToEndAsync();
				if (!string.IsNullOrEmpty(stdin))
					p.StandardInput.Write(stdin);
				p.StandardInput.Close();

				if (!p.WaitForExit(timeout > 0 ? timeout * 1000 : -1))
				{
					try { p.Kill(); } catch (InvalidOperationException) { }
					throw new TimeoutException(string.Format("{0} {1}: still running after {2} s", cmd, args, timeout));
				}
				p.WaitForExit();
				if (p.ExitCode != 0)
					throw new Exception(string.Format("{0} {1}: exit code {2}: {3}", cmd, args, p.ExitCode, error.Result.Trim()));
				return output.Result;
			}
		}
	}
}
