/*
 * Client-side proxy calls to a remote SOAP provisioning service that manages services, user and
 * site templates, and users. Most operations come in three forms: a blocking method, a Begin
 * method that starts the call, and an End method that finishes it. The blocking methods pass an
 * operation name and an argument array to the inherited Invoke, which reads that named method's
 * attributes to build a document/literal wrapped request, sends the AuthInfoHeaderValue member as
 * a SOAP header, and returns the decoded response parts. The Begin methods reuse the same name
 * with BeginInvoke, so their wire format comes from the blocking method's attributes, while the
 * End methods hand the handle to EndInvoke. Every call shares the proxy instance's endpoint,
 * header value and connection settings inherited from SoapHttpClientProtocol.
 */
namespace Minonex.Client.MinonexWeb {
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    using System.ComponentModel;

    public partial class ProvEngineSoap : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Finishes an asynchronous GetServiceInfoList call. EndInvoke waits for the response if it
        /// has not yet arrived, rethrows any SOAP fault or transport error raised during the call,
        /// and returns the decoded response parts.
        /// </summary>
        public global::Minonex.WVH.ServiceInfo[] EndGetServiceInfoList(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            // Element 0 of the results holds the operation's return value; the cast to a
            // ServiceInfo array matches the return type declared on the blocking method whose name
            // started the call.
            return ((global::Minonex.WVH.ServiceInfo[])(results[0]));
        }
        
