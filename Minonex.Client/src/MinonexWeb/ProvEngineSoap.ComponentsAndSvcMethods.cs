namespace Minonex.Client.MinonexWeb {
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Web.Services;
    
    
    /// <remarks/>
    public partial class ProvEngineSoap : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public Minonex.WVH.ResellerServiceInfo[] EndGetResellerCapacity(System.IAsyncResult asyncResult) {
            // EndInvoke blocks until the request started by the matching Begin call has completed,
            // then returns the deserialized outputs or rethrows the SOAP fault or transport error
            // that call produced.
            object[] results = this.EndInvoke(asyncResult);
            // Element 0 of the output array is the operation's return value; a nil or absent
            // result arrives as null, so callers should check before enumerating the array.
            return ((Minonex.WVH.ResellerServiceInfo[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ListQuotaTypes", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.ResourceManager.QuotaTypeData[] ListQuotaTypes(Minonex.Lib.DataBase.SearchObject search) {
            // Invoke finds the serialization metadata and header binding by this name string, so
            // it must equal the name of the attributed method; the single search object becomes
            // the only child of the wrapped request element.
            object[] results = this.Invoke("ListQuotaTypes", new object[] {
                        search});
            // The cast succeeds only when the serializer produced a QuotaTypeData array, which it
            // does from the return type declared on this method; a nil response passes through as
            // null.
            return ((Minonex.ResourceManager.QuotaTypeData[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListQuotaTypes(Minonex.Lib.DataBase.SearchObject search, System.AsyncCallback callback, object asyncState) {
            // Passing the same operation name lets the asynchronous request reuse the metadata and
            // AuthInfoHeaderValue header declared on ListQuotaTypes; the call returns at once,
            // callback runs when the response arrives, and asyncState comes back unchanged through
            // IAsyncResult.AsyncState.
            return this.BeginInvoke("ListQuotaTypes", new object[] {
                        search}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.ResourceManager.QuotaTypeData[] EndListQuotaTypes(System.IAsyncResult asyncResult) {
            // The IAsyncResult must be the one returned by BeginListQuotaTypes on this same
            // instance; a failure of the remote call is thrown here rather than from the Begin
            // method.
            object[] results = this.EndInvoke(asyncResult);
            // Same result handling as the synchronous form: first output element, cast to the
            // quota type array, null if the service returned nothing.
            return ((Minonex.ResourceManager.QuotaTypeData[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/InvokeSvcMethodOnVirtualServiceComponentUser", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public object InvokeSvcMethodOnVirtualServiceComponentUser(Minonex.WVH.VirtualServiceComponentUserKey vscuKey, string method, object[] args) {
            // The key, the method name and the argument array go out as three child elements in
            // this order; every element of args must be a type the XML serializer can write, or
            // serialization fails and the call throws. For example, args of {1, "x"} are written
            // as an int element and a string element, each tagged with its xsi:type.
            object[] results = this.Invoke("InvokeSvcMethodOnVirtualServiceComponentUser", new object[] {
                        vscuKey,
                        method,
                        args});
            // The declared return type is object, so its runtime type is whatever the serializer
            // could map from the response; callers must test or cast it themselves rather than
            // assume one type.
            return ((object)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginInvokeSvcMethodOnVirtualServiceComponentUser(Minonex.WVH.VirtualServiceComponentUserKey vscuKey, string method, object[] args, System.AsyncCallback callback, object asyncState) {
            // Same three-element layout as the synchronous call; the callback may run on a
            // different thread than the one that called Begin, so it should not touch thread-bound
            // state directly.
            return this.BeginInvoke("InvokeSvcMethodOnVirtualServiceComponentUser", new object[] {
                        vscuKey,
                        method,
                        args}, callback, asyncState);
        }
        
        /// <remarks/>
        public object EndInvokeSvcMethodOnVirtualServiceComponentUser(System.IAsyncResult asyncResult) {
            // Any fault raised by the remote service method is rethrown here, typically as a
            // SoapException, not when the call was started.
            object[] results = this.EndInvoke(asyncResult);
            // The untyped result is handed back as is; a void service method or a nil response
            // both come back as null.
            return ((object)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/InvokeSvcMethodOnVirtualService", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public object InvokeSvcMethodOnVirtualService(Minonex.WVH.VirtualServiceKey vsKey, string method, object[] args) {
            // The request layout matches the component-user variant, except that the first element
            // is a virtual service key, named vsKey on the wire after the parameter.
            object[] results = this.Invoke("InvokeSvcMethodOnVirtualService", new object[] {
                        vsKey,
                        method,
                        args});
            // As with the other untyped invocations, callers must check the runtime type of this
            // value before using it.
            return ((object)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginInvokeSvcMethodOnVirtualService(Minonex.WVH.VirtualServiceKey vsKey, string method, object[] args, System.AsyncCallback callback, object asyncState) {
            // The argument array is held by the request until it is written, so its contents
            // should not be changed before the call completes.
            return this.BeginInvoke("InvokeSvcMethodOnVirtualService", new object[] {
                        vsKey,
                        method,
                        args}, callback, asyncState);
        }
        
        /// <remarks/>
        public object EndInvokeSvcMethodOnVirtualService(System.IAsyncResult asyncResult) {
            // Completes the asynchronous call and surfaces any error it raised.
            object[] results = this.EndInvoke(asyncResult);
            return ((object)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/InvokeSvcMethodOnServiceComponent", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public object InvokeSvcMethodOnServiceComponent(Minonex.WVH.ServiceComponentKey scKey, string method, object[] args) {
            // Unlike InvokeSvcMethodOnServer, no resource is sent here: the request carries only
            // the component key, the method name and the argument array.
            object[] results = this.Invoke("InvokeSvcMethodOnServiceComponent", new object[] {
                        scKey,
                        method,
                        args});
            // The returned object is untyped; a null result and a void remote method look the same
            // to the caller.
            return ((object)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginInvokeSvcMethodOnServiceComponent(Minonex.WVH.ServiceComponentKey scKey, string method, object[] args, System.AsyncCallback callback, object asyncState) {
            // The operation name string ties this request to the metadata of
            // InvokeSvcMethodOnServiceComponent, including its header binding.
            return this.BeginInvoke("InvokeSvcMethodOnServiceComponent", new object[] {
                        scKey,
                        method,
                        args}, callback, asyncState);
        }
        
        /// <remarks/>
        public object EndInvokeSvcMethodOnServiceComponent(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((object)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/InvokeSvcMethodOnSite", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public object InvokeSvcMethodOnSite(Minonex.WVH.VirtualServiceComponentKey vsc, string method, object[] args) {
            // With the wrapped style, each child element takes its name from the parameter, so the
            // key is sent as vsc; renaming a parameter here changes the XML the service receives.
            object[] results = this.Invoke("InvokeSvcMethodOnSite", new object[] {
                        vsc,
                        method,
                        args});
            // Untyped result, handled the same way as the other service-method invocations.
            return ((object)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginInvokeSvcMethodOnSite(Minonex.WVH.VirtualServiceComponentKey vsc, string method, object[] args, System.AsyncCallback callback, object asyncState) {
            // Carries the same three values as InvokeSvcMethodOnSite; completion and errors are
            // reported through EndInvokeSvcMethodOnSite.
            return this.BeginInvoke("InvokeSvcMethodOnSite", new object[] {
                        vsc,
                        method,
                        args}, callback, asyncState);
        }
        
        /// <remarks/>
        public object EndInvokeSvcMethodOnSite(System.IAsyncResult asyncResult) {
            // Rethrows any fault from the asynchronous site invocation.
            object[] results = this.EndInvoke(asyncResult);
            return ((object)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/InvokeSvcMethodOnServer", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public object InvokeSvcMethodOnServer(Minonex.ResourceManager.ResourceData resource, Minonex.WVH.ServiceComponentKey scKey, string method, object[] args) {
            // Four child elements in the fixed order resource, scKey, method, args; swapping two
            // arguments of the same type at the call site would not be caught by the compiler.
            object[] results = this.Invoke("InvokeSvcMethodOnServer", new object[] {
                        resource,
                        scKey,
                        method,
                        args});
            // The result is untyped, as in the other service-method invocations.
            return ((object)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginInvokeSvcMethodOnServer(Minonex.ResourceManager.ResourceData resource, Minonex.WVH.ServiceComponentKey scKey, string method, object[] args, System.AsyncCallback callback, object asyncState) {
            // The resource object is written as part of the request, so it should stay unchanged
            // until EndInvokeSvcMethodOnServer returns.
            return this.BeginInvoke("InvokeSvcMethodOnServer", new object[] {
                        resource,
                        scKey,
                        method,
                        args}, callback, asyncState);
        }
        
        /// <remarks/>
        public object EndInvokeSvcMethodOnServer(System.IAsyncResult asyncResult) {
            // Blocks until the server-targeted invocation finishes or throws its fault.
            object[] results = this.EndInvoke(asyncResult);
            return ((object)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ResumeVirtualService", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ResumeVirtualService(Minonex.WVH.VirtualServiceKey vskey) {
            // The output array is ignored because the operation returns nothing; success is
            // signalled only by returning without an exception, and a SOAP fault surfaces as
            // SoapException.
            this.Invoke("ResumeVirtualService", new object[] {
                        vskey});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginResumeVirtualService(Minonex.WVH.VirtualServiceKey vskey, System.AsyncCallback callback, object asyncState) {
            // Starts the resume without waiting; only EndResumeVirtualService reveals whether it
            // succeeded.
            return this.BeginInvoke("ResumeVirtualService", new object[] {
                        vskey}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndResumeVirtualService(System.IAsyncResult asyncResult) {
            // EndInvoke is still required for a void operation, because it is the only point where
            // a failure of the asynchronous resume is reported.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/SuspendVirtualService", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SuspendVirtualService(Minonex.WVH.VirtualServiceKey vskey) {
            // Same request shape as the resume call, a single key element; only the operation name
            // string tells the two actions apart.
            this.Invoke("SuspendVirtualService", new object[] {
                        vskey});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSuspendVirtualService(Minonex.WVH.VirtualServiceKey vskey, System.AsyncCallback callback, object asyncState) {
            // The operation name must stay exactly SuspendVirtualService so the async request uses
            // the suspend metadata rather than the resume one.
            return this.BeginInvoke("SuspendVirtualService", new object[] {
                        vskey}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndSuspendVirtualService(System.IAsyncResult asyncResult) {
            // Surfaces any error from the asynchronous suspend.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/MoveVirtualService", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void MoveVirtualService(Minonex.WVH.VirtualServiceKey vskey, int resourceId) {
            // The target is an int written as a plain element beside the key, with no client-side
            // check of its value.
            this.Invoke("MoveVirtualService", new object[] {
                        vskey,
                        resourceId});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginMoveVirtualService(Minonex.WVH.VirtualServiceKey vskey, int resourceId, System.AsyncCallback callback, object asyncState) {
            // Same two-element layout as the synchronous move; the move has finished only once
            // EndMoveVirtualService returns without throwing.
            return this.BeginInvoke("MoveVirtualService", new object[] {
                        vskey,
                        resourceId}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndMoveVirtualService(System.IAsyncResult asyncResult) {
            // A failed asynchronous move is thrown here.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/SetVirtualServiceComponent", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetVirtualServiceComponent(Minonex.WVH.VirtualServiceComponentKey vscKey, Minonex.Lib.WVH.EDictionary config) {
            // The configuration object is serialized as a whole next to the key; changes made to
            // it after Invoke returns do not reach the service.
            this.Invoke("SetVirtualServiceComponent", new object[] {
                        vscKey,
                        config});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSetVirtualServiceComponent(Minonex.WVH.VirtualServiceComponentKey vscKey, Minonex.Lib.WVH.EDictionary config, System.AsyncCallback callback, object asyncState) {
            // The request may be written after BeginInvoke returns, so config should not be
            // modified until the matching End call completes.
            return this.BeginInvoke("SetVirtualServiceComponent", new object[] {
                        vscKey,
                        config}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndSetVirtualServiceComponent(System.IAsyncResult asyncResult) {
            // Reports any error from the asynchronous configuration write.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetVirtualServiceComponent", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.WVH.VirtualServiceComponentData GetVirtualServiceComponent(Minonex.WVH.VirtualServiceComponentKey vscKey) {
            // A single key element is sent; the response carries one component data object.
            object[] results = this.Invoke("GetVirtualServiceComponent", new object[] {
                        vscKey});
            // The cast yields null if the service returned a nil element, so callers should check
            // before reading fields.
            return ((Minonex.WVH.VirtualServiceComponentData)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetVirtualServiceComponent(Minonex.WVH.VirtualServiceComponentKey vscKey, System.AsyncCallback callback, object asyncState) {
            // Asynchronous counterpart sending the same single key element.
            return this.BeginInvoke("GetVirtualServiceComponent", new object[] {
                        vscKey}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.WVH.VirtualServiceComponentData EndGetVirtualServiceComponent(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            // Same cast and null handling as the synchronous GetVirtualServiceComponent.
            return ((Minonex.WVH.VirtualServiceComponentData)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ResumeVirtualServiceComponent", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ResumeVirtualServiceComponent(Minonex.WVH.VirtualServiceComponentKey vscompkey) {
            // Resumes one component rather than a whole virtual service: the key type and the
            // operation name both differ from ResumeVirtualService.
            this.Invoke("ResumeVirtualServiceComponent", new object[] {
                        vscompkey});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginResumeVirtualServiceComponent(Minonex.WVH.VirtualServiceComponentKey vscompkey, System.AsyncCallback callback, object asyncState) {
            // The request is routed by the operation name string, so it must match
            // ResumeVirtualServiceComponent exactly.
            return this.BeginInvoke("ResumeVirtualServiceComponent", new object[] {
                        vscompkey}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndResumeVirtualServiceComponent(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/SuspendVirtualServiceComponent", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SuspendVirtualServiceComponent(Minonex.WVH.VirtualServiceComponentKey vscompkey) {
            // Suspend counterpart with the identical single-key request; the operation name alone
            // selects the action.
            this.Invoke("SuspendVirtualServiceComponent", new object[] {
                        vscompkey});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSuspendVirtualServiceComponent(Minonex.WVH.VirtualServiceComponentKey vscompkey, System.AsyncCallback callback, object asyncState) {
            // Any failure is reported only when EndSuspendVirtualServiceComponent is called.
            return this.BeginInvoke("SuspendVirtualServiceComponent", new object[] {
                        vscompkey}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndSuspendVirtualServiceComponent(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/SetServiceComponentInstance", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetServiceComponentInstance(Minonex.ResourceManager.ResourceData resource, Minonex.WVH.ServiceComponentKey scKey, Minonex.Lib.WVH.EDictionary config) {
            // Set and Add send resource, scKey and config in the same order; only the operation
            // name differs, so mixing up the two names would change the server action without a
            // compile error.
            this.Invoke("SetServiceComponentInstance", new object[] {
                        resource,
                        scKey,
                        config});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSetServiceComponentInstance(Minonex.ResourceManager.ResourceData resource, Minonex.WVH.ServiceComponentKey scKey, Minonex.Lib.WVH.EDictionary config, System.AsyncCallback callback, object asyncState) {
            // The three objects are kept by the request until it is sent, so they should not be
            // changed before the End call.
            return this.BeginInvoke("SetServiceComponentInstance", new object[] {
                        resource,
                        scKey,
                        config}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndSetServiceComponentInstance(System.IAsyncResult asyncResult) {
            // Rethrows any error from the asynchronous instance configuration write.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetServiceComponentInstance", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.WVH.ServiceComponentInstanceData GetServiceComponentInstance(Minonex.ResourceManager.ResourceData resource, Minonex.WVH.ServiceComponentKey scKey) {
            // Both the resource and the component key are needed to address one instance; they are
            // written as two child elements in that order.
            object[] results = this.Invoke("GetServiceComponentInstance", new object[] {
                        resource,
                        scKey});
            // A nil response becomes null here rather than an empty data object.
            return ((Minonex.WVH.ServiceComponentInstanceData)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetServiceComponentInstance(Minonex.ResourceManager.ResourceData resource, Minonex.WVH.ServiceComponentKey scKey, System.AsyncCallback callback, object asyncState) {
            // Sends the same resource and key elements as the synchronous lookup.
            return this.BeginInvoke("GetServiceComponentInstance", new object[] {
                        resource,
                        scKey}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.WVH.ServiceComponentInstanceData EndGetServiceComponentInstance(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            // Same cast as GetServiceComponentInstance; callers must handle null.
            return ((Minonex.WVH.ServiceComponentInstanceData)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/RestartServiceComponentInstance", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void RestartServiceComponentInstance(Minonex.ResourceManager.ResourceData resource, Minonex.WVH.ServiceComponentKey scKey) {
            // Restart, Stop and Start send identical two-element requests; the service tells them
            // apart only by this operation name string.
            this.Invoke("RestartServiceComponentInstance", new object[] {
                        resource,
                        scKey});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginRestartServiceComponentInstance(Minonex.ResourceManager.ResourceData resource, Minonex.WVH.ServiceComponentKey scKey, System.AsyncCallback callback, object asyncState) {
            // Returns immediately; whether the restart succeeded is known only after
            // EndRestartServiceComponentInstance.
            return this.BeginInvoke("RestartServiceComponentInstance", new object[] {
                        resource,
                        scKey}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndRestartServiceComponentInstance(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/StopServiceComponentInstance", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void StopServiceComponentInstance(Minonex.ResourceManager.ResourceData resource, Minonex.WVH.ServiceComponentKey scKey) {
            // Same resource and key pair as Restart and Start, under the Stop operation name.
            this.Invoke("StopServiceComponentInstance", new object[] {
                        resource,
                        scKey});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginStopServiceComponentInstance(Minonex.ResourceManager.ResourceData resource, Minonex.WVH.ServiceComponentKey scKey, System.AsyncCallback callback, object asyncState) {
            // Asynchronous stop, completed and checked through EndStopServiceComponentInstance.
            return this.BeginInvoke("StopServiceComponentInstance", new object[] {
                        resource,
                        scKey}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndStopServiceComponentInstance(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/StartServiceComponentInstance", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void StartServiceComponentInstance(Minonex.ResourceManager.ResourceData resource, Minonex.WVH.ServiceComponentKey scKey) {
            // Same two-element request as Stop and Restart, under the Start operation name.
            this.Invoke("StartServiceComponentInstance", new object[] {
                        resource,
                        scKey});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginStartServiceComponentInstance(Minonex.ResourceManager.ResourceData resource, Minonex.WVH.ServiceComponentKey scKey, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("StartServiceComponentInstance", new object[] {
                        resource,
                        scKey}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndStartServiceComponentInstance(System.IAsyncResult asyncResult) {
            // Rethrows any error from the asynchronous start.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetServiceComponentInstanceList", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.WVH.ServiceComponentInstanceData[] GetServiceComponentInstanceList(Minonex.ResourceManager.ResourceData resource) {
            // Only the resource is sent, so the list covers the instances the service associates
            // with that resource.
            object[] results = this.Invoke("GetServiceComponentInstanceList", new object[] {
                        resource});
            // An omitted array element deserializes as null while an empty one gives a zero-length
            // array, so callers should handle both before iterating.
            return ((Minonex.WVH.ServiceComponentInstanceData[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetServiceComponentInstanceList(Minonex.ResourceManager.ResourceData resource, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetServiceComponentInstanceList", new object[] {
                        resource}, callback, asyncState);
        }
        
        /// <remarks/>
        public Minonex.WVH.ServiceComponentInstanceData[] EndGetServiceComponentInstanceList(System.IAsyncResult asyncResult) {
            // Completes the asynchronous list request and rethrows any fault it raised.
            object[] results = this.EndInvoke(asyncResult);
            // Same null versus empty handling as the synchronous list call.
            return ((Minonex.WVH.ServiceComponentInstanceData[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/AddServiceComponentInstance", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AddServiceComponentInstance(Minonex.ResourceManager.ResourceData resource, Minonex.WVH.ServiceComponentKey scKey, Minonex.Lib.WVH.EDictionary config) {
            // Same three-element layout as SetServiceComponentInstance; the operation name is the
            // only difference on the wire.
            this.Invoke("AddServiceComponentInstance", new object[] {
                        resource,
                        scKey,
                        config});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginAddServiceComponentInstance(Minonex.ResourceManager.ResourceData resource, Minonex.WVH.ServiceComponentKey scKey, Minonex.Lib.WVH.EDictionary config, System.AsyncCallback callback, object asyncState) {
            // The config object should stay unchanged until EndAddServiceComponentInstance
            // returns, because the request may still be written after this call returns.
            return this.BeginInvoke("AddServiceComponentInstance", new object[] {
                        resource,
                        scKey,
                        config}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndAddServiceComponentInstance(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/SetServiceComponentConfig", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetServiceComponentConfig(Minonex.WVH.ServiceComponentKey serviceComponent, Minonex.Lib.WVH.EDictionary config) {
            // Unlike the instance-level setters, no resource is sent, so this configuration is
            // addressed by the component key alone.
            this.Invoke("SetServiceComponentConfig", new object[] {
                        serviceComponent,
                        config});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSetServiceComponentConfig(Minonex.WVH.ServiceComponentKey serviceComponent, Minonex.Lib.WVH.EDictionary config, System.AsyncCallback callback, object asyncState) {
            // Same two elements as the synchronous call, in the same order.
            return this.BeginInvoke("SetServiceComponentConfig", new object[] {
                        serviceComponent,
                        config}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndSetServiceComponentConfig(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetServiceInfoList", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.WVH.ServiceInfo[] GetServiceInfoList() {
            // An empty argument array matches an operation with no parameters; the wrapped request
            // element is then empty, but the AuthInfoHeaderValue header is still attached.
            object[] results = this.Invoke("GetServiceInfoList", new object[0]);
            // The result is cast to a ServiceInfo array and may be null if the service omitted it.
            return ((Minonex.WVH.ServiceInfo[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetServiceInfoList(System.AsyncCallback callback, object asyncState) {
            // Asynchronous form with no arguments; the outcome and the array are obtained by
            // passing the returned IAsyncResult to EndInvoke.
            return this.BeginInvoke("GetServiceInfoList", new object[0], callback, asyncState);
        }
    }
}
