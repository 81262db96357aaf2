using Microsoft.Win32;

namespace Minonex.Lib.Backend
{
	public static class RegistryManager
	{
		/// <summary>The value as text, or null when the key or the value is missing.</summary>
		public static string GetValue(RegistryKey hive, string subkey, string name)
		{
			using (RegistryKey key = hive.OpenSubKey(subkey, false))
			{
				object value = key == null ? null : key.GetValue(name);
				return value == null ? null : value.ToString();
			}
		}
	}
}
