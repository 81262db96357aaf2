/*
 * Client proxy for a SOAP web service with four RPC-style operations: CallHome, GetVersion,
 * GenerateKeyAndEncryptData and CallHomeReflector. Each operation has a blocking form that calls
 * Invoke and a Begin/End pair that calls BeginInvoke and EndInvoke. Every form returns the first
 * element of the result array cast to string. The service address comes from the constructor
 * default and can be replaced through Url before any call, as ELSConnector does for each
 * configured server. Arguments travel as a positional object array, so their order must match the
 * operation's parameter order on the server.
 */
#pragma warning disable 1591

namespace QuaviRa.ELS {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ProductInterfaceSoap", Namespace="http://www.minonex.com/ELS/ProductInterface")]
    public class ProductInterface : System.Web.Services.Protocols.SoapHttpClientProtocol {

        public ProductInterface() {
            // This default endpoint is used whenever the caller leaves Url unchanged, as
            // GetProductLicenseVersion in ELSConnector does.
            this.Url = "http://licensing-server.example/ELSWS/ELSProduct.asmx";
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.minonex.com/ELS/ProductInterface/CallHome", RequestNamespace="http://www.minonex.com/ELS/ProductInterface", ResponseNamespace="http://www.minonex.com/ELS/ProductInterface")]
        public string CallHome(string productCode, string clientLicenseVersion, int timeStampUE, string key, string data) {
            // The operation name must match the one in the SoapRpcMethod attribute above. The five
            // values are serialized in this order, so reordering them would send fields under the
            // wrong parameters.
            object[] results = this.Invoke("CallHome", new object[] {
                        productCode,
                        clientLicenseVersion,
                        timeStampUE,
                        key,
                        data});
            // The cast throws InvalidCastException if the first returned value is not a string; a
            // null result passes through as null.
            return ((string)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginCallHome(string productCode, string clientLicenseVersion, int timeStampUE, string key, string data, System.AsyncCallback callback, object asyncState) {
            // Starts the same request without blocking; callback runs when the response arrives,
            // and asyncState is carried on the returned IAsyncResult.
            return this.BeginInvoke("CallHome", new object[] {
                        productCode,
                        clientLicenseVersion,
                        timeStampUE,
                        key,
                        data}, callback, asyncState);
        }

        /// <remarks/>
        public string EndCallHome(System.IAsyncResult asyncResult) {
            // Needs the IAsyncResult returned by BeginCallHome; EndInvoke blocks until the
            // response is in and rethrows any fault raised during the call.
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.minonex.com/ELS/ProductInterface/GetVersion", RequestNamespace="http://www.minonex.com/ELS/ProductInterface", ResponseNamespace="http://www.minonex.com/ELS/ProductInterface")]
        public string GetVersion() {
            // The operation takes no arguments, so an empty array is sent.
            object[] results = this.Invoke("GetVersion", new object[0]);
            return ((string)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginGetVersion(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetVersion", new object[0], callback, asyncState);
        }

        /// <remarks/>
        public string EndGetVersion(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.minonex.com/ELS/ProductInterface/GenerateKeyAndEncryptData", RequestNamespace="http://www.minonex.com/ELS/ProductInterface", ResponseNamespace="http://www.minonex.com/ELS/ProductInterface")]
        public string GenerateKeyAndEncryptData(string dataToEncrypt) {
            // Sends one string and returns the service's string reply unchanged.
            object[] results = this.Invoke("GenerateKeyAndEncryptData", new object[] {
                        dataToEncrypt});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginGenerateKeyAndEncryptData(string dataToEncrypt, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GenerateKeyAndEncryptData", new object[] {
                        dataToEncrypt}, callback, asyncState);
        }

        /// <remarks/>
        public string EndGenerateKeyAndEncryptData(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.minonex.com/ELS/ProductInterface/CallHomeReflector", RequestNamespace="http://www.minonex.com/ELS/ProductInterface", ResponseNamespace="http://www.minonex.com/ELS/ProductInterface")]
        public string CallHomeReflector(string productCode, string clientLicenseVersion, int timeStampUE, string key, string data) {
            // Uses the same parameter list and order as CallHome but is routed to a separate
            // operation name on the server.
            object[] results = this.Invoke("CallHomeReflector", new object[] {
                        productCode,
                        clientLicenseVersion,
                        timeStampUE,
                        key,
                        data});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginCallHomeReflector(string productCode, string clientLicenseVersion, int timeStampUE, string key, string data, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CallHomeReflector", new object[] {
                        productCode,
                        clientLicenseVersion,
                        timeStampUE,
                        key,
                        data}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndCallHomeReflector(System.IAsyncResult asyncResult) {
            // Finishes a BeginCallHomeReflector call and hands back its string reply.
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
    }
}

#pragma warning restore 1591
