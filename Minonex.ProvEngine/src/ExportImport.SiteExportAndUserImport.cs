using System;
using System.IO;
using Minonex.Lib;
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;
using Minonex.Lib.Backend;

namespace Minonex.ProvEngine
{
	public partial class ExportImport
	{
		/// <summary>
		/// The site counterpart of ExportUser: writes each component of each of the site's services
		/// that the options name (and not ConfigOnly) under filepath as ServiceName_Version\Name_Version.
		/// </summary>
		public void ExportSite(SiteData site, string filepath, SiteServiceOptions[] serviceOptions)
		{
			using (SiteManager s = cm.LoadSite(site.OUID))
			{
				foreach (IVirtualService v in s.virtualServices.Values)
				{
					try
					{
						foreach (SiteServiceOptions option in serviceOptions)
						{
							if (v.Data.ServiceName != option.ServiceName || v.Data.ServiceVersion != option.ServiceVersion || option.ConfigOnly)
								continue;
							string servicePath = Path.Combine(filepath, v.Data.ServiceName + "_" + v.Data.ServiceVersion);
							foreach (IComponent comp in v.ComponentList(true))
							{
								IVirtualServiceComponent vsc = (IVirtualServiceComponent)comp;
								using (new PluginImpersonation())
								{
									vsc.Export(Path.Combine(servicePath, vsc.Data.Name + "_" + vsc.Data.Version));
								}
							}
						}
					}
					catch (Exception e)
					{
						// As in ExportUser: a failure on one service is logged and the next one goes on.
						ActionLog.Err("{0}", e.Message);
					}
				}
			}
		}

		/// <summary>
		/// The counterpart of ExportUser: reads each of the user's services that the options name
		/// (and not ConfigOnly) and its components back from where ExportUser wrote them.
		/// </summary>
		public void ImportUser(UserData user, string filepath, UserServiceOptions[] serviceOptions)
		{
			UserConfigManager usercm = (UserConfigManager)cm;
			using (SiteManager s = usercm.LoadSite(user.OUID))
			{
				UserManager u = usercm.LoadUser(new UserKey((Key)user.UserID), s);
				foreach (IVirtualServiceUser v in u.virtualServices.Values)
				{
					try
					{
						foreach (UserServiceOptions option in serviceOptions)
						{
							GenericServiceData data = (GenericServiceData)v.Data;
							if (data.ServiceName != option.ServiceName || data.ServiceVersion != option.ServiceVersion || option.ConfigOnly)
								continue;
							string servicePath = Path.Combine(filepath, data.ServiceName + "_" + data.ServiceVersion);
							using (new PluginImpersonation())
							{
								v.Import(servicePath);
							}
							foreach (IComponent comp in v.ComponentList(true))
							{
								IVirtualServiceComponentUser vscu = (IVirtualServiceComponentUser)comp;
								ExtendedComponentData cd = (ExtendedComponentData)vscu.Data;
								using (new PluginImpersonation())
								{
									vscu.Import(Path.Combine(servicePath, cd.Name + "_" + cd.Version));
								}
							}
						}
					}
					catch (Exception e)
					{
						ActionLog.Err("{0}", e.Message);
					}
				}
			}
		}
	}
}