        /// <summary>
        /// The action string is sent as the SOAPAction HTTP header. The two namespaces qualify the
        /// request and response wrapper elements. Literal use with Wrapped style puts each argument
        /// as a child element of one element named after the operation, so the server sees service
        /// and config as two children of a SetServiceConfig element.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/SetServiceConfig", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        public void SetServiceConfig(global::Minonex.WVH.ServiceKey service, global::Minonex.Lib.WVH.EDictionary config) {
            // The array order must follow this method's parameter order, because Invoke pairs
            // array entries with the reflected parameters by position. Swapping service and config
            // would try to serialize each value under the other's element and type, and the call
            // would fail.
            object[] results = this.Invoke("SetServiceConfig", new object[] {
                        service,
                        config});
        }
        
        /// <summary>
        /// Starts SetServiceConfig without blocking. BeginInvoke finds SetServiceConfig on this
        /// class by name, so the SOAP action, namespaces and auth header all come from the blocking
        /// method's attributes. Renaming that method without changing this string breaks the
        /// asynchronous call.
        /// </summary>
        public System.IAsyncResult BeginSetServiceConfig(global::Minonex.WVH.ServiceKey service, global::Minonex.Lib.WVH.EDictionary config, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SetServiceConfig", new object[] {
                        service,
                        config}, callback, asyncState);
        }
        
        /// <summary>
        /// Takes the IAsyncResult returned by BeginSetServiceConfig on this same proxy. Because the
        /// operation returns nothing, this call is the only place a fault from the request
        /// surfaces, so skipping it silently drops errors.
        /// </summary>
        public void EndSetServiceConfig(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Same wrapped literal binding as the other operations; only the action string and wrapper
        /// element name differ, and those decide which server operation runs.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/SuspendService", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        public void SuspendService(global::Minonex.WVH.ServiceKey service) {
            // Sends one ServiceKey inside a SuspendService element. No value comes back, so
            // success means only that Invoke returned without throwing.
            object[] results = this.Invoke("SuspendService", new object[] {
                        service});
        }
        
        /// <summary>
        /// The callback runs when the response arrives or the call fails, and asyncState is handed
        /// back through the IAsyncResult's AsyncState so the caller can tell concurrent calls
        /// apart.
        /// </summary>
        public System.IAsyncResult BeginSuspendService(global::Minonex.WVH.ServiceKey service, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SuspendService", new object[] {
                        service}, callback, asyncState);
        }
        
        /// <summary>
        /// Rethrows any fault from the suspend request. It must receive the handle from
        /// BeginSuspendService, not one from a different operation.
        /// </summary>
        public void EndSuspendService(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ResumeService", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        public void ResumeService(global::Minonex.WVH.ServiceKey service) {
            // Same argument shape as SuspendService: a single ServiceKey. Only the operation name
            // string chooses between suspending and resuming, so copying this call and editing the
            // string is where a mistake would go unnoticed by the compiler.
            object[] results = this.Invoke("ResumeService", new object[] {
                        service});
        }
        
        public System.IAsyncResult BeginResumeService(global::Minonex.WVH.ServiceKey service, System.AsyncCallback callback, object asyncState) {
            // Uses the ResumeService name, so this call picks up the attributes of the blocking
            // ResumeService method above.
            return this.BeginInvoke("ResumeService", new object[] {
                        service}, callback, asyncState);
        }
        
        public void EndResumeService(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Attribute order has no effect here: the header and the document method attributes are
        /// read independently when Invoke looks the method up.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetServiceInfo", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public global::Minonex.WVH.ServiceInfo GetServiceInfo(global::Minonex.WVH.ServiceKey service) {
            // Requests one ServiceInfo for the given key; the key is serialized as the only child
            // of the GetServiceInfo wrapper.
            object[] results = this.Invoke("GetServiceInfo", new object[] {
                        service});
            // The serializer has already turned the response element into a ServiceInfo, so the
            // cast only narrows the object type; it does no conversion.
            return ((global::Minonex.WVH.ServiceInfo)(results[0]));
        }

        /// <summary>
        /// Asynchronous form of GetServiceInfo; the result is only available through
        /// EndGetServiceInfo.
        /// </summary>
        public System.IAsyncResult BeginGetServiceInfo(global::Minonex.WVH.ServiceKey service, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetServiceInfo", new object[] {
                        service}, callback, asyncState);
        }
        
        /// <summary>
        /// Waits for completion if needed and casts the first response part, the same way the
        /// blocking GetServiceInfo does, so both forms return the same object shape.
        /// </summary>
        public global::Minonex.WVH.ServiceInfo EndGetServiceInfo(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((global::Minonex.WVH.ServiceInfo)(results[0]));
        }
        
        /// <summary>
        /// A PlanDefKey identifies a template here and in the site template operations further
        /// down; whether a user or a site template is read depends only on which operation name is
        /// sent.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetUserTemplateInfo", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        public global::Minonex.WVH.UserPlanInfo GetUserTemplateInfo(global::Minonex.WVH.PlanDefKey templateKey) {
            // Sends the template key and expects a UserPlanInfo back as the first response part.
            object[] results = this.Invoke("GetUserTemplateInfo", new object[] {
                        templateKey});
            return ((global::Minonex.WVH.UserPlanInfo)(results[0]));
        }

        /// <summary>
        /// The key goes into the same one-element array as in the blocking form, so both forms
        /// produce identical requests.
        /// </summary>
        public System.IAsyncResult BeginGetUserTemplateInfo(global::Minonex.WVH.PlanDefKey templateKey, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetUserTemplateInfo", new object[] {
                        templateKey}, callback, asyncState);
        }
        
        public global::Minonex.WVH.UserPlanInfo EndGetUserTemplateInfo(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((global::Minonex.WVH.UserPlanInfo)(results[0]));
        }
        
        /// <summary>
        /// Writes a whole UserPlanInfo back to the server. The serializer emits the object's
        /// serializable public members, so any value left unset on the object is sent in its
        /// default state.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/SetUserTemplateInfo", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetUserTemplateInfo(global::Minonex.WVH.UserPlanInfo info) {
            // No return value, so callers learn of rejection only through the exception Invoke
            // throws.
            object[] results = this.Invoke("SetUserTemplateInfo", new object[] {
                        info});
        }
        
        public System.IAsyncResult BeginSetUserTemplateInfo(global::Minonex.WVH.UserPlanInfo info, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SetUserTemplateInfo", new object[] {
                        info}, callback, asyncState);
        }
        
        public void EndSetUserTemplateInfo(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/DeleteUserTemplate", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteUserTemplate(global::Minonex.WVH.PlanDefKey templateKey) {
            // Sends only the key; nothing is returned, and a failed delete shows up as an
            // exception from Invoke.
            object[] results = this.Invoke("DeleteUserTemplate", new object[] {
                        templateKey});
        }
        
        public System.IAsyncResult BeginDeleteUserTemplate(global::Minonex.WVH.PlanDefKey templateKey, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteUserTemplate", new object[] {
                        templateKey}, callback, asyncState);
        }
        
        public void EndDeleteUserTemplate(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Together with GetUserTemplateInfo, SetUserTemplateInfo and DeleteUserTemplate, this
        /// covers creating, reading, updating and deleting user templates.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/AddUserTemplate", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        public global::Minonex.WVH.PlanDefKey AddUserTemplate(global::Minonex.WVH.UserPlanInfo info) {
            // Sends the new template's description. The key comes back from the server rather than
            // being set by the caller.
            object[] results = this.Invoke("AddUserTemplate", new object[] {
                        info});
            // The returned PlanDefKey has the same type that GetUserTemplateInfo,
            // SetUserTemplateInfo's sibling calls and DeleteUserTemplate accept, so it can be
            // passed straight to them.
            return ((global::Minonex.WVH.PlanDefKey)(results[0]));
        }
        
        public System.IAsyncResult BeginAddUserTemplate(global::Minonex.WVH.UserPlanInfo info, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AddUserTemplate", new object[] {
                        info}, callback, asyncState);
        }
        
        /// <summary>
        /// Casts the first response part to the key created by the server, just as the blocking
        /// AddUserTemplate does.
        /// </summary>
        public global::Minonex.WVH.PlanDefKey EndAddUserTemplate(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((global::Minonex.WVH.PlanDefKey)(results[0]));
        }
        
        /// <summary>
        /// Takes a SearchObject instead of a key, so the selection criteria are whatever that
        /// object carries when it is serialized.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetUserTemplateInfoList", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        public global::Minonex.WVH.UserPlanInfoList GetUserTemplateInfoList(global::Minonex.Lib.DataBase.SearchObject search) {
            object[] results = this.Invoke("GetUserTemplateInfoList", new object[] {
                        search});
            // The result is a UserPlanInfoList wrapper type, not a plain array, unlike the
            // ServiceInfo array returned by EndGetServiceInfoList.
            return ((global::Minonex.WVH.UserPlanInfoList)(results[0]));
        }
        
        public System.IAsyncResult BeginGetUserTemplateInfoList(global::Minonex.Lib.DataBase.SearchObject search, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetUserTemplateInfoList", new object[] {
                        search}, callback, asyncState);
        }
        
        public global::Minonex.WVH.UserPlanInfoList EndGetUserTemplateInfoList(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((global::Minonex.WVH.UserPlanInfoList)(results[0]));
        }
        
        /// <summary>
        /// Two parameters, so the request wrapper holds a search element followed by a fullDetail
        /// element, in that order.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetUserInfoList", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        public global::Minonex.WVH.UserInfoList GetUserInfoList(global::Minonex.Lib.DataBase.SearchObject search, bool fullDetail) {
            // fullDetail is serialized as an XML boolean, true or false; what it changes in the
            // reply is decided by the server.
            object[] results = this.Invoke("GetUserInfoList", new object[] {
                        search,
                        fullDetail});
            // Returns the UserInfoList wrapper decoded from the first response part.
            return ((global::Minonex.WVH.UserInfoList)(results[0]));
        }

        /// <summary>
        /// Parameter order matches the blocking GetUserInfoList; the callback and state come after
        /// the operation's own arguments and are not sent to the server.
        /// </summary>
        public System.IAsyncResult BeginGetUserInfoList(global::Minonex.Lib.DataBase.SearchObject search, bool fullDetail, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetUserInfoList", new object[] {
                        search,
                        fullDetail}, callback, asyncState);
        }
        
        /// <summary>
        /// Waits for and casts the first response part, exactly as the blocking form does.
        /// </summary>
        public global::Minonex.WVH.UserInfoList EndGetUserInfoList(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((global::Minonex.WVH.UserInfoList)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ResumeUser", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ResumeUser(global::Minonex.WVH.UserKey userKey) {
            // Single UserKey argument. This has the same shape as SuspendUser, so only the
            // operation name tells the two apart.
            object[] results = this.Invoke("ResumeUser", new object[] {
                        userKey});
        }
        
        /// <summary>
        /// Starts ResumeUser; its attributes come from the blocking ResumeUser found by name.
        /// </summary>
        public System.IAsyncResult BeginResumeUser(global::Minonex.WVH.UserKey userKey, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ResumeUser", new object[] {
                        userKey}, callback, asyncState);
        }
        
        public void EndResumeUser(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/SuspendUser", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SuspendUser(global::Minonex.WVH.UserKey userKey) {
            // Sends one UserKey inside a SuspendUser element; no value comes back.
            object[] results = this.Invoke("SuspendUser", new object[] {
                        userKey});
        }
        
        public System.IAsyncResult BeginSuspendUser(global::Minonex.WVH.UserKey userKey, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SuspendUser", new object[] {
                        userKey}, callback, asyncState);
        }
        
        /// <summary>
        /// Rethrows any fault from the suspend request; it must get the handle from
        /// BeginSuspendUser.
        /// </summary>
        public void EndSuspendUser(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ChangeUserPassword", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        public void ChangeUserPassword(global::Minonex.WVH.UserKey userKey, string oldPassword, string newPassword) {
            // Both passwords are plain strings, so swapping them compiles without warning but
            // sends the new value as oldPassword and the old value as newPassword. The array order
            // must stay userKey, oldPassword, newPassword.
            object[] results = this.Invoke("ChangeUserPassword", new object[] {
                        userKey,
                        oldPassword,
                        newPassword});
        }
        
        /// <summary>
        /// Same three operation arguments in the same order as the blocking form, followed by the
        /// callback and state.
        /// </summary>
        public System.IAsyncResult BeginChangeUserPassword(global::Minonex.WVH.UserKey userKey, string oldPassword, string newPassword, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ChangeUserPassword", new object[] {
                        userKey,
                        oldPassword,
                        newPassword}, callback, asyncState);
        }
        
        public void EndChangeUserPassword(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/UserRemoveServices", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UserRemoveServices(global::Minonex.WVH.UserKey user, global::Minonex.WVH.VirtualServiceUserKey[] deadServices) {
            // The array is serialized as repeated child elements inside a deadServices element. An
            // empty array still sends that element with no children.
            object[] results = this.Invoke("UserRemoveServices", new object[] {
                        user,
                        deadServices});
        }
        
        public System.IAsyncResult BeginUserRemoveServices(global::Minonex.WVH.UserKey user, global::Minonex.WVH.VirtualServiceUserKey[] deadServices, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UserRemoveServices", new object[] {
                        user,
                        deadServices}, callback, asyncState);
        }
        
        public void EndUserRemoveServices(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/UserUpdateServices", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UserUpdateServices(global::Minonex.WVH.UserKey user, global::Minonex.WVH.VirtualServiceUserInfo[] existingServices) {
            // Takes the same VirtualServiceUserInfo array type as UserAddServices; only the
            // operation name distinguishes updating existing entries from adding new ones, so
            // picking the wrong method still compiles.
            object[] results = this.Invoke("UserUpdateServices", new object[] {
                        user,
                        existingServices});
        }
        
        public System.IAsyncResult BeginUserUpdateServices(global::Minonex.WVH.UserKey user, global::Minonex.WVH.VirtualServiceUserInfo[] existingServices, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UserUpdateServices", new object[] {
                        user,
                        existingServices}, callback, asyncState);
        }
        
        public void EndUserUpdateServices(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/UserAddServices", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UserAddServices(global::Minonex.WVH.UserKey user, global::Minonex.WVH.VirtualServiceUserInfo[] newServices) {
            // Same argument shape as UserUpdateServices: a UserKey followed by a
            // VirtualServiceUserInfo array serialized as repeated elements under newServices.
            object[] results = this.Invoke("UserAddServices", new object[] {
                        user,
                        newServices});
        }
        
        public System.IAsyncResult BeginUserAddServices(global::Minonex.WVH.UserKey user, global::Minonex.WVH.VirtualServiceUserInfo[] newServices, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UserAddServices", new object[] {
                        user,
                        newServices}, callback, asyncState);
        }
        
        public void EndUserAddServices(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/SetUserData", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        public void SetUserData(global::Minonex.WVH.UserData userData, string oldpassword) {
            // Sends the full UserData object and the old password as separate wrapper children, in
            // that order.
            object[] results = this.Invoke("SetUserData", new object[] {
                        userData,
                        oldpassword});
        }
        
        /// <summary>
        /// Mirrors SetUserData's argument order; the old password travels in the request body along
        /// with the user data.
        /// </summary>
        public System.IAsyncResult BeginSetUserData(global::Minonex.WVH.UserData userData, string oldpassword, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SetUserData", new object[] {
                        userData,
                        oldpassword}, callback, asyncState);
        }
        
        public void EndSetUserData(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetUserInfo", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        public global::Minonex.WVH.UserInfo GetUserInfo(global::Minonex.WVH.UserKey userKey) {
            // Sends a UserKey and expects one UserInfo back.
            object[] results = this.Invoke("GetUserInfo", new object[] {
                        userKey});
            // Casts the first response part; the blocking and asynchronous forms return the same
            // type.
            return ((global::Minonex.WVH.UserInfo)(results[0]));
        }
        
        public System.IAsyncResult BeginGetUserInfo(global::Minonex.WVH.UserKey userKey, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetUserInfo", new object[] {
                        userKey}, callback, asyncState);
        }
        
        public global::Minonex.WVH.UserInfo EndGetUserInfo(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((global::Minonex.WVH.UserInfo)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/DeleteUser", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteUser(global::Minonex.WVH.UserKey userKey, bool forced) {
            // forced is sent as an XML boolean next to the key; how the server treats either value
            // is not decided here.
            object[] results = this.Invoke("DeleteUser", new object[] {
                        userKey,
                        forced});
        }
        
        /// <summary>
        /// Keeps the userKey, forced order of the blocking form so both produce the same request
        /// body.
        /// </summary>
        public System.IAsyncResult BeginDeleteUser(global::Minonex.WVH.UserKey userKey, bool forced, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteUser", new object[] {
                        userKey,
                        forced}, callback, asyncState);
        }
        
        public void EndDeleteUser(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ImportUsers", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ImportUsers(string[] users, global::Minonex.WVH.OUKey oukey) {
            // users goes out as repeated string elements followed by the OUKey element, so an
            // empty array still sends the oukey.
            object[] results = this.Invoke("ImportUsers", new object[] {
                        users,
                        oukey});
        }
        
        public System.IAsyncResult BeginImportUsers(string[] users, global::Minonex.WVH.OUKey oukey, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ImportUsers", new object[] {
                        users,
                        oukey}, callback, asyncState);
        }
        
        public void EndImportUsers(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/AddUser", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public global::Minonex.WVH.UserKey AddUser(global::Minonex.WVH.UserInfo userInfo) {
            // Sends the complete UserInfo for the new user.
            object[] results = this.Invoke("AddUser", new object[] {
                        userInfo});
            // The server returns a UserKey, the same type taken by GetUserInfo, DeleteUser,
            // SuspendUser, ResumeUser and the service assignment operations.
            return ((global::Minonex.WVH.UserKey)(results[0]));
        }
        
        public System.IAsyncResult BeginAddUser(global::Minonex.WVH.UserInfo userInfo, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AddUser", new object[] {
                        userInfo}, callback, asyncState);
        }
        
        /// <summary>
        /// Casts the first response part to the new user's key, as the blocking AddUser does.
        /// </summary>
        public global::Minonex.WVH.UserKey EndAddUser(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((global::Minonex.WVH.UserKey)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetSiteTemplateInfo", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public global::Minonex.WVH.SitePlanInfo GetSiteTemplateInfo(global::Minonex.WVH.PlanDefKey templateKey) {
            // Uses the same PlanDefKey type as the user template calls but returns a SitePlanInfo;
            // sending a user template's key here type-checks, and the outcome is up to the server.
            object[] results = this.Invoke("GetSiteTemplateInfo", new object[] {
                        templateKey});
            return ((global::Minonex.WVH.SitePlanInfo)(results[0]));
        }
        
        public System.IAsyncResult BeginGetSiteTemplateInfo(global::Minonex.WVH.PlanDefKey templateKey, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetSiteTemplateInfo", new object[] {
                        templateKey}, callback, asyncState);
        }
        
        /// <summary>
        /// Casts the first response part to SitePlanInfo, matching GetSiteTemplateInfo.
        /// </summary>
        public global::Minonex.WVH.SitePlanInfo EndGetSiteTemplateInfo(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((global::Minonex.WVH.SitePlanInfo)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/SetSiteTemplateInfo", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        public void SetSiteTemplateInfo(global::Minonex.WVH.SitePlanInfo info) {
            // Writes the whole SitePlanInfo back; nothing is returned, so only an exception
            // signals rejection.
            object[] results = this.Invoke("SetSiteTemplateInfo", new object[] {
                        info});
        }
        
        public System.IAsyncResult BeginSetSiteTemplateInfo(global::Minonex.WVH.SitePlanInfo info, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SetSiteTemplateInfo", new object[] {
                        info}, callback, asyncState);
        }
        
        public void EndSetSiteTemplateInfo(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/DeleteSiteTemplate", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        public void DeleteSiteTemplate(global::Minonex.WVH.PlanDefKey templateKey) {
            // Sends only the template key inside a DeleteSiteTemplate element; no value comes
            // back.
            object[] results = this.Invoke("DeleteSiteTemplate", new object[] {
                        templateKey});
        }
        
        public System.IAsyncResult BeginDeleteSiteTemplate(global::Minonex.WVH.PlanDefKey templateKey, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteSiteTemplate", new object[] {
                        templateKey}, callback, asyncState);
        }
        
        /// <summary>
        /// Last of the asynchronous pairs; like the others it must get the handle from
        /// BeginDeleteSiteTemplate and rethrows any fault from the delete.
        /// </summary>
        public void EndDeleteSiteTemplate(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
    }
}
