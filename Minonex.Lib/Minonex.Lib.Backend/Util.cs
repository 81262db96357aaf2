using System;
using System.Collections;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Minonex.Lib.Backend
{
	public static class Util
	{
		/// <summary>The key of the passwords kept in the databases (User.EPassword, SecretAnswer).</summary>
		public const string USERPWD_KEY = "Minonex.WVH.UserPassword";

		/// <summary>
		/// text encrypted with key (AES-256-CBC, key and IV made from the key's SHA-256 and MD5) as
		/// base64. The same text and key always give the same result, so callers may compare the
		/// results. null stays null.
		/// </summary>
		public static string SimpleEncrypt(string text, string key)
		{
			if (text == null) return null;
			byte[] data = Encoding.UTF8.GetBytes(text);
			using (SymmetricAlgorithm aes = SimpleCipher(key))
			using (ICryptoTransform t = aes.CreateEncryptor())
				return Convert.ToBase64String(t.TransformFinalBlock(data, 0, data.Length));
		}

		/// <summary>The text SimpleEncrypt made with the same key; null stays null.</summary>
		public static string SimpleDecrypt(string text, string key)
		{
			if (text == null) return null;
			byte[] data = Convert.FromBase64String(text);
			using (SymmetricAlgorithm aes = SimpleCipher(key))
			using (ICryptoTransform t = aes.CreateDecryptor())
				return Encoding.UTF8.GetString(t.TransformFinalBlock(data, 0, data.Length));
		}

		static SymmetricAlgorithm SimpleCipher(string key)
		{
			byte[] k = Encoding.UTF8.GetBytes(key);
			Aes aes = Aes.Create();
			using (SHA256 sha = SHA256.Create()) aes.Key = sha.ComputeHash(k);
			using (MD5 md5 = MD5.Create()) aes.IV = md5.ComputeHash(k);
			return aes;
		}

		/// <summary>Run's options, passed as its timeout: None waits without limit.</summary>
		public enum RunOptions { None = 0 }

		public static string Run(string cmd, string args)
		{
			return Run(cmd, args, 0);
		}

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
