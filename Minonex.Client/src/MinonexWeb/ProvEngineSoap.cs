/*
 * Wraps a remote SOAP service as typed C# calls, so callers pass search objects, server keys,
 * scope records and report types instead of building XML. Each remote operation appears three
 * times: a blocking method that hands its arguments to Invoke and casts the first returned
 * element, and a Begin/End pair that does the same through BeginInvoke and EndInvoke. The
 * constructor fixes the endpoint from application settings or a fallback, and every later call
 * goes to whatever Url holds at that moment. The include attributes on the class list extra types
 * the XML serializer must know, such as the bundle, key and comparison types, so they can be
 * written where a base type is declared. The one shared state is the authentication header field,
 * which every remote method attaches to its request, so it must be set before the first call.
 */
using System.Diagnostics;
using System.Xml.Serialization;
using System.Web.Services.Protocols;
using System;
using System.Web.Services;
using Minonex.Lib.DataBase ;

namespace Minonex.Client.MinonexWeb {
    using Minonex.WVH ;    

	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Web.Services.WebServiceBindingAttribute(Name="ProvEngineSoapSoap", Namespace="http://minonex.com/MinonexProvengine/")]
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(Minonex.WVH.ServiceBundle))]
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(Minonex.WVH.ComponentBundle))]
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(Minonex.Lib.DataBase.SearchOrder))]
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(Minonex.Lib.DataBase.Comparison))]
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(Minonex.WVH.Key))]
	[System.Xml.Serialization.XmlIncludeAttribute(typeof(Data))]
	public partial class ProvEngineSoap: System.Web.Services.Protocols.SoapHttpClientProtocol {
		/// <summary>
		/// Every remote method below names this field in its SoapHeader attribute, so its current
		/// value is written into the SOAP header of each request. Assign it before calling;
		/// reassigning it between calls switches credentials for all later calls made through this
		/// instance.
		/// </summary>
		public Minonex.WVH.AuthInfoHeader AuthInfoHeaderValue;

		/// <summary>
		/// The endpoint is chosen once per instance. Url is a public property of the base class, so
		/// a caller can still redirect an instance after construction.
		/// </summary>
		public ProvEngineSoap() {			
			// The setting key is the full class name, which keeps it apart from entries for other
			// proxies. A missing key gives null rather than an exception, which the test below
			// relies on.
			String urlSetting = 
			System.Configuration.ConfigurationSettings.AppSettings["Minonex.Client.MinonexWeb.ProvEngineSoap"];
			// The cast to object makes this a plain reference check against null, so any setting
			// that exists in configuration wins over the fallback.
			if ((object)urlSetting != null) {
				this.Url = urlSetting + "";
			}
			else {
				// Fallback endpoint on the local machine, used when configuration has no entry.
				// Construction therefore never fails for lack of a setting; a wrong or unreachable
				// endpoint only shows up on the first call.
				this.Url = "http://localhost/cp/soapproxy/default.asmx";
			}
		}

		
		/// <summary>
		/// The SOAPAction, namespaces, literal use and wrapped style set here decide the XML on the
		/// wire. The body holds one element named after the operation, with each argument as a
		/// child element named after its parameter. The Begin method reuses these settings because
		/// BeginInvoke looks them up through the same operation name.
		/// </summary>
		[SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetSearchDataList", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[SoapHeaderAttribute("AuthInfoHeaderValue")]
		public SearchDataList GetSearchDataList(SearchObject search) {
			// Invoke finds this method's metadata by the string name, serializes the arguments,
			// posts the request to Url and blocks until the reply arrives. The string must stay
			// identical to the C# method name or the lookup fails. A SOAP fault returned by the
			// server surfaces here as an exception.
			object[] results = this.Invoke("GetSearchDataList", new object[] {
						search});
			// Invoke returns an array with the return value at index 0, followed by any out
			// parameters, and this operation has none. The cast only restores the static type, and
			// a null element in the reply yields null.
			return ((SearchDataList)(results[0]));
		}
		
		/// <summary>
		/// Sends the same request without blocking. The callback runs when the reply arrives, and
		/// asyncState is handed back unchanged through the returned IAsyncResult.
		/// </summary>
		public System.IAsyncResult BeginGetSearchDataList(SearchObject search, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("GetSearchDataList", new object[] {
						search}, callback, asyncState);
		}
		
		/// <summary>
		/// Needs the IAsyncResult from the matching Begin call. It waits if the reply has not
		/// arrived yet and rethrows any transport error or SOAP fault from that request.
		/// </summary>
		public SearchDataList EndGetSearchDataList(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((SearchDataList)(results[0]));
		}

		
		/// <summary>
		/// The report comes back as a single string element. Nothing here parses it, so splitting
		/// it into rows and fields is left to the caller.
		/// </summary>
		[SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetCSVReport", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[SoapHeaderAttribute("AuthInfoHeaderValue")]
		public string GetCSVReport(ReportType type) {
			// The enum argument is written in its XML-serialized form under the parameter name
			// "type".
			object[] results = this.Invoke("GetCSVReport", new object[] {
						type});
			return ((string)(results[0]));
		}
		
		public System.IAsyncResult BeginGetCSVReport(ReportType type, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("GetCSVReport", new object[] {
						type}, callback, asyncState);
		}
		
		public string EndGetCSVReport(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((string)(results[0]));
		}

		/// <summary>
		/// An operation with no return value still goes through Invoke. The returned array is
		/// discarded, but the call still blocks until the server answers and still throws on a
		/// fault.
		/// </summary>
		[SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/SetSystemServerPluginData", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[SoapHeaderAttribute("AuthInfoHeaderValue")]
		public void SetSystemServerPluginData(SystemServerPluginData plugin) {
			this.Invoke("SetSystemServerPluginData", new object[] {
						plugin});
		}
		
		public System.IAsyncResult BeginSetSystemServerPluginData(SystemServerPluginData plugin, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("SetSystemServerPluginData", new object[] {
						plugin}, callback, asyncState);
		}
		
		/// <summary>
		/// Calling End is still needed even though nothing is returned, because that is where a
		/// failed request raises its exception.
		/// </summary>
		public void EndSetSystemServerPluginData(System.IAsyncResult asyncResult) {
			this.EndInvoke(asyncResult);
		}

		/// <summary>
		/// Returns the plugin records as a deserialized array. Callers should allow for null as
		/// well as for an empty array, because a missing element in the reply deserializes to null.
		/// </summary>
		[SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetSystemServerPluginList", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[SoapHeaderAttribute("AuthInfoHeaderValue")]
		public SystemServerPluginData[] GetSystemServerPluginList(SystemServerKey server) {
			object[] results = this.Invoke("GetSystemServerPluginList", new object[] {
						server});
			// The cast succeeds because the serializer builds the array type declared in the
			// method signature.
			return ((SystemServerPluginData[])(results[0]));
		}
		
		public System.IAsyncResult BeginGetSystemServerPluginList(SystemServerKey server, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("GetSystemServerPluginList", new object[] {
						server}, callback, asyncState);
		}
		
		public SystemServerPluginData[] EndGetSystemServerPluginList(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((SystemServerPluginData[])(results[0]));
		}

		/// <summary>
		/// The next four operations each send only a server key and return nothing. Success is
		/// shown only by the absence of an exception, and these methods do no local checks of their
		/// own.
		/// </summary>
		[SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/DeleteSystemServer", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[SoapHeaderAttribute("AuthInfoHeaderValue")]
		public void DeleteSystemServer(SystemServerKey server) {
			// Only the key object is serialized, so the server needs nothing more than the key to
			// find the target record.
			this.Invoke("DeleteSystemServer", new object[] {
						server});
		}
		
		public System.IAsyncResult BeginDeleteSystemServer(SystemServerKey server, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("DeleteSystemServer", new object[] {
						server}, callback, asyncState);
		}
		
		public void EndDeleteSystemServer(System.IAsyncResult asyncResult) {
			this.EndInvoke(asyncResult);
		}

		/// <summary>
		/// Same single-key shape as the delete call. The method returns once the server has
		/// replied, whatever the server does after that.
		/// </summary>
		[SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/RebootSystemServer", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[SoapHeaderAttribute("AuthInfoHeaderValue")]
		public void RebootSystemServer(SystemServerKey server) {
			this.Invoke("RebootSystemServer", new object[] {
						server});
		}
		
		public System.IAsyncResult BeginRebootSystemServer(SystemServerKey server, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("RebootSystemServer", new object[] {
						server}, callback, asyncState);
		}
		
		public void EndRebootSystemServer(System.IAsyncResult asyncResult) {
			this.EndInvoke(asyncResult);
		}

		/// <summary>
		/// Same single-key shape, sent under its own SOAPAction so the server can tell it apart
		/// from the other key-only operations.
		/// </summary>
		[SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/SuspendSystemServer", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[SoapHeaderAttribute("AuthInfoHeaderValue")]
		public void SuspendSystemServer(SystemServerKey server) {
			this.Invoke("SuspendSystemServer", new object[] {
						server});
		}
		
		public System.IAsyncResult BeginSuspendSystemServer(SystemServerKey server, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("SuspendSystemServer", new object[] {
						server}, callback, asyncState);
		}
		
		public void EndSuspendSystemServer(System.IAsyncResult asyncResult) {
			this.EndInvoke(asyncResult);
		}

		/// <summary>
		/// Same single-key shape. The server decides how this request relates to earlier suspend
		/// requests.
		/// </summary>
		[SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ResumeSystemServer", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[SoapHeaderAttribute("AuthInfoHeaderValue")]
		public void ResumeSystemServer(SystemServerKey server) {
			this.Invoke("ResumeSystemServer", new object[] {
						server});
		}
		
		public System.IAsyncResult BeginResumeSystemServer(SystemServerKey server, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("ResumeSystemServer", new object[] {
						server}, callback, asyncState);
		}
		
		public void EndResumeSystemServer(System.IAsyncResult asyncResult) {
			this.EndInvoke(asyncResult);
		}

		/// <summary>
		/// Sends the whole data object, so every field the serializer writes, including ones the
		/// caller left at default values, is part of the request.
		/// </summary>
		[SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/SetSystemServerData", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[SoapHeaderAttribute("AuthInfoHeaderValue")]
		public void SetSystemServerData(SystemServerData server) {
			this.Invoke("SetSystemServerData", new object[] {
						server});
		}
		
		public System.IAsyncResult BeginSetSystemServerData(SystemServerData server, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("SetSystemServerData", new object[] {
						server}, callback, asyncState);
		}
		
		public void EndSetSystemServerData(System.IAsyncResult asyncResult) {
			this.EndInvoke(asyncResult);
		}

		/// <summary>
		/// Reads one record by key. A reply with no record element gives null, and callers should
		/// check for it before use.
		/// </summary>
		[SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetSystemServer", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[SoapHeaderAttribute("AuthInfoHeaderValue")]
		public SystemServerData GetSystemServer(SystemServerKey server) {
			object[] results = this.Invoke("GetSystemServer", new object[] {
						server});
			return ((SystemServerData)(results[0]));
		}
		
		public System.IAsyncResult BeginGetSystemServer(SystemServerKey server, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("GetSystemServer", new object[] {
						server}, callback, asyncState);
		}
		
		public SystemServerData EndGetSystemServer(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((SystemServerData)(results[0]));
		}

		
		/// <summary>
		/// Takes the same SearchObject type as the other list queries here, so one filter object
		/// can be built once and passed to different list operations.
		/// </summary>
		[SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetSystemServerList", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[SoapHeaderAttribute("AuthInfoHeaderValue")]
		public SystemServerList GetSystemServerList(SearchObject search) {
			object[] results = this.Invoke("GetSystemServerList", new object[] {
						search});
			return ((SystemServerList)(results[0]));
		}
		
		public System.IAsyncResult BeginGetSystemServerList(SearchObject search, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("GetSystemServerList", new object[] {
						search}, callback, asyncState);
		}
		
		public SystemServerList EndGetSystemServerList(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((SystemServerList)(results[0]));
		}
		
		/// <summary>
		/// Another search-driven query. The reply type is distinct from the other list results, but
		/// the request shape is the same.
		/// </summary>
		[SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetActionLogList", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[SoapHeaderAttribute("AuthInfoHeaderValue")]
		public ActionLogList GetActionLogList(SearchObject search) {
			object[] results = this.Invoke("GetActionLogList", new object[] {
						search});
			return ((ActionLogList)(results[0]));
		}
		
		public System.IAsyncResult BeginGetActionLogList(SearchObject search, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("GetActionLogList", new object[] {
						search}, callback, asyncState);
		}
		
		public ActionLogList EndGetActionLogList(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((ActionLogList)(results[0]));
		}
		
		/// <summary>
		/// Sends four scalar values instead of one object. Each value travels as a separate child
		/// element named after its parameter.
		/// </summary>
		[SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/SetEmailTemplateData", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[SoapHeaderAttribute("AuthInfoHeaderValue")]
		public void SetEmailTemplateData(int templateID, string fromAddress, string subject, string data) {
			// Array order must match the parameter order of this method, because Invoke pairs
			// array positions with the parameters of the method it found by name. If subject and
			// data were swapped in the array, each value would be sent under the other's element
			// name.
			this.Invoke("SetEmailTemplateData", new object[] {
						templateID,
						fromAddress,
						subject,
						data});
		}
		
		public System.IAsyncResult BeginSetEmailTemplateData(int templateID, string fromAddress, string subject, string data, System.AsyncCallback callback, object asyncState) {
			// The Begin variant must keep the same argument order as the blocking call above,
			// since both serialize against the same method metadata.
			return this.BeginInvoke("SetEmailTemplateData", new object[] {
						templateID,
						fromAddress,
						subject,
						data}, callback, asyncState);
		}
		
		public void EndSetEmailTemplateData(System.IAsyncResult asyncResult) {
			this.EndInvoke(asyncResult);
		}
		
		/// <summary>
		/// Returns the template list for a search. The shape matches the other search queries: one
		/// SearchObject in, one list object out.
		/// </summary>
		[SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetEmailTemplates", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[SoapHeaderAttribute("AuthInfoHeaderValue")]
		public EmailTemplateList GetEmailTemplates(SearchObject search) {
			object[] results = this.Invoke("GetEmailTemplates", new object[] {
						search});
			return ((EmailTemplateList)(results[0]));
		}
		
		public System.IAsyncResult BeginGetEmailTemplates(SearchObject search, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("GetEmailTemplates", new object[] {
						search}, callback, asyncState);
		}
		
		public EmailTemplateList EndGetEmailTemplates(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((EmailTemplateList)(results[0]));
		}
		


		/// <summary>
		/// The result type comes from a different namespace than the rest of this class, so it must
		/// still be serializable by the XML serializer for the reply to deserialize.
		/// </summary>
		[SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetOUBandwidthData", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[SoapHeaderAttribute("AuthInfoHeaderValue")]
		public Minonex.Lib.WVH.EDictionary GetOUBandwidthData(OUKey o, BandwidthAggregationType t, DateTime fromDate, DateTime toDate) {
			// Four arguments in signature order: the key, the aggregation type, then the start and
			// end dates, each written as its own element. The dates travel as XML date-time
			// values.
			object[] results = this.Invoke("GetOUBandwidthData", new object[] {
						o,
						t,
						fromDate,
						toDate});
			return ((Minonex.Lib.WVH.EDictionary)(results[0]));
		}
		
		public System.IAsyncResult BeginGetOUBandwidthData(OUKey o, BandwidthAggregationType t, DateTime fromDate, DateTime toDate, System.AsyncCallback callback, object asyncState) {
			// The same four values in the same order as the blocking call, followed by the
			// callback and state that only the asynchronous path uses.
			return this.BeginInvoke("GetOUBandwidthData", new object[] {
						o,
						t,
						fromDate,
						toDate}, callback, asyncState);
		}
		
		public Minonex.Lib.WVH.EDictionary EndGetOUBandwidthData(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((Minonex.Lib.WVH.EDictionary)(results[0]));
		}

		/// <summary>
		/// Takes no arguments but still needs an empty array, because Invoke expects an argument
		/// array on every call.
		/// </summary>
		[SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/CollectUsage", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[SoapHeaderAttribute("AuthInfoHeaderValue")]
		public void CollectUsage() {
			this.Invoke("CollectUsage", new object[0]);
		}
		
		public System.IAsyncResult BeginCollectUsage(System.AsyncCallback callback, object asyncState) {
			// The empty argument array is passed here for the same reason as in the blocking call.
			return this.BeginInvoke("CollectUsage", new object[0], callback, asyncState);
		}
		
		public void EndCollectUsage(System.IAsyncResult asyncResult) {
			this.EndInvoke(asyncResult);
		}
		
		/// <summary>
		/// Returns the same list type as the log query below but is a separate remote operation, so
		/// the server may treat the same search differently in the two calls.
		/// </summary>
		[SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetCurrentServerStatus", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[SoapHeaderAttribute("AuthInfoHeaderValue")]
		public MonitorLogDataList GetCurrentServerStatus(SearchObject search) {
			object[] results = this.Invoke("GetCurrentServerStatus", new object[] {
						search});
			return ((MonitorLogDataList)(results[0]));
		}
		
		public System.IAsyncResult BeginGetCurrentServerStatus(SearchObject search, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("GetCurrentServerStatus", new object[] {
						search}, callback, asyncState);
		}
		
		public MonitorLogDataList EndGetCurrentServerStatus(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((MonitorLogDataList)(results[0]));
		}

		
		/// <summary>
		/// Shares its request and reply types with the current-status call. Only the operation name
		/// and SOAPAction differ.
		/// </summary>
		[SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetServerStatusLogs", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[SoapHeaderAttribute("AuthInfoHeaderValue")]
		public MonitorLogDataList GetServerStatusLogs(SearchObject search) {
			object[] results = this.Invoke("GetServerStatusLogs", new object[] {
						search});
			return ((MonitorLogDataList)(results[0]));
		}
		
		public System.IAsyncResult BeginGetServerStatusLogs(SearchObject search, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("GetServerStatusLogs", new object[] {
						search}, callback, asyncState);
		}
		
		public MonitorLogDataList EndGetServerStatusLogs(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((MonitorLogDataList)(results[0]));
		}



		
		/// <summary>
		/// A trigger with no arguments and no result. The blocking form waits until the server
		/// replies; callers that cannot wait should use the Begin/End pair.
		/// </summary>
		[SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/UpdateServersStatus", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[SoapHeaderAttribute("AuthInfoHeaderValue")]
		public void UpdateServersStatus() {
			this.Invoke("UpdateServersStatus", new object[0]);
		}
		
		public System.IAsyncResult BeginUpdateServersStatus(System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("UpdateServersStatus", new object[0], callback, asyncState);
		}
		
		public void EndUpdateServersStatus(System.IAsyncResult asyncResult) {
			this.EndInvoke(asyncResult);
		}

		/// <summary>
		/// Sends a string array plus one description string. The array is written as a repeated
		/// child element, so its order is kept on the wire.
		/// </summary>
		[SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/UnReserveIPAddresses", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[SoapHeaderAttribute("AuthInfoHeaderValue")]
		public void UnReserveIPAddresses(string[] ips, string description) {
			this.Invoke("UnReserveIPAddresses", new object[] {
						ips,
						description});
		}
		
		public System.IAsyncResult BeginUnReserveIPAddresses(string[] ips, string description, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("UnReserveIPAddresses", new object[] {
						ips,
						description}, callback, asyncState);
		}
		
		public void EndUnReserveIPAddresses(System.IAsyncResult asyncResult) {
			this.EndInvoke(asyncResult);
		}
		
		/// <summary>
		/// Same argument shape as the unreserve call. The two operations differ only by name and
		/// SOAPAction, so passing the same arrays to both is well formed on the client side.
		/// </summary>
		[SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ReserveIPAddresses", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[SoapHeaderAttribute("AuthInfoHeaderValue")]
		public void ReserveIPAddresses(string[] ips, string description) {
			this.Invoke("ReserveIPAddresses", new object[] {
						ips,
						description});
		}
		
		public System.IAsyncResult BeginReserveIPAddresses(string[] ips, string description, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("ReserveIPAddresses", new object[] {
						ips,
						description}, callback, asyncState);
		}
		
		public void EndReserveIPAddresses(System.IAsyncResult asyncResult) {
			this.EndInvoke(asyncResult);
		}
		
		/// <summary>
		/// Looks up scope information for one address string. The string is sent as is, with no
		/// local format check, so a badly formed address is caught only by the server, if at all.
		/// </summary>
		[SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetScopeInfoForIPAddress", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[SoapHeaderAttribute("AuthInfoHeaderValue")]
		public ScopeInfo GetScopeInfoForIPAddress(string ip) {
			object[] results = this.Invoke("GetScopeInfoForIPAddress", new object[] {
						ip});
			return ((ScopeInfo)(results[0]));
		}
		
		public System.IAsyncResult BeginGetScopeInfoForIPAddress(string ip, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("GetScopeInfoForIPAddress", new object[] {
						ip}, callback, asyncState);
		}
		
		public ScopeInfo EndGetScopeInfoForIPAddress(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((ScopeInfo)(results[0]));
		}

		
		/// <summary>
		/// A parameterless query. The empty argument array is still required, and the summary comes
		/// back at index 0.
		/// </summary>
		[SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetScopeSummary", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[SoapHeaderAttribute("AuthInfoHeaderValue")]
		public ScopeSummary GetScopeSummary() {
			object[] results = this.Invoke("GetScopeSummary", new object[0]);
			return ((ScopeSummary)(results[0]));
		}
		
		public System.IAsyncResult BeginGetScopeSummary(System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("GetScopeSummary", new object[0], callback, asyncState);
		}
		
		public ScopeSummary EndGetScopeSummary(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((ScopeSummary)(results[0]));
		}
		

		/// <summary>
		/// Sends a full scope record back to the server. It takes the same type that the address
		/// lookup returns, so a caller can read a record, change it and pass it back.
		/// </summary>
		[SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/UpdateScope", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[SoapHeaderAttribute("AuthInfoHeaderValue")]
		public void UpdateScope(ScopeInfo sd) {
			// The whole scope object is serialized as the single wrapped argument named after the
			// parameter.
			this.Invoke("UpdateScope", new object[] {
						sd});
		}
		
		public System.IAsyncResult BeginUpdateScope(ScopeInfo sd, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("UpdateScope", new object[] {
						sd}, callback, asyncState);
		}
		
		/// <summary>
		/// Completes the asynchronous update. Exceptions from the server surface here and not in
		/// the Begin call.
		/// </summary>
		public void EndUpdateScope(System.IAsyncResult asyncResult) {
			this.EndInvoke(asyncResult);
		}
	}
}
