using System;
using Minonex.Lib.Backend;
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;

namespace Minonex.ProvEngine
{
	public partial class MinonexProvengine
	{
		/// <summary>
		/// Calls a plug-in method on one server's instance of a service component
		/// (InvokeSvcMethodOnServer): the instance must be reachable; its return value is passed back.
		/// </summary>
		private object InvokeSvcMethodOnOneServer(ServiceComponentInstanceKey scik, string method, object[] args)
		{
			ServiceComponentInstanceData sci = AsResellerConfigManager().GetServiceComponentInstance(scik, false);
			IServiceComponentInstance instance = SvcManager.GetServiceComponentInstance(sci);
			using (new PluginImpersonation())
			{
				instance.VerifyAccessible();
			}
			return SvcManager.InvokeSvcMethod(instance, method, UpdateMode.None, args);
		}
	}
}
