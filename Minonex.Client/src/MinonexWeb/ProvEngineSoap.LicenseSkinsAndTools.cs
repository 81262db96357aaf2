/*
 * Exposes the provisioning engine's SOAP operations for checking the login, loading and validating
 * a license, listing and editing database tools, powertools and skins, and updating password hint
 * data as typed client methods. Every operation has a blocking method that calls Invoke and a
 * Begin/End pair built on BeginInvoke and EndInvoke. The four skin operations also have a method
 * ending in Async that starts the call and returns nothing. Each request carries the SOAP header
 * held in AuthInfoHeaderValue, and all calls go to the Url held by this instance. An End method
 * must receive the IAsyncResult returned by the matching Begin call on the same instance.
 */
namespace Minonex.Client.MinonexWeb {
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    public partial class ProvEngineSoap : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// The header attribute sends the AuthInfoHeaderValue member as an inbound SOAP header.
        /// Document/literal wrapped style puts an element named after the operation, in the given
        /// request namespace, in the request body; with no parameters that element stays empty.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/VerifyLogin", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.WVH.LoginInfo VerifyLogin() {
            // Invoke blocks until the response arrives; a SOAP fault from the server is thrown
            // here as a SoapException, and no result is returned.
            object[] results = this.Invoke("VerifyLogin", new object[0]);
            // Index 0 holds the operation's return value, deserialized by XmlSerializer into
            // LoginInfo; out parameters would follow it, and this operation has none.
            return ((Minonex.WVH.LoginInfo)(results[0]));
        }
        
        /// <summary>
        /// The operation name passed to BeginInvoke selects the SOAP metadata of the blocking
        /// VerifyLogin, so the same action, namespaces and header apply here without attributes on
        /// this method; it returns without waiting for the response.
        /// </summary>
        public System.IAsyncResult BeginVerifyLogin(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("VerifyLogin", new object[0], callback, asyncState);
        }
        
        /// <summary>
        /// EndInvoke waits if the call has not finished yet, and any server fault is thrown here
        /// rather than from BeginVerifyLogin.
        /// </summary>
        public Minonex.WVH.LoginInfo EndVerifyLogin(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Minonex.WVH.LoginInfo)(results[0]));
        }
        
        /// <summary>
        /// The license file string goes out as the single child of the wrapped request element, and
        /// the string the server answers with is returned as is.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/SetLicenseInformation", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SetLicenseInformation(string licenseFile) {
            // Values in this array are matched to the method's parameters by position, so their
            // order must follow the parameter list.
            object[] results = this.Invoke("SetLicenseInformation", new object[] {
                        licenseFile});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginSetLicenseInformation(string licenseFile, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SetLicenseInformation", new object[] {
                        licenseFile}, callback, asyncState);
        }
        
        public string EndSetLicenseInformation(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Nothing is returned, so a caller learns of a failure only through the exception thrown
        /// by Invoke; finishing without an exception is the only other result.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ValidateLicense", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ValidateLicense() {
            // Invoke still returns an array here; it carries no return value and is dropped.
            this.Invoke("ValidateLicense", new object[0]);
        }
        
        public System.IAsyncResult BeginValidateLicense(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ValidateLicense", new object[0], callback, asyncState);
        }
        
        /// <summary>
        /// Calling this is the only way to see a fault raised by an asynchronous ValidateLicense
        /// call, because EndInvoke rethrows it.
        /// </summary>
        public void EndValidateLicense(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Same shape as ValidateLicense but sent under its own SOAP action, so the server can
        /// handle the two requests apart.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ValidateLicenseForCLI", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ValidateLicenseForCLI() {
            this.Invoke("ValidateLicenseForCLI", new object[0]);
        }
        
        public System.IAsyncResult BeginValidateLicenseForCLI(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ValidateLicenseForCLI", new object[0], callback, asyncState);
        }
        
        public void EndValidateLicenseForCLI(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// tooltype and search are written in that order; the SearchObject is serialized by
        /// XmlSerializer as a nested element under the wrapped request.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetDBToolsListForCLI", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.WVH.DatabaseToolsData[] GetDBToolsListForCLI(string tooltype, Minonex.Lib.DataBase.SearchObject search) {
            object[] results = this.Invoke("GetDBToolsListForCLI", new object[] {
                        tooltype,
                        search});
            // The cast needs the deserialized response to be a DatabaseToolsData array.
            return ((Minonex.WVH.DatabaseToolsData[])(results[0]));
        }
        
        public System.IAsyncResult BeginGetDBToolsListForCLI(string tooltype, Minonex.Lib.DataBase.SearchObject search, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetDBToolsListForCLI", new object[] {
                        tooltype,
                        search}, callback, asyncState);
        }
        
        public Minonex.WVH.DatabaseToolsData[] EndGetDBToolsListForCLI(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Minonex.WVH.DatabaseToolsData[])(results[0]));
        }

        /// <summary>
        /// Sends the powertool name as the only parameter and returns the deserialized
        /// PowertoolsData array.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetPowertoolsListForCLI", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.WVH.PowertoolsData[] GetPowertoolsListForCLI(string powertoolname) {
            object[] results = this.Invoke("GetPowertoolsListForCLI", new object[] {
                        powertoolname});
            return ((Minonex.WVH.PowertoolsData[])(results[0]));
        }
        
        public System.IAsyncResult BeginGetPowertoolsListForCLI(string powertoolname, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetPowertoolsListForCLI", new object[] {
                        powertoolname}, callback, asyncState);
        }
        
        public Minonex.WVH.PowertoolsData[] EndGetPowertoolsListForCLI(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Minonex.WVH.PowertoolsData[])(results[0]));
        }
        
        /// <summary>
        /// data is serialized as a whole DatabaseToolsData element, followed by action; the client
        /// places no limit on the action string and sends it unchanged.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/EditDatabaseTool", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void EditDatabaseTool(Minonex.WVH.DatabaseToolsData data, string action) {
            // The result array is dropped because the operation declares no return value.
            this.Invoke("EditDatabaseTool", new object[] {
                        data,
                        action});
        }
        
        public System.IAsyncResult BeginEditDatabaseTool(Minonex.WVH.DatabaseToolsData data, string action, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("EditDatabaseTool", new object[] {
                        data,
                        action}, callback, asyncState);
        }
        
        public void EndEditDatabaseTool(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// The tool is named only by its id, sent as a string with no checks made by the client.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/DeleteDatabaseTool", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteDatabaseTool(string id) {
            this.Invoke("DeleteDatabaseTool", new object[] {
                        id});
        }
        
        public System.IAsyncResult BeginDeleteDatabaseTool(string id, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteDatabaseTool", new object[] {
                        id}, callback, asyncState);
        }
        
        public void EndDeleteDatabaseTool(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// The whole UserData object is serialized and sent; the server's reply carries no return
        /// value.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ChangePasswordHintData", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ChangePasswordHintData(Minonex.WVH.UserData data) {
            this.Invoke("ChangePasswordHintData", new object[] {
                        data});
        }
        
        public System.IAsyncResult BeginChangePasswordHintData(Minonex.WVH.UserData data, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ChangePasswordHintData", new object[] {
                        data}, callback, asyncState);
        }
        
        public void EndChangePasswordHintData(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Only a SearchObject is sent here, unlike the database tool listing, which also takes a
        /// tool type.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetSkinsListForCLI", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Minonex.WVH.SkinsData[] GetSkinsListForCLI(Minonex.Lib.DataBase.SearchObject search) {
            object[] results = this.Invoke("GetSkinsListForCLI", new object[] {
                        search});
            return ((Minonex.WVH.SkinsData[])(results[0]));
        }
        
        public System.IAsyncResult BeginGetSkinsListForCLI(Minonex.Lib.DataBase.SearchObject search, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetSkinsListForCLI", new object[] {
                        search}, callback, asyncState);
        }
        
        public Minonex.WVH.SkinsData[] EndGetSkinsListForCLI(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Minonex.WVH.SkinsData[])(results[0]));
        }
        
        /// <summary>
        /// The call starts with a null callback and null state, and the IAsyncResult is dropped, so
        /// EndGetSkinsListForCLI cannot be called for it: the fetched list and any server fault
        /// never reach the caller.
        /// </summary>
        public void GetSkinsListForCLIAsync(Minonex.Lib.DataBase.SearchObject search) {
            this.BeginGetSkinsListForCLI(search, null, null);
        }
                
        /// <summary>
        /// EditSkin returns an int from the server; the client passes it through without reading
        /// it.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/EditSkin", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int EditSkin(Minonex.WVH.SkinsData data, string action) {
            object[] results = this.Invoke("EditSkin", new object[] {
                        data,
                        action});
            // Unboxing needs results[0] to be a boxed int; any other type throws
            // InvalidCastException.
            return ((int)(results[0]));
        }
        
        public System.IAsyncResult BeginEditSkin(Minonex.WVH.SkinsData data, string action, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("EditSkin", new object[] {
                        data,
                        action}, callback, asyncState);
        }
        
        /// <summary>
        /// Returns the same int as the blocking EditSkin once the asynchronous call has finished.
        /// </summary>
        public int EndEditSkin(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// The int result is lost here because no callback is given and the IAsyncResult is
        /// dropped.
        /// </summary>
        public void EditSkinAsync(Minonex.WVH.SkinsData data, string action) {
            this.BeginEditSkin(data, action, null, null);
        }
                
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/DeleteSkin", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteSkin(string id) {
            this.Invoke("DeleteSkin", new object[] {
                        id});
        }
        
        public System.IAsyncResult BeginDeleteSkin(string id, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteSkin", new object[] {
                        id}, callback, asyncState);
        }
        
        /// <summary>
        /// Calling this rethrows any fault from the asynchronous delete; skipping it leaves the
        /// fault unseen.
        /// </summary>
        public void EndDeleteSkin(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Starts the delete and returns at once; with no IAsyncResult kept, completion cannot be
        /// waited on.
        /// </summary>
        public void DeleteSkinAsync(string id) {
            this.BeginDeleteSkin(id, null, null);
        }
                
        /// <summary>
        /// Sends cssfile, zipfile and id in that order and returns the server's int result.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/CopySkinFiles", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int CopySkinFiles(string cssfile, string zipfile, string id) {
            // The three strings have the same type, so swapping any two in this array still passes
            // type checks but sends each value under the wrong parameter.
            object[] results = this.Invoke("CopySkinFiles", new object[] {
                        cssfile,
                        zipfile,
                        id});
            return ((int)(results[0]));
        }
        
        public System.IAsyncResult BeginCopySkinFiles(string cssfile, string zipfile, string id, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CopySkinFiles", new object[] {
                        cssfile,
                        zipfile,
                        id}, callback, asyncState);
        }
        
        /// <summary>
        /// Unboxes the int result once the call started by BeginCopySkinFiles has finished.
        /// </summary>
        public int EndCopySkinFiles(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// The int returned by the server is not available to the caller of this method.
        /// </summary>
        public void CopySkinFilesAsync(string cssfile, string zipfile, string id) {
            this.BeginCopySkinFiles(cssfile, zipfile, id, null, null);
        }
    }
}
