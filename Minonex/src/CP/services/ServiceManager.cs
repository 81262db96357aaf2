/*
 * Static lookup helpers that turn the various service data records into a ServiceComponentID made
 * from their name and version, then ask PluginManager.Instance for a new plugin object of the
 * matching kind. The first call to any helper triggers the registry scan through Instance. When no
 * handler is registered for the id, the PluginAssemblyHandlerNotFoundException is traced and null
 * is returned; other exceptions reach the caller. Four overloads, taking
 * ServiceComponentInstanceData, VirtualServiceComponentData, VirtualServiceUserData and
 * VirtualServiceComponentUserData, also assign that record to the new object; the rest return it
 * without one.
 */
using System;
using System.Diagnostics;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.CP.services
{
	public class ServiceManager
	{
		/// <summary>
		/// Holds no state; every other member is static, so an instance adds nothing.
		/// </summary>
		public ServiceManager()
		{
		}

		// Virtual Service
		public static IVirtualService GetVirtualService(ServiceComponentID id)
		{
			// Null doubles as the not-found result, so callers must check for it before use.
			IVirtualService vservice = null;
			
			try
			{
				vservice = PluginManager.Instance.GetVirtualService(id);	
			}
			catch (PluginAssemblyHandlerNotFoundException e)
			{
				Trace.WriteLine("error finding virtual service: " 
					+ e.Message);	
			}
			
			return vservice;
		}
		
		/// <summary>
		/// This record names the service as Name and Version, while the reseller and
		/// virtual-service records use ServiceName and ServiceVersion for the same pair.
		/// </summary>
		public static IVirtualService GetVirtualService(ServiceInfo sinfo)
		{
			return GetVirtualService
				(new ServiceComponentID(sinfo.Service.Name, 
				sinfo.Service.Version));
		}		
		
		public static IVirtualService GetVirtualService(ResellerServiceInfo sinfo)
		{
			return GetVirtualService
				(new ServiceComponentID(sinfo.Service.ServiceName, 
				sinfo.Service.ServiceVersion));
		}

		public static IVirtualService GetVirtualService(VirtualServiceInfo sinfo)
		{
			return GetVirtualService
				(new ServiceComponentID(sinfo.VirtualService.ServiceName, 
				sinfo.VirtualService.ServiceVersion));
		}

		// Service
		public static IService GetService(ServiceComponentID id)
		{
			// Same pattern as GetVirtualService: a missing handler is traced and gives null.
			IService service = null;
			
			try
			{
				service = PluginManager.Instance.GetService(id);	
			}
			catch (PluginAssemblyHandlerNotFoundException e)
			{
				Trace.WriteLine("error finding service: " 
					+ e.Message);	
			}
			
			return service;
		}
		
		/// <summary>
		/// Both data overloads differ only in which properties supply the name and version.
		/// </summary>
		public static IService GetService(ServiceData sdata) 
		{
			ServiceComponentID id = new ServiceComponentID(sdata.Name,
				sdata.Version);

			return GetService(id);
		}

		public static IService GetService(ResellerServiceData sdata)
		{
			ServiceComponentID id = new ServiceComponentID(sdata.ServiceName,
				sdata.ServiceVersion);
			
			return GetService(id);
		}

		// Service Component
		public static IServiceComponent GetServiceComponent
			(ServiceComponentID id)
		{
			// A missing service component handler gives null after tracing.
			IServiceComponent serviceComp = null;
			
			try
			{
				serviceComp = 
					PluginManager.Instance.GetServiceComponent(id);	
			}
			catch (PluginAssemblyHandlerNotFoundException e)
			{
				Trace.WriteLine("error finding service component: " 
					+ e.Message);	
			}
			
			return serviceComp;
		}
		
		public static IServiceComponent GetServiceComponent
			(ServiceComponentData scData)
		{
			ServiceComponentID id = new ServiceComponentID(scData.Name, 
				scData.Version);					

			return GetServiceComponent(id);
		}

		public static IServiceComponent GetServiceComponent
			(ResellerServiceComponentData scData)
		{
			ServiceComponentID id = new ServiceComponentID(scData.ComponentName, 
				scData.ComponentVersion);
			
			return GetServiceComponent(id);
		}

		// Service Component Instance
		public static IServiceComponentInstance GetServiceComponentInstance
			(ServiceComponentID id)
		{
			IServiceComponentInstance serviceCompIns = null;
			
			try
			{
				serviceCompIns = 
					PluginManager.Instance.GetServiceComponentInstance(id);	
			}
			catch (PluginAssemblyHandlerNotFoundException e)
			{
				Trace.WriteLine("error finding service component instance: " 
					+ e.Message);	
			}
			
			return serviceCompIns;
		}
		
		public static IServiceComponentInstance GetServiceComponentInstance
			(ServiceComponentInstanceData scidata)
		{
			ServiceComponentID id = new ServiceComponentID(scidata.Name, 
				scidata.Version);					
			// Unlike the id overload, this one gives the new object its instance record.
			IServiceComponentInstance serviceCompIns = null;
			
			try
			{
				serviceCompIns = 
					PluginManager.Instance.GetServiceComponentInstance(id);	
				// The assignment sits inside the try, so it runs only when a plugin was found; the
				// record is set before the caller sees the object.
				serviceCompIns.ServiceComponentInstanceData =
					scidata;
			}
			catch (PluginAssemblyHandlerNotFoundException e)
			{
				Trace.WriteLine("error finding service component instance: " 
					+ e.Message);	
			}
			
			return serviceCompIns;
		}

		// Virtual Service Component
		public static IVirtualServiceComponent
			GetVirtualServiceComponent(ServiceComponentData scdata)
		{
			// Looks the plugin up directly but does not attach the component record.
			ServiceComponentID id = new ServiceComponentID(scdata.Name, 
				scdata.Version);					
			
			IVirtualServiceComponent vSComp = null;
			
			try
			{
				vSComp = 
					PluginManager.Instance.GetVirtualServiceComponent(id);	
			}
			catch (PluginAssemblyHandlerNotFoundException e)
			{
				Trace.WriteLine("error finding virtual service component: " 
					+ e.Message);	
			}
			
			return vSComp;			
		}

		public static IVirtualServiceComponent
			GetVirtualServiceComponent(ResellerServiceComponentData scdata)
		{
			ServiceComponentID id = new ServiceComponentID(scdata.ComponentName, 
				scdata.ComponentVersion);					
			
			// Gives the same result as the ServiceComponentData overload, reached through the id
			// overload.
			return GetVirtualServiceComponent(id);
		}

		public static IVirtualServiceComponent
			GetVirtualServiceComponent(VirtualServiceComponentData vscdata)
		{
			ServiceComponentID id = new ServiceComponentID(vscdata.Name, 
				vscdata.Version);
			
			IVirtualServiceComponent vSComp = null;
			
			try
			{
				vSComp = 
					PluginManager.Instance.GetVirtualServiceComponent(id);	

				// The virtual component record is attached before the object is returned.
				vSComp.VirtualServiceComponentData = vscdata;
			}
			catch (PluginAssemblyHandlerNotFoundException e)
			{
				Trace.WriteLine("error finding virtual service component: " 
					+ e.Message);	
			}
			
			return vSComp;			
		}

		public static IVirtualServiceComponent 
			GetVirtualServiceComponent(ServiceComponentID id)
		{
			IVirtualServiceComponent vSComp = null;
			
			try
			{
				vSComp = 
					PluginManager.Instance.GetVirtualServiceComponent(id);	
			}
			catch (PluginAssemblyHandlerNotFoundException e)
			{
				Trace.WriteLine("error finding virtual service component: " 
					+ e.Message);	
			}
			
			return vSComp;
		}

		/// <summary>
		/// The plan-config record only selects the plugin by name and version and is not passed on.
		/// </summary>
		public static IVirtualServiceComponent 
			GetVirtualServiceComponent(ServiceComponentPlanConfigData scpcdata)
		{
			ServiceComponentID id = new ServiceComponentID
				(scpcdata.Name, scpcdata.Version);
			
			IVirtualServiceComponent vSComp = null;
			
			try
			{
				vSComp = 
					PluginManager.Instance.GetVirtualServiceComponent(id);	
			}
			catch (PluginAssemblyHandlerNotFoundException e)
			{
				Trace.WriteLine("error finding virtual service component: " 
					+ e.Message);	
			}
			
			return vSComp;
		}

		// Virtual Service User
		public static IVirtualServiceUser GetVirtualServiceUser(
			VirtualServiceUserData vsudata)
		{
			ServiceComponentID id = new ServiceComponentID(vsudata.ServiceName, 
				vsudata.ServiceVersion);					
			
			IVirtualServiceUser vService = null;
			
			try
			{
				vService = 
					PluginManager.Instance.GetVirtualServiceUser(id);	

				// The user record is attached only when the plugin was found.
				vService.VirtualServiceUserData = vsudata;
			}
			catch (PluginAssemblyHandlerNotFoundException e)
			{
				Trace.WriteLine("error finding virtual service user: " 
					+ e.Message);	
			}
			
			return vService;			
		}

		/// <summary>
		/// Id-only lookup; the returned object has no user record set.
		/// </summary>
		public static IVirtualServiceUser GetVirtualServiceUser
			(ServiceComponentID id)
		{
			IVirtualServiceUser vService = null;
			
			try
			{
				vService = 
					PluginManager.Instance.GetVirtualServiceUser(id);	
			}
			catch (PluginAssemblyHandlerNotFoundException e)
			{
				Trace.WriteLine("error finding virtual service user: " 
					+ e.Message);	
			}
			
			return vService;
		}

		// Virtual Service Component User
		public static IVirtualServiceComponentUser
			GetVirtualServiceComponentUser(
			VirtualServiceComponentUserData vscudata)
		{
			ServiceComponentID id = new ServiceComponentID(vscudata.Name, 
				vscudata.Version);					
			
			IVirtualServiceComponentUser vSComp = null;
			
			try
			{
				vSComp = 
					PluginManager.Instance.GetVirtualServiceComponentUser(id);	

				// The component user record is attached before the object is returned.
				vSComp.VirtualServiceComponentUserData = vscudata;
			}
			catch (PluginAssemblyHandlerNotFoundException e)
			{
				Trace.WriteLine("error finding virtual service component user: "
					+ e.Message);	
			}
			
			return vSComp;			
		}

		/// <summary>
		/// Id-only lookup; no component user record is set on the result.
		/// </summary>
		public static IVirtualServiceComponentUser
			GetVirtualServiceComponentUser(ServiceComponentID id)
		{
			IVirtualServiceComponentUser vSComp = null;
			
			try
			{
				vSComp = PluginManager.Instance.GetVirtualServiceComponentUser(id);	
			}
			catch (PluginAssemblyHandlerNotFoundException e)
			{
				Trace.WriteLine("error finding virtual service component user: "
					+ e.Message);	
			}
			
			return vSComp;
		}
	}
}
