using System;
using Minonex.WVH;
using Minonex.WVH.ServicePlugin;
using Minonex.CP;
using System.Web;
using System.Collections;

namespace Minonex.CP.services
{
	/// <summary>
	/// Summary description for ServiceHelper.
	/// </summary>
	public class ServiceHelper
	{
		private ServiceHelper()
		{
		}

		/// <summary>
		/// Returns only services whose ServiceStatus is true, never null; with none active the
		/// result is an empty array.
		/// </summary>
		public static ServiceInfo[] GetActiveServices()
		{
			// Get the list of services
			ServiceInfo[] list = ((IProvEngine)ConnectionManager.CurrentProvEngine()).GetServiceInfoList();
			ArrayList ret = new ArrayList();

			// Only add those services that are actived.
			foreach (ServiceInfo info in list)
			{
				if (info.Service.ServiceStatus)
					ret.Add(info);
			}

			// Return them as an empty array
			if (ret.Count == 0)
				return new ServiceInfo[]{};

			// Convert the arraylist to a ServiceInfo[] array.
			return (ServiceInfo[])ret.ToArray( typeof(ServiceInfo) );
		}

		/// <summary>
		/// Check if an object is movable.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public static bool IsMovable(object obj)
		{
			// Look for the ImmovableAttribute on the type
			// Return true if null
			if ( obj == null )
				return true;

			return ServiceHelper.IsMovable(obj.GetType());
		}
		/// <summary>
		/// Check if an object is movable.
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public static bool IsMovable(Type type)
		{
			// Look for the ImmovableAttribute on the type
			// Return true if null
			if ( type == null )
				return true;

			// The inherit argument is true, so marking a base class immovable also blocks all
			// derived plugin types.
			ImmovableAttribute[] attrs = (ImmovableAttribute[])type.GetCustomAttributes(typeof(ImmovableAttribute), true);

			// Found ImmovableAttribute
			// return false
			if ( attrs.Length > 0 )
				return false;

			// movable
			return true;
		}
	}
}
