/*
 * Exposes the reseller, configuration, branding-file and administrator-user operations of a remote
 * SOAP service as typed methods on a SoapHttpClientProtocol proxy. Each synchronous method puts
 * its arguments, in declared order, into an object array and passes it to Invoke along with its
 * own name. Invoke serializes a wrapped, literal request, sends it with the header held in the
 * AuthInfoHeaderValue member, and returns the response values; element zero of that array is cast
 * to the return type. Each Begin/End pair does the same asynchronously: Begin starts the call and
 * returns an IAsyncResult, and End must receive that object to finish the call and get the result
 * or rethrow a failure. The asynchronous methods carry no SOAP attributes of their own and reach
 * the synchronous method's metadata only through the name string.
 */
namespace Minonex.Client.MinonexWeb {
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    

    public partial class ProvEngineSoap : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Starts the SuspendResellerForCLI operation without blocking. BeginInvoke looks up the
        /// SOAP action, namespaces and header binding by the name string, not by this method. That
        /// string must therefore exactly match the name of a method on this class that carries the
        /// SOAP attributes, or the lookup fails.
        /// </summary>
        public System.IAsyncResult BeginSuspendResellerForCLI(Minonex.WVH.OUKey resellerKey, int ApplysettingsOn, bool IsSuspend, System.AsyncCallback callback, object asyncState) {
            // The serializer maps array entries to request elements by position, so the order here
            // must follow the operation's parameter order: key first, then the integer, then the
            // flag. Swapping the integer and the flag would not be caught at compile time because
            // the array holds plain objects.
            return this.BeginInvoke("SuspendResellerForCLI", new object[] {
                        resellerKey,
                        ApplysettingsOn,
                        IsSuspend}, callback, asyncState);
        }
        
        /// <summary>
        /// Finishes the call begun by BeginSuspendResellerForCLI and must be given the exact
        /// IAsyncResult that method returned. Nothing is returned, but EndInvoke waits for the
        /// response and rethrows any SOAP fault or transport error, so a caller that never reaches
        /// this method never learns the call failed.
        /// </summary>
        public void EndSuspendResellerForCLI(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Before each request, the SoapHeader attribute writes the current value of the proxy's
        /// AuthInfoHeaderValue member into the SOAP header. Every operation in this class names the
        /// same member, so one assignment covers all later calls, and changing it changes what each
        /// later call sends. Wrapped style nests the arguments inside one element named after the
        /// operation, and Literal use writes them as plain schema XML.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ResellerDeleteServices", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ResellerDeleteServices(Minonex.WVH.OUKey resellerKey, Minonex.WVH.ResellerServiceKey[] deleteServices) {
            // Sends the reseller key together with the array of service keys. Invoke's result
            // array is discarded because the operation declares no return value. A SOAP fault from
            // the server surfaces here as a SoapException rather than as a return code.
            this.Invoke("ResellerDeleteServices", new object[] {
                        resellerKey,
                        deleteServices});
        }
        
