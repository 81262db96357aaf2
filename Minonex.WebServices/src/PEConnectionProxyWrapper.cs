using System;
using System.Reflection;
using Minonex.WVH;

namespace Minonex.WebServices
{
	/// <summary>
	/// Class to hold a provisioning engine connection and invoke methods on it
	/// </summary>
	public class PEConnectionProxyWrapper
	{
		public IProvEngineConnProxy conn = null;
		/// <summary>
		/// AuthInfo for PE-connection... 
		/// </summary>
		public AuthInfoHeader AuthInfo
		{
			get
			{
				// The getter always returns null, so the header passed to the setter cannot be
				// read back.
				return null;
			}

			// Each assignment loads the connection assembly by name and replaces any earlier
			// connection with a new one.
			set
			{
				AuthInfoHeader info = value;
				
				string domain = "Minonex.PEConnection.WWP";
				Assembly apobj = AppDomain.CurrentDomain.Load(domain);
				
				this.conn = (IProvEngineConnProxy) Activator.CreateInstance(apobj.GetType("Minonex.PEConnection.ProvEngineConn"));
				((ILogin) this.conn).SetLoginInfo(info.username, info.password, info.childName, false);
			}
		}	

		/// <summary>
		/// Initializes a new instance of the <see cref="PEConnectionProxyWrapper" /> class.
		/// </summary>
		protected PEConnectionProxyWrapper()
		{
			conn = null;
		}

		/// <summary>
		/// Invokes the named method on the provisioning engine connection.
		/// </summary>
		/// <param name="method">Name of the method to invoke.</param>
		/// <param name="args">Arguments for the method.</param>
		/// <returns>The result of the invoked method.</returns>
		protected object InvokeMethod(string method, params object[] args)
		{
			// The connection exists only after AuthInfo has been set, so a request without
			// credentials is refused here.
			if(conn == null)
				throw new Exception("Auth info needs to be sent with SOAP request");

			return conn.InvokeMethod(method, args);
		}
	}
}
