/*
 * Each public method here forwards its arguments to one remote SOAP operation through the
 * inherited SoapHttpClientProtocol machinery and, where the operation returns something, casts the
 * first entry of the result array to the declared type. Every operation has three entry points: a
 * blocking method carrying the SOAP attributes, and a Begin/End pair that carries none and reaches
 * the same metadata through the method-name string it passes. All requests use document/literal
 * wrapped style, so each argument becomes a child element named after its parameter. The
 * AuthInfoHeaderValue member of this proxy is instance state read as the outgoing header on each
 * call. An End method must receive the IAsyncResult returned by its own Begin method.
 */
namespace Minonex.Client.MinonexWeb {
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services;

    /// <remarks/>
    public partial class ProvEngineSoap : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetScopeInfoArray", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.WVH.ScopeInfo[] GetScopeInfoArray(Minonex.WVH.ScopeKey sKey) {
            // Invoke finds this operation's metadata by the string "GetScopeInfoArray", which must
            // name a method of this class carrying a SoapDocumentMethodAttribute, then blocks
            // until the response is read. If the method is renamed without the string, or the
            // string without the method, the lookup fails at call time. The single request element
            // is named sKey after the parameter, so renaming the parameter changes the wire format
            // too. A SOAP fault or transport error is thrown from here.
            object[] results = this.Invoke("GetScopeInfoArray", new object[] {
                        sKey});
            // Index 0 holds the operation's return value; later entries would hold out or ref
            // values, and this method has none. The cast passes a null value through unchanged, so
            // callers should allow for a null array. A value of another type throws
            // InvalidCastException.
            return ((Minonex.WVH.ScopeInfo[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetScopeInfoArray(Minonex.WVH.ScopeKey sKey, System.AsyncCallback callback, object asyncState) {
            // The Begin method has no attributes of its own. It gets the soap action, namespaces
            // and AuthInfoHeaderValue header from GetScopeInfoArray because the name string
            // matches. The callback runs once the exchange completes, and asyncState is handed
            // back as the AsyncState of the returned IAsyncResult.
            return this.BeginInvoke("GetScopeInfoArray", new object[] {
                        sKey}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.WVH.ScopeInfo[] EndGetScopeInfoArray(System.IAsyncResult asyncResult) {
            // EndInvoke waits for the exchange started by BeginGetScopeInfoArray if it is still
            // running. It rethrows any fault or transport error from that exchange, so failures of
            // an asynchronous call surface here rather than in the Begin method.
            object[] results = this.EndInvoke(asyncResult);
            // The asyncResult must come from BeginGetScopeInfoArray, because this cast assumes
            // that operation's response shape. As on the blocking path, a null value passes
            // through.
            return ((Minonex.WVH.ScopeInfo[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetIPAddressDataCollection", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.WVH.IPAddressDataCollection GetIPAddressDataCollection(Minonex.Lib.DataBase.SearchObject search, Minonex.WVH.ScopeKey sKey) {
            // The array order, search then sKey, is the order of the child elements inside the
            // wrapper element. Both are typed objects, so passing them in the wrong order would
            // not compile. The element names come from the parameter names.
            object[] results = this.Invoke("GetIPAddressDataCollection", new object[] {
                        search,
                        sKey});
            // The result is cast to the collection type; a null response value is returned as null
            // and not as an empty collection.
            return ((Minonex.WVH.IPAddressDataCollection)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetIPAddressDataCollection(Minonex.Lib.DataBase.SearchObject search, Minonex.WVH.ScopeKey sKey, System.AsyncCallback callback, object asyncState) {
            // The argument array here must keep the same order as in GetIPAddressDataCollection,
            // because both calls resolve to the same operation metadata by name.
            return this.BeginInvoke("GetIPAddressDataCollection", new object[] {
                        search,
                        sKey}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.WVH.IPAddressDataCollection EndGetIPAddressDataCollection(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            // The asyncResult must come from BeginGetIPAddressDataCollection for this cast to
            // match.
            return ((Minonex.WVH.IPAddressDataCollection)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/DeleteIPs", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        public void DeleteIPs(string[] ip) {
            // The whole string array is sent in one request as a single element named ip. Because
            // the method is void, the result array is discarded, but the call still blocks until
            // the response arrives, so a fault is still thrown to the caller.
            this.Invoke("DeleteIPs", new object[] {
                        ip});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginDeleteIPs(string[] ip, System.AsyncCallback callback, object asyncState) {
            // Only the name string ties this Begin method to DeleteIPs; passing another
            // operation's name would send a different soap action with the same argument.
            return this.BeginInvoke("DeleteIPs", new object[] {
                        ip}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndDeleteIPs(System.IAsyncResult asyncResult) {
            // This call returns nothing, but it must still be made to observe any failure of the
            // asynchronous exchange, since only EndInvoke rethrows it.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ReleaseIP", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        public void ReleaseIP(string ip) {
            // One string element named ip is sent. It is passed as-is, with no parsing or format
            // check in this client.
            this.Invoke("ReleaseIP", new object[] {
                        ip});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginReleaseIP(string ip, System.AsyncCallback callback, object asyncState) {
            // The Begin method mirrors ReleaseIP's single-element request.
            return this.BeginInvoke("ReleaseIP", new object[] {
                        ip}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndReleaseIP(System.IAsyncResult asyncResult) {
            // This only completes the exchange and surfaces errors; there is no value to read.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/AllocateIP", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        public Minonex.WVH.IPAddressData AllocateIP(string subnetMask, string subnetIP, string description) {
            // subnetMask and subnetIP are both strings, so swapping them still compiles and sends a
            // well-formed request. Only the position in this array ties each value to its element.
            object[] results = this.Invoke("AllocateIP", new object[] {
                        subnetMask,
                        subnetIP,
                        description});
            // The service's reply is cast to IPAddressData, so the caller receives whatever record
            // the service returns for the allocation, or null if the response carries none.
            return ((Minonex.WVH.IPAddressData)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginAllocateIP(string subnetMask, string subnetIP, string description, System.AsyncCallback callback, object asyncState) {
            // The three strings must be placed in the same order as in AllocateIP, since both
            // paths use that operation's metadata by name.
            return this.BeginInvoke("AllocateIP", new object[] {
                        subnetMask,
                        subnetIP,
                        description}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.WVH.IPAddressData EndAllocateIP(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            // The asyncResult must come from BeginAllocateIP.
            return ((Minonex.WVH.IPAddressData)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/AddIPs", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        public void AddIPs(Minonex.WVH.ScopeKey sKey, string startIP, string endIP) {
            // startIP and endIP are both strings and are sent unchanged. Nothing here checks the
            // range, such as startIP not exceeding endIP, so any such rule is enforced only by the
            // service.
            this.Invoke("AddIPs", new object[] {
                        sKey,
                        startIP,
                        endIP});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginAddIPs(Minonex.WVH.ScopeKey sKey, string startIP, string endIP, System.AsyncCallback callback, object asyncState) {
            // The asynchronous path sends the same three values as AddIPs, with the same lack of
            // client-side range checking.
            return this.BeginInvoke("AddIPs", new object[] {
                        sKey,
                        startIP,
                        endIP}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndAddIPs(System.IAsyncResult asyncResult) {
            // Any fault from the AddIPs exchange, for example a range the service rejects, is
            // thrown here and not in BeginAddIPs.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/DeleteScope", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteScope(Minonex.WVH.ScopeKey sKey) {
            // DeleteScope sends only the key, as one element named sKey. Nothing from the response
            // is read.
            this.Invoke("DeleteScope", new object[] {
                        sKey});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginDeleteScope(Minonex.WVH.ScopeKey sKey, System.AsyncCallback callback, object asyncState) {
            // BeginDeleteScope reuses DeleteScope's action and header through the name string.
            return this.BeginInvoke("DeleteScope", new object[] {
                        sKey}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndDeleteScope(System.IAsyncResult asyncResult) {
            // Call this to learn whether the DeleteScope exchange failed.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/AddScope", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        public void AddScope(Minonex.WVH.ScopeInfo sd, bool addIPs, bool completeRange) {
            // addIPs and completeRange are both bool, so swapping them still compiles and sends a
            // valid request with the meanings reversed. Each is serialized as a boolean element
            // named after its parameter, so only position and parameter name distinguish them.
            this.Invoke("AddScope", new object[] {
                        sd,
                        addIPs,
                        completeRange});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginAddScope(Minonex.WVH.ScopeInfo sd, bool addIPs, bool completeRange, System.AsyncCallback callback, object asyncState) {
            // The two flags must stay in the same order as in AddScope.
            return this.BeginInvoke("AddScope", new object[] {
                        sd,
                        addIPs,
                        completeRange}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndAddScope(System.IAsyncResult asyncResult) {
            // Any failure of the AddScope exchange is rethrown here.
            this.EndInvoke(asyncResult);
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetScopeInfoList", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.WVH.ScopeInfoList GetScopeInfoList(Minonex.Lib.DataBase.SearchObject search, bool available) {
            // search and available are sent as two elements. The flag is always sent, so there is
            // no way to omit it from this client.
            object[] results = this.Invoke("GetScopeInfoList", new object[] {
                        search,
                        available});
            // The result is cast to ScopeInfoList, a different return type from
            // GetScopeInfoArray's ScopeInfo array; a null value passes through.
            return ((Minonex.WVH.ScopeInfoList)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetScopeInfoList(Minonex.Lib.DataBase.SearchObject search, bool available, System.AsyncCallback callback, object asyncState) {
            // The same two arguments are packed for the asynchronous path.
            return this.BeginInvoke("GetScopeInfoList", new object[] {
                        search,
                        available}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.WVH.ScopeInfoList EndGetScopeInfoList(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            // The asyncResult must come from BeginGetScopeInfoList.
            return ((Minonex.WVH.ScopeInfoList)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetRealResource", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.ResourceManager.ResourceData GetRealResource(Minonex.ResourceManager.CapacityData capacity) {
            // A CapacityData argument goes out and a ResourceData comes back; the two types
            // differ, so the result is not the argument echoed back.
            object[] results = this.Invoke("GetRealResource", new object[] {
                        capacity});
            // A null response value is returned as null.
            return ((Minonex.ResourceManager.ResourceData)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetRealResource(Minonex.ResourceManager.CapacityData capacity, System.AsyncCallback callback, object asyncState) {
            // BeginGetRealResource takes the same single capacity argument.
            return this.BeginInvoke("GetRealResource", new object[] {
                        capacity}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.ResourceManager.ResourceData EndGetRealResource(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            // The asyncResult must come from BeginGetRealResource.
            return ((Minonex.ResourceManager.ResourceData)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/RevokeCapacity", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        public void RevokeCapacity(Minonex.ResourceManager.PoolData srcPool, Minonex.ResourceManager.RoleData role, Minonex.ResourceManager.QuotaGroupData quotaGroup, Minonex.ResourceManager.QuotaData[] quotas) {
            // Four arguments go out in this order: source pool, role, quota group, then quota
            // array. The quota array becomes one element named quotas that holds one child per
            // entry.
            this.Invoke("RevokeCapacity", new object[] {
                        srcPool,
                        role,
                        quotaGroup,
                        quotas});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginRevokeCapacity(Minonex.ResourceManager.PoolData srcPool, Minonex.ResourceManager.RoleData role, Minonex.ResourceManager.QuotaGroupData quotaGroup, Minonex.ResourceManager.QuotaData[] quotas, System.AsyncCallback callback, object asyncState) {
            // The order must match RevokeCapacity's, because the element names are bound by
            // position to that method's parameters.
            return this.BeginInvoke("RevokeCapacity", new object[] {
                        srcPool,
                        role,
                        quotaGroup,
                        quotas}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndRevokeCapacity(System.IAsyncResult asyncResult) {
            // Nothing is returned, but failures of the revoke exchange surface only here.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/UndelegateCapacity", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UndelegateCapacity(Minonex.ResourceManager.CapacityData capacity, Minonex.ResourceManager.QuotaData[] quotas) {
            // UndelegateCapacity identifies its target by a CapacityData instead of the pool, role
            // and group that RevokeCapacity takes, and it also sends a quota array.
            this.Invoke("UndelegateCapacity", new object[] {
                        capacity,
                        quotas});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginUndelegateCapacity(Minonex.ResourceManager.CapacityData capacity, Minonex.ResourceManager.QuotaData[] quotas, System.AsyncCallback callback, object asyncState) {
            // The capacity and quotas order matches UndelegateCapacity.
            return this.BeginInvoke("UndelegateCapacity", new object[] {
                        capacity,
                        quotas}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndUndelegateCapacity(System.IAsyncResult asyncResult) {
            // Any failure of the asynchronous exchange is rethrown here.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ExportSites", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ExportSites(Minonex.WVH.ExportImportOptionsSite[] exportimportoptions) {
            // ExportSites and ImportSites take the same parameter type and element name. Only the
            // name string and soap action tell the service which operation to run.
            this.Invoke("ExportSites", new object[] {
                        exportimportoptions});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginExportSites(Minonex.WVH.ExportImportOptionsSite[] exportimportoptions, System.AsyncCallback callback, object asyncState) {
            // Passing "ImportSites" here instead would compile and send the same options to the
            // other operation.
            return this.BeginInvoke("ExportSites", new object[] {
                        exportimportoptions}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndExportSites(System.IAsyncResult asyncResult) {
            // The asynchronous export's failures surface here.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ImportSites", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        public void ImportSites(Minonex.WVH.ExportImportOptionsSite[] exportimportoptions) {
            // ImportSites has the same request shape as ExportSites; only the operation name
            // differs.
            this.Invoke("ImportSites", new object[] {
                        exportimportoptions});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginImportSites(Minonex.WVH.ExportImportOptionsSite[] exportimportoptions, System.AsyncCallback callback, object asyncState) {
            // The string must stay "ImportSites" to pair with the blocking method's metadata.
            return this.BeginInvoke("ImportSites", new object[] {
                        exportimportoptions}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndImportSites(System.IAsyncResult asyncResult) {
            // Any failure of the asynchronous import is rethrown here.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/DelegateCapacity", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        public Minonex.ResourceManager.CapacityData DelegateCapacity(Minonex.ResourceManager.PoolData srcPool, Minonex.ResourceManager.QuotaGroupData quotaGroup, Minonex.WVH.OUKey ou, Minonex.ResourceManager.QuotaData[] quotas) {
            // The argument order is source pool, quota group, ou, then quotas. Unlike
            // RevokeCapacity, there is no role, and an ou key is sent in its place.
            object[] results = this.Invoke("DelegateCapacity", new object[] {
                        srcPool,
                        quotaGroup,
                        ou,
                        quotas});
            // The service returns a CapacityData, which callers can pass to TransferCapacity,
            // UndelegateCapacity, GetCapacity or GetCapacityAllocations, all of which take that
            // type.
            return ((Minonex.ResourceManager.CapacityData)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginDelegateCapacity(Minonex.ResourceManager.PoolData srcPool, Minonex.ResourceManager.QuotaGroupData quotaGroup, Minonex.WVH.OUKey ou, Minonex.ResourceManager.QuotaData[] quotas, System.AsyncCallback callback, object asyncState) {
            // The four arguments must stay in DelegateCapacity's order.
            return this.BeginInvoke("DelegateCapacity", new object[] {
                        srcPool,
                        quotaGroup,
                        ou,
                        quotas}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.ResourceManager.CapacityData EndDelegateCapacity(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            // The asyncResult must come from BeginDelegateCapacity.
            return ((Minonex.ResourceManager.CapacityData)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/TransferCapacity", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        public Minonex.ResourceManager.CapacityData TransferCapacity(Minonex.ResourceManager.CapacityData capacity, Minonex.ResourceManager.PoolData targetPool, Minonex.ResourceManager.QuotaData[] quotas) {
            // The request holds the existing capacity, the target pool and the quota array. The
            // response is a CapacityData, not the argument passed in.
            object[] results = this.Invoke("TransferCapacity", new object[] {
                        capacity,
                        targetPool,
                        quotas});
            // A null response value passes through the cast.
            return ((Minonex.ResourceManager.CapacityData)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginTransferCapacity(Minonex.ResourceManager.CapacityData capacity, Minonex.ResourceManager.PoolData targetPool, Minonex.ResourceManager.QuotaData[] quotas, System.AsyncCallback callback, object asyncState) {
            // The order is capacity, targetPool, quotas, as in TransferCapacity.
            return this.BeginInvoke("TransferCapacity", new object[] {
                        capacity,
                        targetPool,
                        quotas}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.ResourceManager.CapacityData EndTransferCapacity(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            // The asyncResult must come from BeginTransferCapacity.
            return ((Minonex.ResourceManager.CapacityData)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetCapacityAllocations", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        public Minonex.ResourceManager.CapacityDataList GetCapacityAllocations(Minonex.ResourceManager.CapacityData capacity) {
            // A single capacity is sent and a CapacityDataList comes back. No search object is
            // sent, unlike the List methods below.
            object[] results = this.Invoke("GetCapacityAllocations", new object[] {
                        capacity});
            // A null list comes back as null, so callers should check before enumerating.
            return ((Minonex.ResourceManager.CapacityDataList)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetCapacityAllocations(Minonex.ResourceManager.CapacityData capacity, System.AsyncCallback callback, object asyncState) {
            // BeginGetCapacityAllocations sends the same single argument.
            return this.BeginInvoke("GetCapacityAllocations", new object[] {
                        capacity}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.ResourceManager.CapacityDataList EndGetCapacityAllocations(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            // The asyncResult must come from BeginGetCapacityAllocations.
            return ((Minonex.ResourceManager.CapacityDataList)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ListUsedCapacitiesInPool", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.ResourceManager.CapacityDataList ListUsedCapacitiesInPool(Minonex.Lib.DataBase.SearchObject search, Minonex.ResourceManager.PoolData pool) {
            // ListUsedCapacitiesInPool and ListAddedCapacitiesInPool have identical signatures and
            // return types. Only the operation name string and soap action select which list the
            // service builds.
            object[] results = this.Invoke("ListUsedCapacitiesInPool", new object[] {
                        search,
                        pool});
            // The result is cast to CapacityDataList; a null value passes through.
            return ((Minonex.ResourceManager.CapacityDataList)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListUsedCapacitiesInPool(Minonex.Lib.DataBase.SearchObject search, Minonex.ResourceManager.PoolData pool, System.AsyncCallback callback, object asyncState) {
            // Swapping this name string for the Added variant would compile and silently request
            // the other list.
            return this.BeginInvoke("ListUsedCapacitiesInPool", new object[] {
                        search,
                        pool}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.ResourceManager.CapacityDataList EndListUsedCapacitiesInPool(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            // The asyncResult must come from BeginListUsedCapacitiesInPool.
            return ((Minonex.ResourceManager.CapacityDataList)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ListAddedCapacitiesInPool", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        public Minonex.ResourceManager.CapacityDataList ListAddedCapacitiesInPool(Minonex.Lib.DataBase.SearchObject search, Minonex.ResourceManager.PoolData pool) {
            // The request has the same shape as ListUsedCapacitiesInPool, search then pool, under
            // a different operation name.
            object[] results = this.Invoke("ListAddedCapacitiesInPool", new object[] {
                        search,
                        pool});
            // A null value passes through the cast.
            return ((Minonex.ResourceManager.CapacityDataList)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListAddedCapacitiesInPool(Minonex.Lib.DataBase.SearchObject search, Minonex.ResourceManager.PoolData pool, System.AsyncCallback callback, object asyncState) {
            // The name must stay "ListAddedCapacitiesInPool" to match the blocking method.
            return this.BeginInvoke("ListAddedCapacitiesInPool", new object[] {
                        search,
                        pool}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.ResourceManager.CapacityDataList EndListAddedCapacitiesInPool(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            // The asyncResult must come from BeginListAddedCapacitiesInPool.
            return ((Minonex.ResourceManager.CapacityDataList)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ListRoleCapacities", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        public Minonex.ResourceManager.CapacityDataList ListRoleCapacities(Minonex.Lib.DataBase.SearchObject search, Minonex.ResourceManager.RoleData role) {
            // This list is filtered by a RoleData instead of a pool; search is sent first, as in
            // the other List methods.
            object[] results = this.Invoke("ListRoleCapacities", new object[] {
                        search,
                        role});
            // The result is cast to CapacityDataList, with null passed through.
            return ((Minonex.ResourceManager.CapacityDataList)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListRoleCapacities(Minonex.Lib.DataBase.SearchObject search, Minonex.ResourceManager.RoleData role, System.AsyncCallback callback, object asyncState) {
            // The argument order is search, then role.
            return this.BeginInvoke("ListRoleCapacities", new object[] {
                        search,
                        role}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.ResourceManager.CapacityDataList EndListRoleCapacities(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            // The asyncResult must come from BeginListRoleCapacities.
            return ((Minonex.ResourceManager.CapacityDataList)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ListCapacities", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.ResourceManager.CapacityDataList ListCapacities(Minonex.Lib.DataBase.SearchObject search) {
            // Only the search object is sent; no pool or role narrows the request on the client
            // side.
            object[] results = this.Invoke("ListCapacities", new object[] {
                        search});
            // A null list passes through.
            return ((Minonex.ResourceManager.CapacityDataList)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListCapacities(Minonex.Lib.DataBase.SearchObject search, System.AsyncCallback callback, object asyncState) {
            // BeginListCapacities sends the single search argument.
            return this.BeginInvoke("ListCapacities", new object[] {
                        search}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.ResourceManager.CapacityDataList EndListCapacities(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            // The asyncResult must come from BeginListCapacities.
            return ((Minonex.ResourceManager.CapacityDataList)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetCapacity", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.WVH.CapacityDetails GetCapacity(Minonex.ResourceManager.CapacityData capacity, bool getQuotas) {
            // getQuotas is sent as a boolean element next to the capacity. The return type,
            // CapacityDetails, differs from the CapacityData that the other capacity calls return.
            object[] results = this.Invoke("GetCapacity", new object[] {
                        capacity,
                        getQuotas});
            // A null value passes through the cast.
            return ((Minonex.WVH.CapacityDetails)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetCapacity(Minonex.ResourceManager.CapacityData capacity, bool getQuotas, System.AsyncCallback callback, object asyncState) {
            // capacity and getQuotas keep GetCapacity's order.
            return this.BeginInvoke("GetCapacity", new object[] {
                        capacity,
                        getQuotas}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.WVH.CapacityDetails EndGetCapacity(System.IAsyncResult asyncResult) {
            // EndInvoke rethrows any failure of the GetCapacity exchange before the cast runs.
            object[] results = this.EndInvoke(asyncResult);
            return ((Minonex.WVH.CapacityDetails)(results[0]));
        }

    }
}
