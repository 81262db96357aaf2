/*
 * Client-side calls for resource, pool and capacity operations on a SOAP provisioning service,
 * built on SoapHttpClientProtocol from System.Web.Services. Each operation has a synchronous
 * method that calls Invoke and a Begin/End pair that calls BeginInvoke and EndInvoke. All three
 * members of an operation pass the same operation name string, which the base class uses to find
 * the attributed synchronous method and take its SOAP action, namespaces and header settings from
 * it. Every attributed operation sends the AuthInfoHeaderValue member as a SOAP header, so
 * whatever it holds at call time goes out with the request. Responses come back as an object array
 * whose slot 0 holds the deserialized return value, and each method casts that slot to its
 * declared type.
 */
namespace Minonex.Client.MinonexWeb {
    using System.Xml.Serialization;
    using System.Web.Services;
    using System.ComponentModel;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services.Description;
    
    
    public partial class ProvEngineSoap : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ListDelegatableResources", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.ResourceManager.ResourceDataList ListDelegatableResources(Minonex.Lib.DataBase.SearchObject so, Minonex.ResourceManager.QuotaGroupData qg, Minonex.ResourceManager.PoolData pool) {
            // Serializes so, qg and pool, in that order, as child elements of a wrapped
            // ListDelegatableResources request, then blocks until the reply arrives. A SOAP fault
            // or transport error is thrown as an exception here, never returned as a value.
            object[] results = this.Invoke("ListDelegatableResources", new object[] {
                        so,
                        qg,
                        pool});
            // Slot 0 of the Invoke result is the deserialized return value, and the cast restores
            // the declared list type. The result is a new object built from the response, separate
            // from any argument.
            return ((Minonex.ResourceManager.ResourceDataList)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListDelegatableResources(Minonex.Lib.DataBase.SearchObject so, Minonex.ResourceManager.QuotaGroupData qg, Minonex.ResourceManager.PoolData pool, System.AsyncCallback callback, object asyncState) {
            // Starts the same request without blocking. The name string must match the synchronous
            // method exactly, because that method's SOAP attributes and auth header setting are
            // the ones applied. callback fires when the reply is in, and asyncState travels along
            // in the returned IAsyncResult.
            return this.BeginInvoke("ListDelegatableResources", new object[] {
                        so,
                        qg,
                        pool}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.ResourceManager.ResourceDataList EndListDelegatableResources(System.IAsyncResult asyncResult) {
            // EndInvoke blocks if the call has not finished, and rethrows any fault or transport
            // error from the request. It must receive the IAsyncResult returned by
            // BeginListDelegatableResources.
            object[] results = this.EndInvoke(asyncResult);
            // Unpacks the reply the same way as the synchronous call: element 0 holds the return
            // value.
            return ((Minonex.ResourceManager.ResourceDataList)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ListAllocatableResources", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.WVH.ResourceDetails[] ListAllocatableResources(Minonex.Lib.DataBase.SearchObject so, Minonex.ResourceManager.PoolData pool, Minonex.WVH.VirtualServiceInfo vsi) {
            // The array order fixes the element order in the request: search object, then pool,
            // then virtual service info. Swapping pool and vsi would not compile silently only
            // because their types differ at the method signature, not in this array.
            object[] results = this.Invoke("ListAllocatableResources", new object[] {
                        so,
                        pool,
                        vsi});
            // The reply is cast to a plain ResourceDetails array rather than a list wrapper type,
            // unlike the delegatable listing above.
            return ((Minonex.WVH.ResourceDetails[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListAllocatableResources(Minonex.Lib.DataBase.SearchObject so, Minonex.ResourceManager.PoolData pool, Minonex.WVH.VirtualServiceInfo vsi, System.AsyncCallback callback, object asyncState) {
            // Non-blocking form of ListAllocatableResources, sending the same three values in the
            // same order as the synchronous method.
            return this.BeginInvoke("ListAllocatableResources", new object[] {
                        so,
                        pool,
                        vsi}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.WVH.ResourceDetails[] EndListAllocatableResources(System.IAsyncResult asyncResult) {
            // Waits for the asynchronous exchange if needed. Errors from that exchange are thrown
            // here, not from the Begin call.
            object[] results = this.EndInvoke(asyncResult);
            // Casts slot 0 to the ResourceDetails array type declared by the synchronous
            // operation.
            return ((Minonex.WVH.ResourceDetails[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/UndelegateResource", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UndelegateResource(Minonex.ResourceManager.ResourceData rd) {
            // The operation has no return value, so the result array is discarded. Success is
            // known only by no exception being thrown.
            this.Invoke("UndelegateResource", new object[] {
                        rd});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginUndelegateResource(Minonex.ResourceManager.ResourceData rd, System.AsyncCallback callback, object asyncState) {
            // Queues the same one-argument UndelegateResource request. The argument array must
            // still be an array even for a single value.
            return this.BeginInvoke("UndelegateResource", new object[] {
                        rd}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndUndelegateResource(System.IAsyncResult asyncResult) {
            // There is nothing to unpack, but this call is still needed, because a fault from the
            // asynchronous request only surfaces here.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/DelegateResource", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.ResourceManager.ResourceData DelegateResource(Minonex.ResourceManager.ResourceData resource, Minonex.WVH.OUKey ou) {
            // Sends the resource first and the OU key second, matching the parameter order of the
            // operation.
            object[] results = this.Invoke("DelegateResource", new object[] {
                        resource,
                        ou});
            // Returns the ResourceData read from the reply, a freshly deserialized object rather
            // than the resource argument itself.
            return ((Minonex.ResourceManager.ResourceData)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginDelegateResource(Minonex.ResourceManager.ResourceData resource, Minonex.WVH.OUKey ou, System.AsyncCallback callback, object asyncState) {
            // Asynchronous DelegateResource with the same two values. The caller keeps the
            // returned IAsyncResult to pass to EndDelegateResource.
            return this.BeginInvoke("DelegateResource", new object[] {
                        resource,
                        ou}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.ResourceManager.ResourceData EndDelegateResource(System.IAsyncResult asyncResult) {
            // Completes the asynchronous DelegateResource call, blocking until the reply is in or
            // the request fails.
            object[] results = this.EndInvoke(asyncResult);
            // Element 0 is the ResourceData the service sent back.
            return ((Minonex.ResourceManager.ResourceData)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/UpdateResource", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.ResourceManager.ResourceData UpdateResource(Minonex.ResourceManager.ResourceData resource, Minonex.ResourceManager.QuotaData[] quotas) {
            // Sends the resource and its QuotaData array together in one request, so both travel
            // in a single round trip.
            object[] results = this.Invoke("UpdateResource", new object[] {
                        resource,
                        quotas});
            // The updated ResourceData comes from the reply; the resource argument passed in is
            // not changed by this method.
            return ((Minonex.ResourceManager.ResourceData)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginUpdateResource(Minonex.ResourceManager.ResourceData resource, Minonex.ResourceManager.QuotaData[] quotas, System.AsyncCallback callback, object asyncState) {
            // Asynchronous UpdateResource. The quotas array is captured in the argument array and
            // serialized when the request is written.
            return this.BeginInvoke("UpdateResource", new object[] {
                        resource,
                        quotas}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.ResourceManager.ResourceData EndUpdateResource(System.IAsyncResult asyncResult) {
            // Blocks until the asynchronous UpdateResource reply arrives, and throws any error it
            // produced.
            object[] results = this.EndInvoke(asyncResult);
            // Casts slot 0 to ResourceData, the same type the synchronous UpdateResource returns.
            return ((Minonex.ResourceManager.ResourceData)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetResourceAllocations", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.ResourceManager.CapacityDataList GetResourceAllocations(Minonex.Lib.DataBase.SearchObject search, Minonex.ResourceManager.ResourceData resource) {
            // The search object comes first and the resource second. This is the reverse of
            // GetResource below, which takes the resource first.
            object[] results = this.Invoke("GetResourceAllocations", new object[] {
                        search,
                        resource});
            // The reply is read as a CapacityDataList, the list type for allocation data, rather
            // than a resource type.
            return ((Minonex.ResourceManager.CapacityDataList)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetResourceAllocations(Minonex.Lib.DataBase.SearchObject search, Minonex.ResourceManager.ResourceData resource, System.AsyncCallback callback, object asyncState) {
            // Non-blocking GetResourceAllocations, keeping the search-then-resource argument
            // order.
            return this.BeginInvoke("GetResourceAllocations", new object[] {
                        search,
                        resource}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.ResourceManager.CapacityDataList EndGetResourceAllocations(System.IAsyncResult asyncResult) {
            // Finishes the asynchronous allocation query and rethrows any error raised by it.
            object[] results = this.EndInvoke(asyncResult);
            // Element 0 is the CapacityDataList from the reply.
            return ((Minonex.ResourceManager.CapacityDataList)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/UnregisterServer", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UnregisterServer(Minonex.ResourceManager.ResourceData resource) {
            // Like the other void operations, the Invoke result is ignored, and only an exception
            // signals failure.
            this.Invoke("UnregisterServer", new object[] {
                        resource});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginUnregisterServer(Minonex.ResourceManager.ResourceData resource, System.AsyncCallback callback, object asyncState) {
            // Queues UnregisterServer with the single resource argument.
            return this.BeginInvoke("UnregisterServer", new object[] {
                        resource}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndUnregisterServer(System.IAsyncResult asyncResult) {
            // Needed to observe the outcome of the asynchronous UnregisterServer call, since a
            // fault is raised here.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/RegisterServer", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.ResourceManager.ResourceData RegisterServer(Minonex.ResourceManager.ResourceData resourceData, Minonex.WVH.ServiceComponentKey[] serviceComponents, Minonex.Lib.WVH.EDictionary[] configs, Minonex.ResourceManager.QuotaData[] quotas) {
            // Four positional values of different types are sent. Changing their order would
            // still compile but breaks the request, because each is serialized as the parameter in
            // its position.
            object[] results = this.Invoke("RegisterServer", new object[] {
                        resourceData,
                        serviceComponents,
                        configs,
                        quotas});
            // The reply carries the registered ResourceData in slot 0.
            return ((Minonex.ResourceManager.ResourceData)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginRegisterServer(Minonex.ResourceManager.ResourceData resourceData, Minonex.WVH.ServiceComponentKey[] serviceComponents, Minonex.Lib.WVH.EDictionary[] configs, Minonex.ResourceManager.QuotaData[] quotas, System.AsyncCallback callback, object asyncState) {
            // Asynchronous RegisterServer. The four values must appear in the same positions as in
            // the synchronous call, since each is serialized as the parameter in its slot.
            return this.BeginInvoke("RegisterServer", new object[] {
                        resourceData,
                        serviceComponents,
                        configs,
                        quotas}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.ResourceManager.ResourceData EndRegisterServer(System.IAsyncResult asyncResult) {
            // Blocks for the RegisterServer reply and throws any fault raised during the exchange.
            object[] results = this.EndInvoke(asyncResult);
            // Casts slot 0 to the ResourceData returned by RegisterServer.
            return ((Minonex.ResourceManager.ResourceData)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ListResourcesInPool", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.WVH.ResourceDetailsList ListResourcesInPool(Minonex.Lib.DataBase.SearchObject search, Minonex.ResourceManager.PoolData pool, System.Boolean returnServices, System.Boolean returnServiceComponents, System.Boolean returnQuotas) {
            // The three booleans are boxed into the argument array in the order returnServices,
            // returnServiceComponents, returnQuotas. Because they share one type, swapping any two
            // still compiles but sends the wrong flag for each.
            object[] results = this.Invoke("ListResourcesInPool", new object[] {
                        search,
                        pool,
                        returnServices,
                        returnServiceComponents,
                        returnQuotas});
            // The reply is read as a ResourceDetailsList, the same type returned by
            // ListOUResources and ListResources.
            return ((Minonex.WVH.ResourceDetailsList)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListResourcesInPool(Minonex.Lib.DataBase.SearchObject search, Minonex.ResourceManager.PoolData pool, System.Boolean returnServices, System.Boolean returnServiceComponents, System.Boolean returnQuotas, System.AsyncCallback callback, object asyncState) {
            // Non-blocking ListResourcesInPool. The three flags must stay in the same order as in
            // the synchronous method.
            return this.BeginInvoke("ListResourcesInPool", new object[] {
                        search,
                        pool,
                        returnServices,
                        returnServiceComponents,
                        returnQuotas}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.WVH.ResourceDetailsList EndListResourcesInPool(System.IAsyncResult asyncResult) {
            // Completes the asynchronous pool listing, waiting if the reply has not yet arrived.
            object[] results = this.EndInvoke(asyncResult);
            // Element 0 is the ResourceDetailsList from the reply.
            return ((Minonex.WVH.ResourceDetailsList)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ListOUResources", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.WVH.ResourceDetailsList ListOUResources(Minonex.Lib.DataBase.SearchObject search, Minonex.WVH.OUKey ou, System.Boolean returnServices, System.Boolean returnServiceComponents, System.Boolean returnQuotas) {
            // Same shape as ListResourcesInPool, but scoped by an OU key instead of a pool. The
            // three flags follow in the same fixed order.
            object[] results = this.Invoke("ListOUResources", new object[] {
                        search,
                        ou,
                        returnServices,
                        returnServiceComponents,
                        returnQuotas});
            // Casts slot 0 to ResourceDetailsList.
            return ((Minonex.WVH.ResourceDetailsList)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListOUResources(Minonex.Lib.DataBase.SearchObject search, Minonex.WVH.OUKey ou, System.Boolean returnServices, System.Boolean returnServiceComponents, System.Boolean returnQuotas, System.AsyncCallback callback, object asyncState) {
            // Asynchronous ListOUResources. The argument order must match the synchronous call
            // exactly.
            return this.BeginInvoke("ListOUResources", new object[] {
                        search,
                        ou,
                        returnServices,
                        returnServiceComponents,
                        returnQuotas}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.WVH.ResourceDetailsList EndListOUResources(System.IAsyncResult asyncResult) {
            // Waits for the asynchronous OU listing and rethrows any error from it.
            object[] results = this.EndInvoke(asyncResult);
            // Unpacks slot 0 as a ResourceDetailsList.
            return ((Minonex.WVH.ResourceDetailsList)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ListResources", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.WVH.ResourceDetailsList ListResources(Minonex.Lib.DataBase.SearchObject search, System.Boolean returnServices, System.Boolean returnServiceComponents, System.Boolean returnQuotas) {
            // Takes only the search object and the three flags, with no pool or OU to narrow the
            // listing.
            object[] results = this.Invoke("ListResources", new object[] {
                        search,
                        returnServices,
                        returnServiceComponents,
                        returnQuotas});
            // The reply is a ResourceDetailsList, matching the two scoped listings above.
            return ((Minonex.WVH.ResourceDetailsList)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListResources(Minonex.Lib.DataBase.SearchObject search, System.Boolean returnServices, System.Boolean returnServiceComponents, System.Boolean returnQuotas, System.AsyncCallback callback, object asyncState) {
            // Non-blocking ListResources. The flag order is the same as in the other listing
            // operations.
            return this.BeginInvoke("ListResources", new object[] {
                        search,
                        returnServices,
                        returnServiceComponents,
                        returnQuotas}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.WVH.ResourceDetailsList EndListResources(System.IAsyncResult asyncResult) {
            // Completes the asynchronous ListResources call and throws any error it produced.
            object[] results = this.EndInvoke(asyncResult);
            // Element 0 is the ResourceDetailsList.
            return ((Minonex.WVH.ResourceDetailsList)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetResource", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.WVH.ResourceDetails GetResource(Minonex.ResourceManager.ResourceData resource, System.Boolean getQuotas) {
            // Sends the resource followed by the getQuotas flag, boxed as an object in the
            // argument array.
            object[] results = this.Invoke("GetResource", new object[] {
                        resource,
                        getQuotas});
            // Returns a single ResourceDetails, not a list, cast from slot 0.
            return ((Minonex.WVH.ResourceDetails)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetResource(Minonex.ResourceManager.ResourceData resource, System.Boolean getQuotas, System.AsyncCallback callback, object asyncState) {
            // Asynchronous GetResource with the same resource and flag order.
            return this.BeginInvoke("GetResource", new object[] {
                        resource,
                        getQuotas}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.WVH.ResourceDetails EndGetResource(System.IAsyncResult asyncResult) {
            // Blocks until the asynchronous GetResource reply arrives.
            object[] results = this.EndInvoke(asyncResult);
            // Casts slot 0 to ResourceDetails.
            return ((Minonex.WVH.ResourceDetails)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/DeletePool", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeletePool(Minonex.ResourceManager.PoolData pool) {
            // Void operation: the result array is dropped, and a failure shows up only as an
            // exception.
            this.Invoke("DeletePool", new object[] {
                        pool});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginDeletePool(Minonex.ResourceManager.PoolData pool, System.AsyncCallback callback, object asyncState) {
            // Queues the single-argument DeletePool request.
            return this.BeginInvoke("DeletePool", new object[] {
                        pool}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndDeletePool(System.IAsyncResult asyncResult) {
            // Must be called to learn whether the asynchronous DeletePool call failed, since any
            // fault is thrown here.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/UpdatePool", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.ResourceManager.PoolData UpdatePool(Minonex.ResourceManager.PoolData pool) {
            // Sends the pool as the only argument.
            object[] results = this.Invoke("UpdatePool", new object[] {
                        pool});
            // Returns the PoolData deserialized from the reply, a separate object from the pool
            // argument.
            return ((Minonex.ResourceManager.PoolData)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginUpdatePool(Minonex.ResourceManager.PoolData pool, System.AsyncCallback callback, object asyncState) {
            // Non-blocking UpdatePool with the same single argument.
            return this.BeginInvoke("UpdatePool", new object[] {
                        pool}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.ResourceManager.PoolData EndUpdatePool(System.IAsyncResult asyncResult) {
            // Completes the asynchronous UpdatePool call, waiting if needed.
            object[] results = this.EndInvoke(asyncResult);
            // Element 0 is the PoolData from the reply.
            return ((Minonex.ResourceManager.PoolData)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/AddPool", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.ResourceManager.PoolData AddPool(Minonex.ResourceManager.PoolData pool) {
            // Same single-PoolData request shape as UpdatePool and GetPool; only the operation
            // name differs.
            object[] results = this.Invoke("AddPool", new object[] {
                        pool});
            // The PoolData sent back by the service is cast from slot 0 and returned.
            return ((Minonex.ResourceManager.PoolData)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginAddPool(Minonex.ResourceManager.PoolData pool, System.AsyncCallback callback, object asyncState) {
            // Asynchronous AddPool. The caller must keep the IAsyncResult for EndAddPool.
            return this.BeginInvoke("AddPool", new object[] {
                        pool}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.ResourceManager.PoolData EndAddPool(System.IAsyncResult asyncResult) {
            // Blocks for the AddPool reply and throws any error raised by the exchange.
            object[] results = this.EndInvoke(asyncResult);
            // Casts slot 0 to PoolData.
            return ((Minonex.ResourceManager.PoolData)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetPoolCapacity", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.WVH.ResellerServiceInfo[] GetPoolCapacity(Minonex.ResourceManager.PoolData pool) {
            // Queries with a pool alone; the answer comes back as per-service information rather
            // than pool data.
            object[] results = this.Invoke("GetPoolCapacity", new object[] {
                        pool});
            // The reply is cast to a ResellerServiceInfo array, the same type returned by
            // GetResellerCapacity.
            return ((Minonex.WVH.ResellerServiceInfo[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetPoolCapacity(Minonex.ResourceManager.PoolData pool, System.AsyncCallback callback, object asyncState) {
            // Non-blocking GetPoolCapacity with the single pool argument.
            return this.BeginInvoke("GetPoolCapacity", new object[] {
                        pool}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.WVH.ResellerServiceInfo[] EndGetPoolCapacity(System.IAsyncResult asyncResult) {
            // Completes the asynchronous capacity query and rethrows any error from it.
            object[] results = this.EndInvoke(asyncResult);
            // Element 0 is the ResellerServiceInfo array.
            return ((Minonex.WVH.ResellerServiceInfo[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ListPools", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.ResourceManager.PoolDataList ListPools(Minonex.Lib.DataBase.SearchObject search) {
            // The search object is the only argument, so the listing is shaped by it alone.
            object[] results = this.Invoke("ListPools", new object[] {
                        search});
            // The reply is read as a PoolDataList, a list wrapper rather than a plain array.
            return ((Minonex.ResourceManager.PoolDataList)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListPools(Minonex.Lib.DataBase.SearchObject search, System.AsyncCallback callback, object asyncState) {
            // Asynchronous ListPools with the search object.
            return this.BeginInvoke("ListPools", new object[] {
                        search}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.ResourceManager.PoolDataList EndListPools(System.IAsyncResult asyncResult) {
            // Waits for the asynchronous ListPools reply if it is still pending.
            object[] results = this.EndInvoke(asyncResult);
            // Casts slot 0 to PoolDataList.
            return ((Minonex.ResourceManager.PoolDataList)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetPool", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.ResourceManager.PoolData GetPool(Minonex.ResourceManager.PoolData pool) {
            // Takes a PoolData as input and returns a PoolData, so the argument serves as the
            // lookup value for the request.
            object[] results = this.Invoke("GetPool", new object[] {
                        pool});
            // The returned PoolData is built from the reply, not the object that was passed in.
            return ((Minonex.ResourceManager.PoolData)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetPool(Minonex.ResourceManager.PoolData pool, System.AsyncCallback callback, object asyncState) {
            // Non-blocking GetPool with the same argument.
            return this.BeginInvoke("GetPool", new object[] {
                        pool}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.ResourceManager.PoolData EndGetPool(System.IAsyncResult asyncResult) {
            // Completes the asynchronous GetPool call and rethrows any fault.
            object[] results = this.EndInvoke(asyncResult);
            // Element 0 is the PoolData from the reply.
            return ((Minonex.ResourceManager.PoolData)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetResellerUsageSummary", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.Lib.WVH.EDictionary GetResellerUsageSummary(Minonex.WVH.OUKey oukey) {
            // Sends only the OU key as the request argument.
            object[] results = this.Invoke("GetResellerUsageSummary", new object[] {
                        oukey});
            // The reply is cast to an EDictionary, the same type used for the configs argument of
            // RegisterServer.
            return ((Minonex.Lib.WVH.EDictionary)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetResellerUsageSummary(Minonex.WVH.OUKey oukey, System.AsyncCallback callback, object asyncState) {
            // Asynchronous GetResellerUsageSummary with the OU key as its only argument.
            return this.BeginInvoke("GetResellerUsageSummary", new object[] {
                        oukey}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.Lib.WVH.EDictionary EndGetResellerUsageSummary(System.IAsyncResult asyncResult) {
            // Blocks until the summary reply arrives and throws any error from the exchange.
            object[] results = this.EndInvoke(asyncResult);
            // Casts slot 0 to EDictionary.
            return ((Minonex.Lib.WVH.EDictionary)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetSiteCapacity", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.WVH.CapacityDetails[] GetSiteCapacity(Minonex.WVH.OUKey ou, Minonex.ResourceManager.PoolData srcPool) {
            // Sends the OU key first and the source pool second. GetResellerCapacity below uses
            // the same order.
            object[] results = this.Invoke("GetSiteCapacity", new object[] {
                        ou,
                        srcPool});
            // The reply is cast to a CapacityDetails array.
            return ((Minonex.WVH.CapacityDetails[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetSiteCapacity(Minonex.WVH.OUKey ou, Minonex.ResourceManager.PoolData srcPool, System.AsyncCallback callback, object asyncState) {
            // Non-blocking GetSiteCapacity, keeping the OU-then-pool argument order.
            return this.BeginInvoke("GetSiteCapacity", new object[] {
                        ou,
                        srcPool}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.WVH.CapacityDetails[] EndGetSiteCapacity(System.IAsyncResult asyncResult) {
            // Completes the asynchronous site capacity query and rethrows any error from it.
            object[] results = this.EndInvoke(asyncResult);
            // Element 0 is the CapacityDetails array.
            return ((Minonex.WVH.CapacityDetails[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetResellerCapacity", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.WVH.ResellerServiceInfo[] GetResellerCapacity(Minonex.WVH.OUKey ou, Minonex.ResourceManager.PoolData srcPool) {
            // Same OU-then-pool arguments as GetSiteCapacity, but the reply is read as
            // ResellerServiceInfo entries instead.
            object[] results = this.Invoke("GetResellerCapacity", new object[] {
                        ou,
                        srcPool});
            // Casts slot 0 to a ResellerServiceInfo array, matching GetPoolCapacity's return type.
            return ((Minonex.WVH.ResellerServiceInfo[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetResellerCapacity(Minonex.WVH.OUKey ou, Minonex.ResourceManager.PoolData srcPool, System.AsyncCallback callback, object asyncState) {
            // Asynchronous GetResellerCapacity. The operation name string must match the
            // synchronous method so its SOAP attributes and header are applied.
            return this.BeginInvoke("GetResellerCapacity", new object[] {
                        ou,
                        srcPool}, callback, asyncState);
        }
    }
}
