namespace Minonex.CP
{
	using System;
	using System.Web;

	/// <summary>
	/// Lost code of 002 (Global.asax): at application start the engine host starts once in this
	/// process and ConnectionManager learns the engine connection type, 004's ProvEngineConn.
	/// The type is set exactly once, on this thread: its setter releases the mutex ConnectionManager's
	/// type initialiser took.
	/// </summary>
	public class Global : HttpApplication
	{
		protected void Application_Start(object sender, EventArgs e)
		{
			Minonex.Lib.Backend.RegistryManager.KeepOpenKeysReadable();
			ConnectionManager.ProvEngineType = typeof(Minonex.PEConnection.ProvEngineConn);
			new Minonex.ProvEngine.WWP.MinonexProvEngineService().Startup(null);
			// The service plug-ins' front ends (the registry's "frontend" keys) are loaded before any of their pages is asked for.
			var plugins = Minonex.CP.services.PluginManager.Instance;
		}
	}
}
