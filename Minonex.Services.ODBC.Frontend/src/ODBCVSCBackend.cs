/*
 * Thin client for the ODBC backend service. Each method packs its arguments into an object array
 * and calls Invoke with the remote method's name as a string, so those names must match the
 * backend exactly. Lookups cast the returned object to EDictionary.
 */
namespace Minonex.Services.ODBC {
using System.Collections.Specialized;  // For StringDictionary

using Minonex.Lib;
using Minonex.Lib.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

public class ODBCVSCBackend : VirtualServiceComponentBackendWrapper
{
	public odbcVSCConfig Config = null;

	public ODBCVSCBackend() : base()
	{
	}

	public EDictionary GetODBCDataSource(string dsnname, string dsntype)
	{
		object[] methodargs = {dsnname, dsntype};
		return (EDictionary) Invoke("GetODBCDataSource", methodargs);
	}

	public EDictionary GetAllDataSource()
	{
		// An empty array, not null, is passed for the call that takes no arguments.
		object[] methodargs = {};
		return (EDictionary) Invoke("GetAllDataSource", methodargs);
	}

	public void DeleteDataSource(string dsnname, string dsntype)
	{
		object[] methodargs = {dsnname, dsntype};
		Invoke("DeleteDataSource", methodargs);
	}

	public void AddODBCDataSource(EDictionary dictdata)
	{
		object[] methodargs = {dictdata};
		Invoke("AddODBCDataSource", methodargs);
	}

	public void SetODBCDataSource(EDictionary dictdata)
	{
		object[] methodargs = {dictdata};
		Invoke("SetODBCDataSource", methodargs);
	}
}
}
