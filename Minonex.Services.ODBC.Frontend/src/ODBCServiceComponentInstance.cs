/*
 * Supplies the ODBC component's shared identity and a message lookup. It also adds a minimal
 * service component instance that reuses that identity and the same icon but offers no shortcuts,
 * overview page or edit page.
 */
using Minonex.Lib.UI;
using Minonex.Lib.UI.I18N;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;


namespace Minonex.Services.ODBC
{
	/// <remarks>
	/// This class is used because the plugin must present in the domain that authenticated the user.
	/// </remarks>
	public class CommonDefinitions
	{
		private const string COMPONENT_NAME    = "odbc";
		private const string COMPONENT_VERSION = "2.0.0";
		
		public static string _(string str)
		{
			return GlobalStrings.GetString(str);
		}	
		
		/// <summary>
		/// This name and version pair is built separately in ODBCVirtualServiceComponent and
		/// AdvancedODBCServiceComponent, and all three must stay equal.
		/// </summary>
		public static ServiceComponentID m_ID = new ServiceComponentID(COMPONENT_NAME, COMPONENT_VERSION);
	}

	public class ODBCServiceComponentInstance : ServiceComponentInstance
	{
		public ODBCServiceComponentInstance()
		{
		}

		public override ServiceComponentID PluginID
		{
			get
			{
				return CommonDefinitions.m_ID;
			}
		}

		public override ShortcutLink[] Shortcuts
		{
			get
			{
				return null;
			}
		}

		public override string Icon
		{
			get
			{
				return "database.gif";
			}
		}

		public override string OverviewPage
		{
			get
			{
				return null;
			}
		}
		public override string EditPage
		{
			get
			{
				return null;
			}
		}
	}
}
