using System.Web;
using System.Reflection;
using Minonex.CP;
using Minonex.Lib.UI.I18N;
using Minonex.WVH;
using Minonex.WVH.ServicePlugin;

namespace Minonex.CP.services
{
	public class VersionInfo
	{
		#region internal variables
		/// <summary>
		/// These fields are internal, so code outside this assembly can read them only through the
		/// getters below.
		/// </summary>
		internal ServiceComponentID		m_uid;
		internal string					m_assemblyname;
		internal string					m_assemblyversion;
		internal string					m_assemblyproduct;
		internal string					m_assemblycopyright;
		internal string					m_assemblydescription;
		internal PluginType				m_componenttype;
		#endregion

		public ServiceComponentID UID
		{
			get { return m_uid; }
		}

		public string AssemblyName
		{
			get { return m_assemblyname; }
		}

		public string AssemblyVersion
		{
			get { return m_assemblyversion; }
		}

		public string AssemblyProduct
		{
			get { return m_assemblyproduct; }
		}

		public string AssemblyCopyright
		{
			get { return m_assemblycopyright; }
		}

		public string AssemblyDescription 
		{
			get { return m_assemblydescription; }
		}

		public PluginType ComponentType
		{
			get { return m_componenttype;}
		}

	}
}
