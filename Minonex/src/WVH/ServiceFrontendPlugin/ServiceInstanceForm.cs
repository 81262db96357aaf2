/*
 * Base for service instance forms built on FormTable. The default LoadForm does nothing and
 * GetData returns null, so subclasses override both.
 */
using System.Web;
using System.Web.UI;
using Minonex.Lib.UI.FormTable;


namespace Minonex.WVH.ServiceFrontendPlugin
{
	public class ServiceInstanceForm : FormTable
	{
		public ServiceInstanceForm() : base()
		{
		}
		public virtual void LoadForm(string serverName) 
		{
			
		}
		public virtual VirtualServiceComponentData GetData(string sitename) 
		{
			return null;
		}
	}
}
