using System;
using System.Security.Principal;
using System.Runtime.Remoting;

using Minonex.Lib.Backend;
using Minonex.Lib.DataBase;
using Minonex.WVH;
using Minonex.Lib.WVH ;
using QuaviRa ;
using Minonex.ResourceManager ;
using System.Resources;



namespace Minonex.ProvEngine
{
	//
	// There's one interface that's defined here - IProvEngineInvoker. It allows customers
	// to wrap up Provision Engine calls using impersonation or for logging purposes.
	//

	/// <summary>
	/// Purpose of this interface is to allow for impersonation/abstraction of Provision
	/// Engine Calls.  
	/// </summary>
	public interface IProvEngineInvoker
	{
		/// <summary>
		/// Wraps a named Provision Engine call with its parameters and an action ID, so callers can
		/// add impersonation or logging around it.
		/// </summary>
		object InvokePEMethod(string method, object[] parameters, Guid actionID);
	}

	/// <summary>
	/// Carries one role's service list, display and domain names, and central quota figures for
	/// report building.
	/// </summary>
	internal struct ReportData
	{
		internal int role_id;
		internal ResellerServiceInfo[] rsinfoList;
		internal string displayname;
		internal string domainname;
		internal QuotaData[] centralQuotas;
	}
}
