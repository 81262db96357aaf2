using Minonex.WVH;

namespace Minonex.Lib.Backend
{
	/// <summary>The directory server the engine works with (the domain's PDC in unify mode).</summary>
	public static class ADSIUtil
	{
		/// <summary>The directory server of this call (PECron puts one under "PDC"), else GetPDC().</summary>
		public static string PDC
		{
			get { return (string)ThreadStorage.GetData("PDC") ?? GetPDC(); }
		}

		/// <summary>The directory server, host:port (the product key's LdapServer).</summary>
		public static string GetPDC()
		{
			return UserUtil.Server;
		}
	}
}
