using Microsoft.Win32;
using Minonex.Lib.Backend;
using Minonex.WVH;

namespace Minonex.Services.MySQL.backend
{
	/// <summary>The MySQL back end's helpers that the power tools call.</summary>
	public class MySQLBackendLib
	{
		/// <summary>The MySQL server's installation folder (its databases are under data/): registry value MySQLPath of the product's key; null when unset.</summary>
		public static string GetInstallationPath()
		{
			return RegistryManager.GetValue(Registry.LocalMachine, Constants.SDPKEY, "MySQLPath");
		}
	}
}
