/*
 * Exposes one group of operations of a remote SOAP service as typed C# methods on a partial client
 * proxy derived from SoapHttpClientProtocol. Each operation has a blocking method that passes its
 * arguments to Invoke and casts the first element of the reply. Every operation but the last also
 * has a Begin/End pair built on BeginInvoke and EndInvoke for the IAsyncResult pattern. The
 * attributes on each blocking method set the SOAPAction, the request and response namespaces,
 * literal wrapped document messages, and a header taken from the member named AuthInfoHeaderValue.
 * The Begin and End methods reach that metadata only through the operation-name string, so each
 * string, method name and parameter list must stay in step.
 */
namespace Minonex.Client.MinonexWeb
{
  using System.Xml.Serialization;
  using System;
  using System.Web.Services.Protocols;
  using System.Web.Services;
  using Minonex.WVH;
  using Minonex.Lib.DataBase;

  public partial class ProvEngineSoap : System.Web.Services.Protocols.SoapHttpClientProtocol
  {

    /// <summary>
    /// Sends a SitePlanInfo and returns the PlanDefKey the service sends back. The SoapHeader
    /// attribute makes the framework write the value held in the proxy's AuthInfoHeaderValue member
    /// into the request header, so that member has to be assigned before the call for the header to
    /// carry anything. Every operation in this class uses the same header attribute.
    /// </summary>
    [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/AddSiteTemplate", RequestNamespace = "http://minonex.com/MinonexProvengine/", ResponseNamespace = "http://minonex.com/MinonexProvengine/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public Minonex.WVH.PlanDefKey AddSiteTemplate(Minonex.WVH.SitePlanInfo info)
    {
      // Invoke finds this method's metadata by the string "AddSiteTemplate". It serializes the
      // array elements in order as children of the wrapper element, then blocks until the reply
      // arrives. A fault returned by the service surfaces here as a SoapException.
      object[] results = Invoke("AddSiteTemplate", new object[] {
                    info});
      // In a wrapped response, results[0] holds the deserialized return element. If the service
      // leaves that element out or sends it as nil, the cast yields null rather than throwing.
      return ((Minonex.WVH.PlanDefKey)(results[0]));
    }

    /// <summary>
    /// Starts the same request without blocking. The callback runs once the reply or an error
    /// arrives. asyncState is stored unchanged in the returned IAsyncResult so the callback can
    /// recover it.
    /// </summary>
    public System.IAsyncResult BeginAddSiteTemplate(Minonex.WVH.SitePlanInfo info, System.AsyncCallback callback, object asyncState)
    {
      // The string must equal the blocking method's name. BeginInvoke takes the SOAPAction, the
      // namespaces and the header from that method's attributes, not from this one, so renaming
      // the blocking method alone breaks this call at run time.
      return BeginInvoke("AddSiteTemplate", new object[] {
                    info}, callback, asyncState);
    }

    /// <summary>
    /// Pass it the IAsyncResult returned by BeginAddSiteTemplate. It waits if the call is still
    /// running, and it is where a fault or transport error from the request is thrown, so skipping
    /// it hides failures.
    /// </summary>
    public Minonex.WVH.PlanDefKey EndAddSiteTemplate(System.IAsyncResult asyncResult)
    {
      object[] results = EndInvoke(asyncResult);
      return ((Minonex.WVH.PlanDefKey)(results[0]));
    }

    /// <summary>
    /// Returns a SitePlanInfoList for a SearchObject. The proxy passes the SearchObject through
    /// unchanged and does no checking of its own.
    /// </summary>
    [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetSiteTemplateInfoList", RequestNamespace = "http://minonex.com/MinonexProvengine/", ResponseNamespace = "http://minonex.com/MinonexProvengine/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public Minonex.WVH.SitePlanInfoList GetSiteTemplateInfoList(Minonex.Lib.DataBase.SearchObject search)
    {
      // The one-element array maps to the single parameter "search", which becomes the only child
      // element of the request wrapper.
      object[] results = Invoke("GetSiteTemplateInfoList", new object[] {
                    search});
      return ((Minonex.WVH.SitePlanInfoList)(results[0]));
    }

    /// <summary>
    /// Same request as GetSiteTemplateInfoList, started without blocking. The list is only
    /// available once EndGetSiteTemplateInfoList is called.
    /// </summary>
    public System.IAsyncResult BeginGetSiteTemplateInfoList(Minonex.Lib.DataBase.SearchObject search, System.AsyncCallback callback, object asyncState)
    {
      return BeginInvoke("GetSiteTemplateInfoList", new object[] {
                    search}, callback, asyncState);
    }

    public Minonex.WVH.SitePlanInfoList EndGetSiteTemplateInfoList(System.IAsyncResult asyncResult)
    {
      object[] results = EndInvoke(asyncResult);
      return ((Minonex.WVH.SitePlanInfoList)(results[0]));
    }

    /// <summary>
    /// Void operation. The array Invoke returns is discarded because the response carries no return
    /// value, so a call succeeded only if no exception was thrown.
    /// </summary>
    [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/RefreshSiteInfo", RequestNamespace = "http://minonex.com/MinonexProvengine/", ResponseNamespace = "http://minonex.com/MinonexProvengine/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public void RefreshSiteInfo(Minonex.WVH.OUKey site)
    {
      Invoke("RefreshSiteInfo", new object[] {
                    site});
    }

    /// <summary>
    /// No result is delivered to the callback. It only signals completion, and EndRefreshSiteInfo
    /// must still be called to observe an error.
    /// </summary>
    public System.IAsyncResult BeginRefreshSiteInfo(Minonex.WVH.OUKey site, System.AsyncCallback callback, object asyncState)
    {
      return BeginInvoke("RefreshSiteInfo", new object[] {
                    site}, callback, asyncState);
    }

    public void EndRefreshSiteInfo(System.IAsyncResult asyncResult)
    {
      EndInvoke(asyncResult);
    }

    /// <summary>
    /// Because the parameter style is wrapped, each parameter name (site, deadServices, forced)
    /// becomes an element name in the request. Renaming a parameter here changes the message the
    /// service receives, even though the C# callers compile unchanged.
    /// </summary>
    [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/SiteRemoveServices", RequestNamespace = "http://minonex.com/MinonexProvengine/", ResponseNamespace = "http://minonex.com/MinonexProvengine/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public void SiteRemoveServices(Minonex.WVH.OUKey site, Minonex.WVH.VirtualServiceKey[] deadServices, bool forced)
    {
      // Array positions follow parameter order. Index 0 is site, 1 is the deadServices array and 2
      // is forced, boxed as an object. Swapping two entries gives the serializer values of the
      // wrong type, and the call fails when the request is serialized.
      Invoke("SiteRemoveServices", new object[] {
                    site,
                    deadServices,
                    forced});
    }
    
    /// <summary>
    /// The Begin variant adds callback and asyncState after the three operation arguments. Only the
    /// first three go into the array, so the request matches the blocking form exactly.
    /// </summary>
    public System.IAsyncResult BeginSiteRemoveServices(Minonex.WVH.OUKey site, Minonex.WVH.VirtualServiceKey[] deadServices, bool forced, System.AsyncCallback callback, object asyncState)
    {
      return BeginInvoke("SiteRemoveServices", new object[] {
                    site,
                    deadServices,
                    forced}, callback, asyncState);
    }
    
    public void EndSiteRemoveServices(System.IAsyncResult asyncResult)
    {
      EndInvoke(asyncResult);
    }
    
    /// <summary>
    /// Sends the site key with full VirtualServiceInfo objects, whereas SiteRemoveServices sends
    /// only VirtualServiceKey values for the services it names.
    /// </summary>
    [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/SiteUpdateServices", RequestNamespace="http://minonex.com/MinonexProvengine/", ResponseNamespace="http://minonex.com/MinonexProvengine/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public void SiteUpdateServices(Minonex.WVH.OUKey site, Minonex.WVH.VirtualServiceInfo[] existingServices)
    {
          // Index 0 is site and index 1 is existingServices, matching the parameter order the
          // serializer reads from this method's signature.
          Invoke("SiteUpdateServices", new object[] {
                    site,
                    existingServices});
      }
      
      /// <summary>
      /// Begin variant of SiteUpdateServices. Its string must stay "SiteUpdateServices" so that it
      /// resolves to the blocking method's attributes.
      /// </summary>
      public System.IAsyncResult BeginSiteUpdateServices(Minonex.WVH.OUKey site, Minonex.WVH.VirtualServiceInfo[] existingServices, System.AsyncCallback callback, object asyncState)
      {
          return BeginInvoke("SiteUpdateServices", new object[] {
                    site,
                    existingServices}, callback, asyncState);
      }
      
      public void EndSiteUpdateServices(System.IAsyncResult asyncResult)
      {
          EndInvoke(asyncResult);
      }
      
      /// <summary>
      /// Has the same parameter shape as SiteUpdateServices, and both send a VirtualServiceInfo
      /// array. The operation-name string and the SOAPAction are the only things that choose which
      /// server operation runs, so a copy-and-paste slip here would silently call the other one.
      /// </summary>
      [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/SiteAddServices", RequestNamespace = "http://minonex.com/MinonexProvengine/", ResponseNamespace = "http://minonex.com/MinonexProvengine/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
      public void SiteAddServices(Minonex.WVH.OUKey site, Minonex.WVH.VirtualServiceInfo[] newServices)
      {
          Invoke("SiteAddServices", new object[] {
                    site,
                    newServices});
      }
      
      /// <summary>
      /// Non-blocking form of SiteAddServices, with the same two-element argument array as the
      /// blocking call.
      /// </summary>
      public System.IAsyncResult BeginSiteAddServices(Minonex.WVH.OUKey site, Minonex.WVH.VirtualServiceInfo[] newServices, System.AsyncCallback callback, object asyncState)
      {
          return BeginInvoke("SiteAddServices", new object[] {
                    site,
                    newServices}, callback, asyncState);
      }
      
      public void EndSiteAddServices(System.IAsyncResult asyncResult)
      {
          EndInvoke(asyncResult);
      }
      
      /// <summary>
      /// Sends a SiteData object for the given site key. Nothing is returned, so the caller learns
      /// of rejection only through an exception.
      /// </summary>
      [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/SetSiteData", RequestNamespace = "http://minonex.com/MinonexProvengine/", ResponseNamespace = "http://minonex.com/MinonexProvengine/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
      public void SetSiteData(Minonex.WVH.OUKey site, Minonex.WVH.SiteData data)
      {
          Invoke("SetSiteData", new object[] {
                    site,
                    data});
      }
      
      /// <summary>
      /// Begin variant of SetSiteData. Call EndSetSiteData with its result to learn whether the
      /// update failed.
      /// </summary>
      public System.IAsyncResult BeginSetSiteData(Minonex.WVH.OUKey site, Minonex.WVH.SiteData data, System.AsyncCallback callback, object asyncState)
      {
          return BeginInvoke("SetSiteData", new object[] {
                    site,
                    data}, callback, asyncState);
      }
      
      public void EndSetSiteData(System.IAsyncResult asyncResult)
      {
          EndInvoke(asyncResult);
      }
      
      /// <summary>
      /// Reads one SiteInfo by site key. SiteInfo is also the type AddSite sends, so the same class
      /// travels in both directions.
      /// </summary>
      [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetSiteInfo", RequestNamespace = "http://minonex.com/MinonexProvengine/", ResponseNamespace = "http://minonex.com/MinonexProvengine/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
      public Minonex.WVH.SiteInfo GetSiteInfo(Minonex.WVH.OUKey site)
      {
          // Single-element array keyed by the parameter name "site", which becomes the wrapped
          // child element.
          object[] results = Invoke("GetSiteInfo", new object[] {
                    site});
          // A missing or nil return element arrives as null, so callers should check before using
          // the SiteInfo.
          return ((Minonex.WVH.SiteInfo)(results[0]));
      }
      
      public System.IAsyncResult BeginGetSiteInfo(Minonex.WVH.OUKey site, System.AsyncCallback callback, object asyncState)
      {
          return BeginInvoke("GetSiteInfo", new object[] {
                    site}, callback, asyncState);
      }
      
      /// <summary>
      /// Casts the first reply element exactly as the blocking GetSiteInfo does. A fault is thrown
      /// from here, not from BeginGetSiteInfo.
      /// </summary>
      public Minonex.WVH.SiteInfo EndGetSiteInfo(System.IAsyncResult asyncResult)
      {
          object[] results = EndInvoke(asyncResult);
          return ((Minonex.WVH.SiteInfo)(results[0]));
      }

      /// <summary>
      /// Sends only the site key. The request is identical in shape to SuspendSiteServices and
      /// RefreshSiteInfo, and it is told apart solely by its operation name and SOAPAction.
      /// </summary>
      [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ResumeSiteServices", RequestNamespace = "http://minonex.com/MinonexProvengine/", ResponseNamespace = "http://minonex.com/MinonexProvengine/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
      public void ResumeSiteServices(Minonex.WVH.OUKey site)
      {
          Invoke("ResumeSiteServices", new object[] {
                    site});
      }
      
      /// <summary>
      /// Begin variant of ResumeSiteServices. The request goes out unchanged, but errors appear
      /// only when EndResumeSiteServices is called.
      /// </summary>
      public System.IAsyncResult BeginResumeSiteServices(Minonex.WVH.OUKey site, System.AsyncCallback callback, object asyncState)
      {
          return BeginInvoke("ResumeSiteServices", new object[] {
                    site}, callback, asyncState);
      }
      
      public void EndResumeSiteServices(System.IAsyncResult asyncResult)
      {
          EndInvoke(asyncResult);
      }
      
      /// <summary>
      /// Takes an int and a bool besides the site key. Both are boxed into the object array. Their
      /// capitalised parameter names become capitalised element names on the wire, so their casing
      /// is part of the contract.
      /// </summary>
      [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/SuspendSiteServicesForCLI", RequestNamespace = "http://minonex.com/MinonexProvengine/", ResponseNamespace = "http://minonex.com/MinonexProvengine/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
      public void SuspendSiteServicesForCLI(Minonex.WVH.OUKey site, int ApplySettingsOn, bool IsSuspended)
      {
          // Order is site, ApplySettingsOn, IsSuspended. Swapping the int and bool entries would
          // fail at serialization because each slot is typed from the method signature.
          Invoke("SuspendSiteServicesForCLI", new object[] {
                    site,
                    ApplySettingsOn,
                    IsSuspended});
      }
      
      /// <summary>
      /// Begin variant. callback and asyncState trail the three operation arguments and are not
      /// part of the request body.
      /// </summary>
      public System.IAsyncResult BeginSuspendSiteServicesForCLI(Minonex.WVH.OUKey site, int ApplySettingsOn, bool IsSuspended, System.AsyncCallback callback, object asyncState)
      {
          return BeginInvoke("SuspendSiteServicesForCLI", new object[] {
                    site,
                    ApplySettingsOn,
                    IsSuspended}, callback, asyncState);
      }
      
      public void EndSuspendSiteServicesForCLI(System.IAsyncResult asyncResult)
      {
          EndInvoke(asyncResult);
      }
      
      /// <summary>
      /// Key-only variant next to SuspendSiteServicesForCLI. It sends none of that method's int or
      /// bool elements, and the service receives it under a different operation name.
      /// </summary>
      [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/SuspendSiteServices", RequestNamespace = "http://minonex.com/MinonexProvengine/", ResponseNamespace = "http://minonex.com/MinonexProvengine/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
      public void SuspendSiteServices(Minonex.WVH.OUKey site)
      {
          Invoke("SuspendSiteServices", new object[] {
                    site});
      }
      
      /// <summary>
      /// Non-blocking SuspendSiteServices. Use EndSuspendSiteServices with the returned
      /// IAsyncResult to wait and to surface faults.
      /// </summary>
      public System.IAsyncResult BeginSuspendSiteServices(Minonex.WVH.OUKey site, System.AsyncCallback callback, object asyncState)
      {
          return BeginInvoke("SuspendSiteServices", new object[] {
                    site}, callback, asyncState);
      }
      
      public void EndSuspendSiteServices(System.IAsyncResult asyncResult)
      {
          EndInvoke(asyncResult);
      }
      
      /// <summary>
      /// Sends the site key with a boolean forced flag as the second wrapped element. The flag is
      /// passed through as given, and whatever it changes happens on the service side.
      /// </summary>
      [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/DeleteSite", RequestNamespace = "http://minonex.com/MinonexProvengine/", ResponseNamespace = "http://minonex.com/MinonexProvengine/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
      public void DeleteSite(Minonex.WVH.OUKey site, bool forced)
      {
          // Index 0 is site and index 1 is forced. For example, DeleteSite(k, true) builds { k,
          // true }, which serializes as a site element followed by a forced element holding true.
          Invoke("DeleteSite", new object[] {
                    site,
                    forced});
      }
      
      /// <summary>
      /// Begin variant of DeleteSite, with the same two-element body.
      /// </summary>
      public System.IAsyncResult BeginDeleteSite(Minonex.WVH.OUKey site, bool forced, System.AsyncCallback callback, object asyncState)
      {
          return BeginInvoke("DeleteSite", new object[] {
                    site,
                    forced}, callback, asyncState);
      }
      
      public void EndDeleteSite(System.IAsyncResult asyncResult)
      {
          EndInvoke(asyncResult);
      }
      
      /// <summary>
      /// Creates a site from a SiteInfo plus a UserData. Unlike AddSiteTemplate and
      /// AddResellerTemplate it returns nothing, so the caller gets no key back from this call.
      /// </summary>
      [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/AddSite", RequestNamespace = "http://minonex.com/MinonexProvengine/", ResponseNamespace = "http://minonex.com/MinonexProvengine/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
      public void AddSite(Minonex.WVH.SiteInfo siteInfo, Minonex.WVH.UserData adminInfo)
      {
          // Two elements in parameter order, siteInfo then adminInfo. Those parameter names are
          // the element names the service sees.
          Invoke("AddSite", new object[] {
                    siteInfo,
                    adminInfo});
      }
      
      /// <summary>
      /// Non-blocking AddSite. As with the blocking form, EndAddSite returns no value and only
      /// completes or throws.
      /// </summary>
      public System.IAsyncResult BeginAddSite(Minonex.WVH.SiteInfo siteInfo, Minonex.WVH.UserData adminInfo, System.AsyncCallback callback, object asyncState)
      {
          return BeginInvoke("AddSite", new object[] {
                    siteInfo,
                    adminInfo}, callback, asyncState);
      }
      
      public void EndAddSite(System.IAsyncResult asyncResult)
      {
          EndInvoke(asyncResult);
      }
      
      /// <summary>
      /// Returns a SiteInfoList for a SearchObject. The fullDetail flag travels as a second element
      /// and is interpreted only by the service; the proxy treats true and false alike.
      /// </summary>
      [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetSiteInfoList", RequestNamespace = "http://minonex.com/MinonexProvengine/", ResponseNamespace = "http://minonex.com/MinonexProvengine/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
      public Minonex.WVH.SiteInfoList GetSiteInfoList(Minonex.Lib.DataBase.SearchObject search, bool fullDetail)
      {
          // For example, GetSiteInfoList(s, false) builds { s, false }, producing wrapped children
          // named search and fullDetail.
          object[] results = Invoke("GetSiteInfoList", new object[] {
                    search,
                    fullDetail});
          // The cast expects SiteInfoList, which is a different type from the SiteDataList
          // returned by GetSiteDataList even though both take a SearchObject.
          return ((Minonex.WVH.SiteInfoList)(results[0]));
      }
      
      public System.IAsyncResult BeginGetSiteInfoList(Minonex.Lib.DataBase.SearchObject search, bool fullDetail, System.AsyncCallback callback, object asyncState)
      {
          return BeginInvoke("GetSiteInfoList", new object[] {
                    search,
                    fullDetail}, callback, asyncState);
      }
      
      /// <summary>
      /// Must be given the IAsyncResult from BeginGetSiteInfoList. Casting its reply relies on that
      /// call having been made for this operation name.
      /// </summary>
      public Minonex.WVH.SiteInfoList EndGetSiteInfoList(System.IAsyncResult asyncResult)
      {
          object[] results = EndInvoke(asyncResult);
          return ((Minonex.WVH.SiteInfoList)(results[0]));
      }
      
      /// <summary>
      /// Same single SearchObject input as GetSiteTemplateInfoList, but it returns a SiteDataList
      /// and is routed by its own SOAPAction.
      /// </summary>
      [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetSiteDataList", RequestNamespace = "http://minonex.com/MinonexProvengine/", ResponseNamespace = "http://minonex.com/MinonexProvengine/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
      public Minonex.WVH.SiteDataList GetSiteDataList(Minonex.Lib.DataBase.SearchObject search)
      {
          object[] results = Invoke("GetSiteDataList", new object[] {
                    search});
          return ((Minonex.WVH.SiteDataList)(results[0]));
      }
      
      /// <summary>
      /// Begin variant of GetSiteDataList, with the same one-element body.
      /// </summary>
      public System.IAsyncResult BeginGetSiteDataList(Minonex.Lib.DataBase.SearchObject search, System.AsyncCallback callback, object asyncState)
      {
          return BeginInvoke("GetSiteDataList", new object[] {
                    search}, callback, asyncState);
      }
      
      public Minonex.WVH.SiteDataList EndGetSiteDataList(System.IAsyncResult asyncResult)
      {
          object[] results = EndInvoke(asyncResult);
          return ((Minonex.WVH.SiteDataList)(results[0]));
      }
      
      /// <summary>
      /// Reads one ResellerPlanInfo by PlanDefKey, the key type that AddResellerTemplate returns. A
      /// key obtained there can be passed straight back here.
      /// </summary>
      [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetResellerTemplateInfo", RequestNamespace = "http://minonex.com/MinonexProvengine/", ResponseNamespace = "http://minonex.com/MinonexProvengine/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
      public Minonex.WVH.ResellerPlanInfo GetResellerTemplateInfo(Minonex.WVH.PlanDefKey templateKey)
      {
          // The parameter name "templateKey" becomes the wrapped element name and is shared with
          // DeleteResellerTemplate.
          object[] results = Invoke("GetResellerTemplateInfo", new object[] {
                    templateKey});
          return ((Minonex.WVH.ResellerPlanInfo)(results[0]));
      }
      
      public System.IAsyncResult BeginGetResellerTemplateInfo(Minonex.WVH.PlanDefKey templateKey, System.AsyncCallback callback, object asyncState)
      {
          return BeginInvoke("GetResellerTemplateInfo", new object[] {
                    templateKey}, callback, asyncState);
      }
      
      /// <summary>
      /// Casts the first reply element to ResellerPlanInfo. A nil reply comes back as null.
      /// </summary>
      public Minonex.WVH.ResellerPlanInfo EndGetResellerTemplateInfo(System.IAsyncResult asyncResult)
      {
          object[] results = EndInvoke(asyncResult);
          return ((Minonex.WVH.ResellerPlanInfo)(results[0]));
      }
      
      /// <summary>
      /// Sends a whole ResellerPlanInfo with no separate key argument, so the service must identify
      /// the template from data inside info.
      /// </summary>
      [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/SetResellerTemplateInfo", RequestNamespace = "http://minonex.com/MinonexProvengine/", ResponseNamespace = "http://minonex.com/MinonexProvengine/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
      public void SetResellerTemplateInfo(Minonex.WVH.ResellerPlanInfo info)
      {
          Invoke("SetResellerTemplateInfo", new object[] {
                    info});
      }
      
      /// <summary>
      /// Begin variant of SetResellerTemplateInfo. EndSetResellerTemplateInfo only completes or
      /// throws.
      /// </summary>
      public System.IAsyncResult BeginSetResellerTemplateInfo(Minonex.WVH.ResellerPlanInfo info, System.AsyncCallback callback, object asyncState)
      {
          return BeginInvoke("SetResellerTemplateInfo", new object[] {
                    info}, callback, asyncState);
      }
      
      public void EndSetResellerTemplateInfo(System.IAsyncResult asyncResult)
      {
          EndInvoke(asyncResult);
      }
      
      /// <summary>
      /// Sends only the PlanDefKey. There is no forced flag here, unlike DeleteSite and
      /// SiteRemoveServices.
      /// </summary>
      [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/DeleteResellerTemplate", RequestNamespace = "http://minonex.com/MinonexProvengine/", ResponseNamespace = "http://minonex.com/MinonexProvengine/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
      public void DeleteResellerTemplate(Minonex.WVH.PlanDefKey templateKey)
      {
          Invoke("DeleteResellerTemplate", new object[] {
                    templateKey});
      }

      /// <summary>
      /// Non-blocking DeleteResellerTemplate, keyed the same way as the blocking call.
      /// </summary>
      public System.IAsyncResult BeginDeleteResellerTemplate(Minonex.WVH.PlanDefKey templateKey, System.AsyncCallback callback, object asyncState)
      {
          return BeginInvoke("DeleteResellerTemplate", new object[] {
                    templateKey}, callback, asyncState);
      }
      
      public void EndDeleteResellerTemplate(System.IAsyncResult asyncResult)
      {
          EndInvoke(asyncResult);
      }
      
      /// <summary>
      /// Creates a reseller template from a ResellerPlanInfo and returns its PlanDefKey, mirroring
      /// AddSiteTemplate for site plans.
      /// </summary>
      [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/AddResellerTemplate", RequestNamespace = "http://minonex.com/MinonexProvengine/", ResponseNamespace = "http://minonex.com/MinonexProvengine/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
      public Minonex.WVH.PlanDefKey AddResellerTemplate(Minonex.WVH.ResellerPlanInfo info)
      {
          // The single info element carries the whole template. The key in the reply is read from
          // results[0] below.
          object[] results = Invoke("AddResellerTemplate", new object[] {
                    info});
          return ((Minonex.WVH.PlanDefKey)(results[0]));
      }
      
      public System.IAsyncResult BeginAddResellerTemplate(Minonex.WVH.ResellerPlanInfo info, System.AsyncCallback callback, object asyncState)
      {
          return BeginInvoke("AddResellerTemplate", new object[] {
                    info}, callback, asyncState);
      }
      
      /// <summary>
      /// Casts the reply to PlanDefKey. Store it to call GetResellerTemplateInfo or
      /// DeleteResellerTemplate later.
      /// </summary>
      public Minonex.WVH.PlanDefKey EndAddResellerTemplate(System.IAsyncResult asyncResult)
      {
          object[] results = EndInvoke(asyncResult);
          return ((Minonex.WVH.PlanDefKey)(results[0]));
      }
      
      /// <summary>
      /// Returns a ResellerPlanInfoList for a SearchObject, the reseller counterpart of
      /// GetSiteTemplateInfoList.
      /// </summary>
      [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetResellerTemplateInfoList", RequestNamespace = "http://minonex.com/MinonexProvengine/", ResponseNamespace = "http://minonex.com/MinonexProvengine/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
      public Minonex.WVH.ResellerPlanInfoList GetResellerTemplateInfoList(Minonex.Lib.DataBase.SearchObject search)
      {
          object[] results = Invoke("GetResellerTemplateInfoList", new object[] {
                    search});
          return ((Minonex.WVH.ResellerPlanInfoList)(results[0]));
      }
      
      /// <summary>
      /// Begin variant of GetResellerTemplateInfoList. Its string must match the blocking method
      /// for the metadata lookup to succeed.
      /// </summary>
      public System.IAsyncResult BeginGetResellerTemplateInfoList(Minonex.Lib.DataBase.SearchObject search, System.AsyncCallback callback, object asyncState)
      {
          return BeginInvoke("GetResellerTemplateInfoList", new object[] {
                    search}, callback, asyncState);
      }
      
      public Minonex.WVH.ResellerPlanInfoList EndGetResellerTemplateInfoList(System.IAsyncResult asyncResult)
      {
          object[] results = EndInvoke(asyncResult);
          return ((Minonex.WVH.ResellerPlanInfoList)(results[0]));
      }
      
      /// <summary>
      /// Reads a ResellerInfo by OUKey. The same key type identifies sites elsewhere in this class,
      /// so the operation name is all that decides whether a key is treated as a reseller or a
      /// site.
      /// </summary>
      [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/GetResellerInfo", RequestNamespace = "http://minonex.com/MinonexProvengine/", ResponseNamespace = "http://minonex.com/MinonexProvengine/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
      public Minonex.WVH.ResellerInfo GetResellerInfo(Minonex.WVH.OUKey resellerKey)
      {
          object[] results = Invoke("GetResellerInfo", new object[] {
                    resellerKey});
          return ((Minonex.WVH.ResellerInfo)(results[0]));
      }
      
      /// <summary>
      /// Non-blocking GetResellerInfo. The ResellerInfo arrives through EndGetResellerInfo.
      /// </summary>
      public System.IAsyncResult BeginGetResellerInfo(Minonex.WVH.OUKey resellerKey, System.AsyncCallback callback, object asyncState)
      {
          return BeginInvoke("GetResellerInfo", new object[] {
                    resellerKey}, callback, asyncState);
      }
      
      public Minonex.WVH.ResellerInfo EndGetResellerInfo(System.IAsyncResult asyncResult)
      {
          object[] results = EndInvoke(asyncResult);
          return ((Minonex.WVH.ResellerInfo)(results[0]));
      }

      /// <summary>
      /// Sends only the reseller key. It is the reseller counterpart of ResumeSiteServices and is
      /// routed by its own SOAPAction.
      /// </summary>
      [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/ResumeReseller", RequestNamespace = "http://minonex.com/MinonexProvengine/", ResponseNamespace = "http://minonex.com/MinonexProvengine/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
      public void ResumeReseller(Minonex.WVH.OUKey resellerKey)
      {
          Invoke("ResumeReseller", new object[] {
                    resellerKey});
      }
      
      /// <summary>
      /// Begin variant of ResumeReseller. EndResumeReseller returns nothing and only rethrows a
      /// failure.
      /// </summary>
      public System.IAsyncResult BeginResumeReseller(Minonex.WVH.OUKey resellerKey, System.AsyncCallback callback, object asyncState)
      {
          return BeginInvoke("ResumeReseller", new object[] {
                    resellerKey}, callback, asyncState);
      }
      
      public void EndResumeReseller(System.IAsyncResult asyncResult)
      {
          EndInvoke(asyncResult);
      }

      /// <summary>
      /// Key-only suspend for a reseller, sending none of the extra int or bool arguments that
      /// SuspendResellerForCLI carries.
      /// </summary>
      [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/SuspendReseller", RequestNamespace = "http://minonex.com/MinonexProvengine/", ResponseNamespace = "http://minonex.com/MinonexProvengine/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
      public void SuspendReseller(Minonex.WVH.OUKey resellerKey)
      {
          Invoke("SuspendReseller", new object[] {
                    resellerKey});
      }
      
      /// <summary>
      /// Non-blocking SuspendReseller, with the same one-element body.
      /// </summary>
      public System.IAsyncResult BeginSuspendReseller(Minonex.WVH.OUKey resellerKey, System.AsyncCallback callback, object asyncState)
      {
          return BeginInvoke("SuspendReseller", new object[] {
                    resellerKey}, callback, asyncState);
      }
      
      public void EndSuspendReseller(System.IAsyncResult asyncResult)
      {
          EndInvoke(asyncResult);
      }
      
      /// <summary>
      /// Blocking only; this operation has no Begin/End pair in this class. Its parameter names are
      /// spelled ApplysettingsOn and IsSuspend, while the site variant uses ApplySettingsOn and
      /// IsSuspended. Element names follow parameter names, so the two operations send differently
      /// spelled elements, and neither spelling may be changed on its own.
      /// </summary>
      [System.Web.Services.Protocols.SoapHeaderAttribute("AuthInfoHeaderValue")]
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://minonex.com/MinonexProvengine/SuspendResellerForCLI", RequestNamespace = "http://minonex.com/MinonexProvengine/", ResponseNamespace = "http://minonex.com/MinonexProvengine/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
      public void SuspendResellerForCLI(Minonex.WVH.OUKey resellerKey, int ApplysettingsOn, bool IsSuspend)
      {
          // Order is resellerKey, ApplysettingsOn, IsSuspend, matching the signature. The int and
          // bool are boxed into the array like the site variant's arguments.
          Invoke("SuspendResellerForCLI", new object[] {
                    resellerKey,
                    ApplysettingsOn,
                    IsSuspend});
      }
  }
}