        /// <summary>
        /// Asynchronous form of ResellerDeleteServices. The callback runs once the response has
        /// arrived, and asyncState is handed back unchanged through IAsyncResult.AsyncState. The
        /// caller can use it to tell several calls in flight apart.
        /// </summary>
        public System.IAsyncResult BeginResellerDeleteServices(Minonex.WVH.OUKey resellerKey, Minonex.WVH.ResellerServiceKey[] deleteServices, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ResellerDeleteServices", new object[] {
                        resellerKey,
                        deleteServices}, callback, asyncState);
        }
        
        /// <summary>
        /// Waits for and completes the delete started above; any fault raised by the server is
        /// rethrown here rather than from the Begin method.
        /// </summary>
        public void EndResellerDeleteServices(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ResellerAddServices", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ResellerAddServices(Minonex.WVH.OUKey resellerKey, Minonex.WVH.CreateResellerServiceInfo[] newServices) {
            // Sends the reseller key with an array of CreateResellerServiceInfo items. XML
            // serialization writes the items in array order, so the server receives them in the
            // order the caller built them.
            this.Invoke("ResellerAddServices", new object[] {
                        resellerKey,
                        newServices});
        }
        
        /// <summary>
        /// Same name string and argument order as ResellerAddServices, so the request matches the
        /// synchronous call exactly. The only difference is that the method returns at once.
        /// </summary>
        public System.IAsyncResult BeginResellerAddServices(Minonex.WVH.OUKey resellerKey, Minonex.WVH.CreateResellerServiceInfo[] newServices, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ResellerAddServices", new object[] {
                        resellerKey,
                        newServices}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes the add call; pass only the IAsyncResult from BeginResellerAddServices.
        /// </summary>
        public void EndResellerAddServices(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/SetResellerData", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetResellerData(Minonex.WVH.OUKey resellerKey, Minonex.WVH.ResellerData data) {
            // Sends a single ResellerData object for the reseller named by resellerKey and carries
            // no service lists. SetResellerInfo sends the same two values plus both lists.
            this.Invoke("SetResellerData", new object[] {
                        resellerKey,
                        data});
        }
        
        /// <summary>
        /// Asynchronous counterpart of SetResellerData, with the same two arguments in the same
        /// order.
        /// </summary>
        public System.IAsyncResult BeginSetResellerData(Minonex.WVH.OUKey resellerKey, Minonex.WVH.ResellerData data, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SetResellerData", new object[] {
                        resellerKey,
                        data}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes the call and surfaces any fault from SetResellerData.
        /// </summary>
        public void EndSetResellerData(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/SetResellerInfo", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetResellerInfo(Minonex.WVH.OUKey resellerKey, Minonex.WVH.ResellerData data, Minonex.WVH.CreateResellerServiceInfo[] newServices, Minonex.WVH.ResellerServiceKey[] removeServices) {
            // Packs four values in a fixed order: key, data, the services to add, then the service
            // keys to remove. Both arrays have the same element types that ResellerAddServices and
            // ResellerDeleteServices take. This one request therefore carries what would otherwise
            // take three calls and three round trips.
            this.Invoke("SetResellerInfo", new object[] {
                        resellerKey,
                        data,
                        newServices,
                        removeServices});
        }
        
        /// <summary>
        /// The four values must stay in the same order as in SetResellerInfo, since only their
        /// position tells the serializer which element each one becomes.
        /// </summary>
        public System.IAsyncResult BeginSetResellerInfo(Minonex.WVH.OUKey resellerKey, Minonex.WVH.ResellerData data, Minonex.WVH.CreateResellerServiceInfo[] newServices, Minonex.WVH.ResellerServiceKey[] removeServices, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SetResellerInfo", new object[] {
                        resellerKey,
                        data,
                        newServices,
                        removeServices}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes SetResellerInfo and rethrows any error it raised.
        /// </summary>
        public void EndSetResellerInfo(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/DeleteReseller", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteReseller(Minonex.WVH.OUKey resellerKey, bool forced) {
            // The forced flag is serialized as a boolean element next to the key. The proxy does
            // not interpret it; it passes it through as given.
            this.Invoke("DeleteReseller", new object[] {
                        resellerKey,
                        forced});
        }
        
        /// <summary>
        /// Asynchronous DeleteReseller. The key and flag go out in the same order as in the
        /// synchronous call.
        /// </summary>
        public System.IAsyncResult BeginDeleteReseller(Minonex.WVH.OUKey resellerKey, bool forced, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteReseller", new object[] {
                        resellerKey,
                        forced}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes the delete; calling it before the operation finishes blocks until the response
        /// comes back.
        /// </summary>
        public void EndDeleteReseller(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/AddReseller", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.WVH.OUKey AddReseller(Minonex.WVH.CreateResellerInfo resellerInfo, Minonex.WVH.UserData userInfo) {
            // AddReseller sends the creation data and the user data as two wrapped elements.
            // Invoke returns the response values as an object array, and element zero holds the
            // operation's return value.
            object[] results = this.Invoke("AddReseller", new object[] {
                        resellerInfo,
                        userInfo});
            // The explicit cast throws InvalidCastException if the deserialized value is not an
            // OUKey.
            return ((Minonex.WVH.OUKey)(results[0]));
        }
        
        /// <summary>
        /// Starts AddReseller. The OUKey is not available from this method; it is only returned by
        /// EndAddReseller.
        /// </summary>
        public System.IAsyncResult BeginAddReseller(Minonex.WVH.CreateResellerInfo resellerInfo, Minonex.WVH.UserData userInfo, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AddReseller", new object[] {
                        resellerInfo,
                        userInfo}, callback, asyncState);
        }
        
        public Minonex.WVH.OUKey EndAddReseller(System.IAsyncResult asyncResult) {
            // EndInvoke returns the same array layout as Invoke, so the OUKey is again at index
            // zero.
            object[] results = this.EndInvoke(asyncResult);
            return ((Minonex.WVH.OUKey)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetResellerInfoList", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.WVH.ResellerInfoList GetResellerInfoList(Minonex.Lib.DataBase.SearchObject search) {
            // Sends one SearchObject and gets back a ResellerInfoList. GetResellerDataList takes
            // the same argument type but asks for a different operation and result type.
            object[] results = this.Invoke("GetResellerInfoList", new object[] {
                        search});
            // The single response value is cast to ResellerInfoList; a mismatched type throws at
            // this cast.
            return ((Minonex.WVH.ResellerInfoList)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous listing; the result is only available through EndGetResellerInfoList.
        /// </summary>
        public System.IAsyncResult BeginGetResellerInfoList(Minonex.Lib.DataBase.SearchObject search, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetResellerInfoList", new object[] {
                        search}, callback, asyncState);
        }
        
        /// <summary>
        /// Reads the list from index zero of the completed call's results, just as the synchronous
        /// method does.
        /// </summary>
        public Minonex.WVH.ResellerInfoList EndGetResellerInfoList(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Minonex.WVH.ResellerInfoList)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetResellerDataList", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.WVH.ResellerDataList GetResellerDataList(Minonex.Lib.DataBase.SearchObject search) {
            // Same SearchObject input as GetResellerInfoList, but targets the GetResellerDataList
            // action and expects a ResellerDataList. Mixing up the two casts would throw
            // InvalidCastException.
            object[] results = this.Invoke("GetResellerDataList", new object[] {
                        search});
            return ((Minonex.WVH.ResellerDataList)(results[0]));
        }
        
        public System.IAsyncResult BeginGetResellerDataList(Minonex.Lib.DataBase.SearchObject search, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetResellerDataList", new object[] {
                        search}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes the data listing and casts its single result.
        /// </summary>
        public Minonex.WVH.ResellerDataList EndGetResellerDataList(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Minonex.WVH.ResellerDataList)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/SetOUConfig", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetOUConfig(string name, string category, Minonex.Lib.WVH.EDictionary data) {
            // Sends the name and category strings with an EDictionary. SetGlobalConfig has the
            // same signature and differs only in the SOAP action it targets, so passing the wrong
            // name string here would send the data to the other operation.
            this.Invoke("SetOUConfig", new object[] {
                        name,
                        category,
                        data});
        }
        
        /// <summary>
        /// Asynchronous SetOUConfig; the three values keep their synchronous order.
        /// </summary>
        public System.IAsyncResult BeginSetOUConfig(string name, string category, Minonex.Lib.WVH.EDictionary data, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SetOUConfig", new object[] {
                        name,
                        category,
                        data}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes SetOUConfig; no value is returned, but faults are rethrown.
        /// </summary>
        public void EndSetOUConfig(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetOUConfig", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.Lib.WVH.EDictionary GetOUConfig(string name, string category) {
            // Takes the same two strings as SetOUConfig minus the dictionary, and returns the
            // EDictionary found in the first slot of the response.
            object[] results = this.Invoke("GetOUConfig", new object[] {
                        name,
                        category});
            return ((Minonex.Lib.WVH.EDictionary)(results[0]));
        }
        
        /// <summary>
        /// Starts GetOUConfig; the dictionary comes back only from the matching End call.
        /// </summary>
        public System.IAsyncResult BeginGetOUConfig(string name, string category, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetOUConfig", new object[] {
                        name,
                        category}, callback, asyncState);
        }
        
        /// <summary>
        /// Takes the dictionary from index zero of the results, exactly as GetOUConfig does.
        /// </summary>
        public Minonex.Lib.WVH.EDictionary EndGetOUConfig(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Minonex.Lib.WVH.EDictionary)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/SetGlobalConfig", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetGlobalConfig(string name, string category, Minonex.Lib.WVH.EDictionary data) {
            // Same argument shape as SetOUConfig. Only the action name sent with the request tells
            // the two operations apart.
            this.Invoke("SetGlobalConfig", new object[] {
                        name,
                        category,
                        data});
        }
        
        /// <summary>
        /// Asynchronous SetGlobalConfig, relying on the synchronous method's attributes through the
        /// name string.
        /// </summary>
        public System.IAsyncResult BeginSetGlobalConfig(string name, string category, Minonex.Lib.WVH.EDictionary data, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SetGlobalConfig", new object[] {
                        name,
                        category,
                        data}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes SetGlobalConfig and rethrows any failure.
        /// </summary>
        public void EndSetGlobalConfig(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetGlobalConfig", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.Lib.WVH.EDictionary GetGlobalConfig(string name, string category) {
            // Mirrors GetOUConfig but targets the GetGlobalConfig action. The returned value is
            // cast to EDictionary from element zero.
            object[] results = this.Invoke("GetGlobalConfig", new object[] {
                        name,
                        category});
            return ((Minonex.Lib.WVH.EDictionary)(results[0]));
        }
        
        /// <summary>
        /// Starts GetGlobalConfig; the dictionary comes back only from EndGetGlobalConfig.
        /// </summary>
        public System.IAsyncResult BeginGetGlobalConfig(string name, string category, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetGlobalConfig", new object[] {
                        name,
                        category}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes the global read; index zero holds the dictionary.
        /// </summary>
        public Minonex.Lib.WVH.EDictionary EndGetGlobalConfig(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Minonex.Lib.WVH.EDictionary)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/DeleteBrandingBlob", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteBrandingBlob(string filetype) {
            // The only argument sent is the filetype string. No file name or content goes with it,
            // unlike UploadBrandingBlob.
            this.Invoke("DeleteBrandingBlob", new object[] {
                        filetype});
        }
        
        /// <summary>
        /// Asynchronous DeleteBrandingBlob with the same single argument.
        /// </summary>
        public System.IAsyncResult BeginDeleteBrandingBlob(string filetype, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteBrandingBlob", new object[] {
                        filetype}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes DeleteBrandingBlob; errors show up here.
        /// </summary>
        public void EndDeleteBrandingBlob(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/DownloadBrandingConfig", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.Lib.WVH.EDictionary DownloadBrandingConfig(string filetype) {
            // DownloadBrandingConfig and ReadBrandingConfig take the same filetype argument and
            // both return an EDictionary. Within this proxy they differ only in the action name,
            // so the string passed to Invoke decides which one runs.
            object[] results = this.Invoke("DownloadBrandingConfig", new object[] {
                        filetype});
            return ((Minonex.Lib.WVH.EDictionary)(results[0]));
        }
        
        /// <summary>
        /// Starts DownloadBrandingConfig; the dictionary is returned only from the End method.
        /// </summary>
        public System.IAsyncResult BeginDownloadBrandingConfig(string filetype, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DownloadBrandingConfig", new object[] {
                        filetype}, callback, asyncState);
        }
        
        /// <summary>
        /// Casts element zero of the completed results to EDictionary.
        /// </summary>
        public Minonex.Lib.WVH.EDictionary EndDownloadBrandingConfig(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Minonex.Lib.WVH.EDictionary)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ReadBrandingConfig", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.Lib.WVH.EDictionary ReadBrandingConfig(string filetype) {
            // Same shape as DownloadBrandingConfig but targets the ReadBrandingConfig action.
            object[] results = this.Invoke("ReadBrandingConfig", new object[] {
                        filetype});
            return ((Minonex.Lib.WVH.EDictionary)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous ReadBrandingConfig with the same filetype argument.
        /// </summary>
        public System.IAsyncResult BeginReadBrandingConfig(string filetype, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ReadBrandingConfig", new object[] {
                        filetype}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes ReadBrandingConfig and returns its dictionary.
        /// </summary>
        public Minonex.Lib.WVH.EDictionary EndReadBrandingConfig(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Minonex.Lib.WVH.EDictionary)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ReadBrandingBlob", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] ReadBrandingBlob(string filetype) {
            // The return attribute declares the response element as base64Binary. The serializer
            // therefore decodes the element's base64 text into bytes before element zero is cast
            // to byte[].
            object[] results = this.Invoke("ReadBrandingBlob", new object[] {
                        filetype});
            return ((byte[])(results[0]));
        }
        
        /// <summary>
        /// Starts ReadBrandingBlob. This method has no return attribute, but the name string makes
        /// BeginInvoke use ReadBrandingBlob's metadata, so the same base64 decoding applies.
        /// </summary>
        public System.IAsyncResult BeginReadBrandingBlob(string filetype, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ReadBrandingBlob", new object[] {
                        filetype}, callback, asyncState);
        }
        
        /// <summary>
        /// The decoded bytes arrive at index zero, exactly as in the synchronous call.
        /// </summary>
        public byte[] EndReadBrandingBlob(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((byte[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/DownloadBrandingBlob", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] DownloadBrandingBlob(string filetype) {
            // Same filetype argument and byte-array result as ReadBrandingBlob. Only the
            // DownloadBrandingBlob action name differs.
            object[] results = this.Invoke("DownloadBrandingBlob", new object[] {
                        filetype});
            return ((byte[])(results[0]));
        }
        
        /// <summary>
        /// Asynchronous DownloadBrandingBlob; decoding follows the synchronous method's
        /// base64Binary declaration.
        /// </summary>
        public System.IAsyncResult BeginDownloadBrandingBlob(string filetype, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DownloadBrandingBlob", new object[] {
                        filetype}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes DownloadBrandingBlob and returns the decoded bytes.
        /// </summary>
        public byte[] EndDownloadBrandingBlob(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((byte[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/UploadBrandingBlob", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UploadBrandingBlob(string filename, int enable, string filetype, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] contents) {
            // Sends the file name, the integer enable value, the filetype and the contents in that
            // order. The contents are written as base64 text, which turns every 3 bytes into 4
            // characters: a 300-byte file becomes 400 characters in the request body, and the
            // whole array is encoded at once.
            this.Invoke("UploadBrandingBlob", new object[] {
                        filename,
                        enable,
                        filetype,
                        contents});
        }
        
        /// <summary>
        /// Its contents parameter has no base64Binary attribute, but BeginInvoke takes the
        /// serialization rules from UploadBrandingBlob through the name string. The bytes are
        /// therefore encoded the same way as in the synchronous call.
        /// </summary>
        public System.IAsyncResult BeginUploadBrandingBlob(string filename, int enable, string filetype, byte[] contents, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UploadBrandingBlob", new object[] {
                        filename,
                        enable,
                        filetype,
                        contents}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes the upload; a rejected upload is reported here as an exception.
        /// </summary>
        public void EndUploadBrandingBlob(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/DeleteAdminUser", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteAdminUser(Minonex.WVH.UserKey adminKey) {
            // Sends a single UserKey; nothing comes back apart from a possible fault.
            this.Invoke("DeleteAdminUser", new object[] {
                        adminKey});
        }
        
        /// <summary>
        /// Asynchronous DeleteAdminUser with the same single key argument.
        /// </summary>
        public System.IAsyncResult BeginDeleteAdminUser(Minonex.WVH.UserKey adminKey, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteAdminUser", new object[] {
                        adminKey}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes DeleteAdminUser and rethrows any error.
        /// </summary>
        public void EndDeleteAdminUser(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/AddAdminUser", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AddAdminUser(Minonex.WVH.UserInfo info) {
            // Sends a full UserInfo object. Unlike AddReseller, this operation returns no key, so
            // the caller gets nothing back to identify the new entry.
            this.Invoke("AddAdminUser", new object[] {
                        info});
        }
        
        /// <summary>
        /// Starts AddAdminUser; completion and errors are only seen through EndAddAdminUser.
        /// </summary>
        public System.IAsyncResult BeginAddAdminUser(Minonex.WVH.UserInfo info, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AddAdminUser", new object[] {
                        info}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes AddAdminUser.
        /// </summary>
        public void EndAddAdminUser(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/SetAdminUserData", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetAdminUserData(Minonex.WVH.UserData data, string oldpassword) {
            // Sends the UserData followed by oldpassword as a second string element in the wrapped
            // body. The proxy does not transform either value before serializing it.
            this.Invoke("SetAdminUserData", new object[] {
                        data,
                        oldpassword});
        }
        
        /// <summary>
        /// Asynchronous SetAdminUserData; the data and password keep the same order.
        /// </summary>
        public System.IAsyncResult BeginSetAdminUserData(Minonex.WVH.UserData data, string oldpassword, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SetAdminUserData", new object[] {
                        data,
                        oldpassword}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes SetAdminUserData and rethrows any fault the server raised.
        /// </summary>
        public void EndSetAdminUserData(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetAdminUserInfo", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.WVH.UserInfo GetAdminUserInfo(Minonex.WVH.UserKey adminKey) {
            // Looks up one administrator by UserKey; the UserInfo result is read from element
            // zero.
            object[] results = this.Invoke("GetAdminUserInfo", new object[] {
                        adminKey});
            return ((Minonex.WVH.UserInfo)(results[0]));
        }
        
        /// <summary>
        /// Starts GetAdminUserInfo; the UserInfo comes back only from the End method.
        /// </summary>
        public System.IAsyncResult BeginGetAdminUserInfo(Minonex.WVH.UserKey adminKey, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetAdminUserInfo", new object[] {
                        adminKey}, callback, asyncState);
        }
        
        /// <summary>
        /// Casts the completed result at index zero to UserInfo.
        /// </summary>
        public Minonex.WVH.UserInfo EndGetAdminUserInfo(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Minonex.WVH.UserInfo)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetAdminUserList", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.WVH.UserInfoList GetAdminUserList(Minonex.Lib.DataBase.SearchObject search, bool fullDetails) {
            // Sends the SearchObject followed by the fullDetails flag. The flag is only passed
            // through to the server, and the result is cast to UserInfoList.
            object[] results = this.Invoke("GetAdminUserList", new object[] {
                        search,
                        fullDetails});
            return ((Minonex.WVH.UserInfoList)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous GetAdminUserList, with search and fullDetails in the same order as the
        /// synchronous call.
        /// </summary>
        public System.IAsyncResult BeginGetAdminUserList(Minonex.Lib.DataBase.SearchObject search, bool fullDetails, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetAdminUserList", new object[] {
                        search,
                        fullDetails}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes the listing and returns the UserInfoList from index zero; a fault from the
        /// server is rethrown instead of returning a value.
        /// </summary>
        public Minonex.WVH.UserInfoList EndGetAdminUserList(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Minonex.WVH.UserInfoList)(results[0]));
        }
    }
}
