using System.Collections;
using Microsoft.Win32;

namespace Minonex.Lib.Backend
{
	public static class RegistryManager
	{
		/// <summary>
		/// Held while a key is open: Mono's registry keeps one handler per key for all its openers and
		/// drops it when any of them closes the key, so a read beside another thread's close finds nothing.
		/// </summary>
		public static readonly object Sync = new object();

		/// <summary>The value as text, or null when the key or the value is missing.</summary>
		public static string GetValue(RegistryKey hive, string subkey, string name)
		{
			lock (Sync)
			using (RegistryKey key = hive.OpenSubKey(subkey, false))
			{
				object value = key == null ? null : key.GetValue(name);
				return value == null ? null : value.ToString();
			}
		}

		/// <summary>The key's values and, as nested tables, its subkeys, by name; null when the key is missing.</summary>
		public static Hashtable Registry2Hashtable(RegistryKey hive, string subkey)
		{
			lock (Sync)
			using (RegistryKey key = hive.OpenSubKey(subkey, false))
			{
				if (key == null) return null;
				Hashtable table = new Hashtable();
				foreach (string name in key.GetValueNames()) table[name] = key.GetValue(name);
				foreach (string name in key.GetSubKeyNames()) table[name] = Registry2Hashtable(key, name);
				return table;
			}
		}
	}
}
