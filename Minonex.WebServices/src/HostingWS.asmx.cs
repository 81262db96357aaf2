/*
 * Exposes hosting administration as SOAP web methods for sites, resellers, site users and user
 * templates, and for SQL Server databases, database tools, the license key and the text encoding
 * setting. Every web method first copies its username and password parameters into the AuthInfo
 * header. It then calls VerifyLogin with the roles it allows, and only then builds request data
 * and passes it to the backend through private wrappers, each of which names a backend method as a
 * string and calls InvokeMethod. Sites and resellers are changed through the nested SiteObject and
 * ResellerObject classes. Each holds a loaded or template-built copy in memory, records pending
 * changes as status markers, counters and flags, and turns them into backend calls in Save before
 * reloading itself. Util builds the SDK objects those classes send, and Utility reads the
 * one-letter status markers.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Text;

using Minonex.Lib;
using Minonex.Lib.WVH;
using Minonex.Lib.Backend;
using Minonex.Lib.DataBase;

using Minonex.ResourceManager;
using Minonex.WVH;

namespace Minonex.WebServices
{
	/// <remarks/>
	[WebService(Namespace="http://hosting.example/Provengine/")]
	public class HostingWS : PEConnectionProxyWrapper
	{
         #region webmethods

        #region Site_EIMethods
        /// <summary>
        /// Exports the listed sites through the backend. Credentials come from the body parameters,
        /// not the SOAP header. They are copied into AuthInfo so that every backend call made by
        /// this request carries them.
        /// </summary>
        [ WebMethod(false) , SoapHeader("AuthInfo")]
        public void ExportSite(SiteExportImport[] exportimportoptions, string username, string password)
        {
            AuthInfoHeader lo_tmpAuthInfo = new AuthInfoHeader();
            lo_tmpAuthInfo.username = username;
            lo_tmpAuthInfo.password = password;

            // AuthInfo must be set before VerifyLogin, because the backend reads the login from
            // this header.
            this.AuthInfo = lo_tmpAuthInfo;
            // Only administrators and resellers may export. Site administrators are rejected.
            VerifyLogin(new LoginRole[] { LoginRole.Administrator ,LoginRole.Reseller });
            ExportImportOptionsSite[] l_eios;
            // Passing true leaves the path empty for every entry.
            l_eios = this._PrepareOrgEIData(exportimportoptions, true);
            // The whole options array goes to the backend in one InvokeMethod call rather than one
            // call per site, so the request's sites are exported together and in the order the
            // caller listed them.
            this.ExportSites(l_eios);
        }

        /// <summary>
        /// Imports the listed sites. This is the same flow as ExportSite, except that each entry's
        /// ExportImportPath is passed through.
        /// </summary>
        [ WebMethod(false) , SoapHeader("AuthInfo")]
        public void ImportSite(SiteExportImport[] exportimportoptions, string username, string password)
        {
            // The credential pattern matches ExportSite, and the role list is the same, so any
            // caller who may export may also import.
            AuthInfoHeader lo_tmpAuthInfo = new AuthInfoHeader();
            lo_tmpAuthInfo.username = username;
            lo_tmpAuthInfo.password = password;

            this.AuthInfo = lo_tmpAuthInfo;
            VerifyLogin(new LoginRole[] { LoginRole.Administrator, LoginRole.Reseller });
            ExportImportOptionsSite[] l_eios;
            // Passing false makes the helper keep each entry's ExportImportPath.
            l_eios = this._PrepareOrgEIData(exportimportoptions, false);
            // Each option already carries pool 1, the loopback server and the WebHosting 2.0.0
            // service set by _PrepareOrgEIData. ImportSites receives the whole array in a single
            // backend call.
            this.ImportSites(l_eios);
        }

        #endregion

        #region Site_DeleteSite
        /// <summary>
        /// Deletes a site by short name, with the forced flag always set.
        /// </summary>
        [ WebMethod(false) , SoapHeader("AuthInfo")]
        public void DeleteSite(string siteshortname, string username, string password)
        {

            AuthInfoHeader lo_tmpAuthInfo = new AuthInfoHeader();
            lo_tmpAuthInfo.username = username;
            lo_tmpAuthInfo.password = password;

            this.AuthInfo = lo_tmpAuthInfo;

            // Administrators and resellers pass. A site administrator fails inside VerifyLogin, so
            // the delete below is never reached for that role.
            VerifyLogin(new LoginRole[] { LoginRole.Administrator, LoginRole.Reseller });

            // The forced flag is always true here, so the caller cannot ask for a non-forced
            // delete.
            this.DeleteSite(new OUKey(siteshortname), true);
        }
        #endregion

        #region Site_AddSite

        /// <summary>
        /// Creates a site from a site template. The general info and admin nodes are built as
        /// property lists because SiteData and UserData read them from EXMLNode form.
        /// </summary>
        [ WebMethod(false) , SoapHeader ("AuthInfo")]
        public void AddSite( Site site, string username,string password)
        {

            AuthInfoHeader lo_tmpAuthInfo = new AuthInfoHeader();
            lo_tmpAuthInfo.username = username;
            lo_tmpAuthInfo.password = password;

            this.AuthInfo = lo_tmpAuthInfo;

            // The role check runs before any template or pool lookup, so a rejected caller causes
            // no further backend reads.
            VerifyLogin(new LoginRole[] { LoginRole.Administrator, LoginRole.Reseller });

            // Every property is appended under its name attribute. SiteData and UserData are built
            // from these nodes, so each attribute value must match a property name those types
            // read.
            EXMLNode gennode = new EXMLNode("generalinfo");
            // prop is reused as a cursor. Each assignment below creates a new node before it is
            // filled, so every property appended to gennode is a separate object and no earlier
            // value is overwritten.
            EXMLNode prop = new EXMLNode("property");
            prop.AddAttribute("name", "DisplayName");
            prop.Text = site.DisplayName;
            gennode.AddElement(prop);
            prop = new EXMLNode("property");
            prop.AddAttribute("name", "Name");
            prop.Text = site.Name;
            gennode.AddElement(prop);
            prop = new EXMLNode("property");
            prop.AddAttribute("name", "ShortName");
            prop.Text = site.ShortName;
            gennode.AddElement(prop);
            prop = new EXMLNode("property");
            prop.AddAttribute("name", "TemplateName");
            prop.Text = site.TemplateName;
            gennode.AddElement(prop);
            prop = new EXMLNode("property");
            prop.AddAttribute("name", "ContactEmail");
            prop.Text = site.ContactEmail;
            gennode.AddElement(prop);

            // The admin node uses the same property layout as gennode but feeds UserData. Its
            // Password property carries the request value exactly as sent.
            EXMLNode admin = new EXMLNode("admin");
            prop = new EXMLNode("property");
            prop.AddAttribute("name", "DisplayName");
            prop.Text = site.AdminDisplayName;
            admin.AddElement(prop);
            prop = new EXMLNode("property");
            prop.AddAttribute("name", "UserName");
            prop.Text = site.AdminUserName;
            admin.AddElement(prop);
            prop = new EXMLNode("property");
            prop.AddAttribute("name", "Password");
            prop.Text = site.AdminPassword;
            admin.AddElement(prop);
            prop = new EXMLNode("property");
            prop.AddAttribute("name", "Email");
            prop.Text = site.AdminEmail;
            admin.AddElement(prop);



            // Administrative access and services are always switched on for a new site, whatever
            // the request holds.
            SiteData si = new SiteData(gennode);
            si.AdministrativeAccess = true;
            si.EnableServices = true;

            // UserData is built from the admin node, and Enabled is then set to true regardless of
            // the request, so the site's admin account is always created enabled.
            UserData userdata = new UserData(admin);
            userdata.Enabled = true;
            // The template name goes through unchanged. The SiteObject constructor tests only for
            // the empty string, so a null name is still passed on to the template lookup.
            String TemplateName = site.TemplateName;

            // This constructor loads the template and fills in the template's services, so the
            // WebHosting service config below already exists. An empty template name throws
            // "Invalid Template Name".
            SiteObject so = new SiteObject(TemplateName , si, userdata, this);

            // IpBased is reduced to one of two strings. The namebased and ipbased branches below
            // are therefore the only reachable ones, and the final else cannot be hit from this
            // input.
            string addressselection = "";
            if (site.IpBased == true)
                addressselection = "ipbased";
            else
                addressselection = "namebased";

            // NameOrIpBased becomes the IsIpbased config value: false for a name-based site and
            // true for an IP-based one.
            bool NameOrIpBased;
            string ipaddress = "";
            // ipselection starts true, and only the "auto" branch turns it off. For a name-based
            // site it stays true and ip stays empty, and both values are still written to the
            // service config below.
            bool ipselection = true;
 
            if (addressselection.ToLower() == "namebased")
            {
                NameOrIpBased = false;
            }
            else if (addressselection.ToLower() == "ipbased")
            {
                NameOrIpBased = true;
                // For an IP-based site, IpSelection must be given. "auto" in any letter case means
                // the backend picks the address. Any other value is used as the literal address.
                string s = site.IpSelection;

                // This check happens before anything is written to the backend. At this point the
                // SiteObject has only read the template, so a missing value leaves no partial site
                // behind.
                if (s == null) throw new MissingPropertyException();

                // With "auto", ipselection is false and ip stays empty. With an explicit address,
                // ipselection stays true.
                if (s.ToLower() == "auto") ipselection = false;
                else
                {
                    // s is already a string, so ToString returns the same text. An explicit
                    // address is stored exactly as sent, with no format check at this point.
                    ipaddress = s.ToString();
                }
            }
            else
                throw new MissingPropertyException();

            // Both strings must match the template's service entry exactly, because
            // GetServiceConfig compares name and version with string equality.
            String servicename = "WebHosting";
            String serviceversion = "2.0.0";
            
            // GetServiceConfig returns null when the template has no WebHosting 2.0.0 service, so
            // Add would then throw a NullReferenceException.
            Hashtable servicehash = so.GetServiceConfig(servicename, serviceversion);
            // Hashtable.Add throws ArgumentException if the template config already holds any of
            // these three keys.
            servicehash.Add("IPSelection", ipselection);
            servicehash.Add("IsIpbased", NameOrIpBased);
            servicehash.Add("ip", ipaddress);
            // SetServiceConfig places a new EDictionary built from this table on the matching
            // service, so the three added keys travel inside siteinfo to the backend AddSite call
            // on Save.
            so.SetServiceConfig(servicename, serviceversion, servicehash);
            // The site object was never loaded from the backend, so Save calls AddSite with the
            // collected site, admin and service data.
            so.Save();

        }




        #endregion


        #region Site_UpdateSite

        /// <summary>
        /// Updates a site's contact data, its admin user, its WebHosting config and its service
        /// components. Any failure is rethrown as a plain Exception carrying only the message,
        /// except a MissingPropertyException, which keeps its type.
        /// </summary>
        [ WebMethod(false) , SoapHeader ("AuthInfo")]
        public void UpdateSite( SiteForUpdate site, string username,string password)
        {
            AuthInfoHeader lo_tmpAuthInfo = new AuthInfoHeader();
            lo_tmpAuthInfo.username = username;
            lo_tmpAuthInfo.password = password;

            this.AuthInfo = lo_tmpAuthInfo;

            VerifyLogin(new LoginRole[] { LoginRole.Administrator, LoginRole.Reseller });
            // Everything after the role check runs inside this try block. Each backend write below
            // (admin user, site data, service config, components) is its own call, so one that
            // fails part way leaves the earlier writes in place.
            try
            {
                // The short name links all lookups below and is also the required suffix of the
                // admin user name.
                String ShortName = site.ShortName;
                // Create xml nodes for site info and admin info

                EXMLNode gennode = new EXMLNode("generalinfo");
                // prop is reused for each property. A new node is created for every entry, so each
                // child of gennode is distinct.
                EXMLNode prop = new EXMLNode("property");
                prop.AddAttribute("name", "DisplayName");
                prop.Text = site.DisplayName;
                gennode.AddElement(prop);
                prop = new EXMLNode("property");
                prop.AddAttribute("name", "ContactName");
                prop.Text = site.ContactName;
                gennode.AddElement(prop);
                prop = new EXMLNode("property");
                prop.AddAttribute("name", "ShortName");
                prop.Text = site.ShortName;
                gennode.AddElement(prop);
                prop = new EXMLNode("property");
                prop.AddAttribute("name", "ContactPhone");
                prop.Text = site.ContactPhone;
                gennode.AddElement(prop);
                prop = new EXMLNode("property");
                prop.AddAttribute("name", "ContactEmail");
                prop.Text = site.ContactEmail;
                gennode.AddElement(prop);

                // The admin node repeats the same four property names as AddSite, so UserData
                // reads them the same way.
                EXMLNode admin = new EXMLNode("admin");
                prop = new EXMLNode("property");
                prop.AddAttribute("name", "DisplayName");
                prop.Text = site.AdminDisplayName;
                admin.AddElement(prop);
                prop = new EXMLNode("property");
                prop.AddAttribute("name", "UserName");
                prop.Text = site.AdminUserName;
                admin.AddElement(prop);
                prop = new EXMLNode("property");
                prop.AddAttribute("name", "Password");
                prop.Text = site.AdminPassword;
                admin.AddElement(prop);
                prop = new EXMLNode("property");
                prop.AddAttribute("name", "Email");
                prop.Text = site.AdminEmail;
                admin.AddElement(prop);


                //Create site and user data for calling update function on admin class.

                SiteData sitedata = new SiteData(gennode);
                UserData adminuserdata = new UserData(admin);

                //Get admin information and if anythings changed update it

                string adminpassword = site.AdminPassword;
                // These plain copies of the request values are compared below with the stored
                // admin record to decide whether a rewrite is needed.
                string adminusername = site.AdminUserName;
                string displayname = site.AdminDisplayName;
                string adminmailid = site.AdminEmail;

                //checking whether it is a correct username or not.

                if (!adminusername.EndsWith("@" + ShortName))
                    throw new Exception("Incorrect user name");

                // The admin record is fetched only after the suffix check, so a user name outside
                // this site is rejected before the backend is queried. With short name "s1",
                // "admin@s1" passes and "admin@s2" fails.
                UserInfo userinfo = GetAdminUserInfo(new UserKey(adminusername));
                // The stored password is decrypted so it can be compared in plain form with the
                // one in the request.
                string decrypteduserpassword = Minonex.Lib.Backend.Util.SimpleDecrypt(userinfo.User.EPassword, Minonex.Lib.Backend.Util.USERPWD_KEY);

                // The admin record is rewritten only if the email, the full name or the password
                // differs from what is stored.
                if (userinfo.User.Email != adminmailid || userinfo.User.FullName != displayname || decrypteduserpassword != adminpassword)
                {
                    // The fetched record is changed in place and sent back whole, so any field not
                    // touched here keeps its stored value.
                    userinfo.User.Email = adminmailid;
                    userinfo.User.FullName = displayname;

                    // The display name is split on single spaces. "Ann Lee" gives first "Ann" and
                    // last "Lee". "Ann B Lee" also sets middle "B". A single word clears both
                    // middle and last names.
                    String[] name = displayname.Split(' ');
                    // name[0] always exists, because Split returns at least one element, even for
                    // an empty display name.
                    userinfo.User.FirstName = name[0];
                    // Words after the third are dropped, so "A B C D" keeps first "A", middle "B"
                    // and last "C". With exactly two words, only LastName is set, and the middle
                    // name keeps its stored value.
                    if (name.Length > 1)
                        if (name.Length > 2)
                        {
                            userinfo.User.MiddleName = name[1];
                            userinfo.User.LastName = name[2];
                        }

                        else
                            userinfo.User.LastName = name[1];
                    else
                    {
                        userinfo.User.MiddleName = "";
                        userinfo.User.LastName = "";
                    }

                    // Password is set only when it changed, so an unchanged password is not sent
                    // again.
                    if (decrypteduserpassword != adminpassword)
                        userinfo.User.Password = adminpassword;

                    // The serialized details hold the address fields. They are copied back onto
                    // User before User is serialized again into UserDetails, so a rewrite keeps
                    // the address that was stored.
                    if (userinfo.User.UserDetails != null)
                    {
                        // The as cast yields null when the details do not deserialize to UserData.
                        // The next line then throws, and the outer catch turns that into a plain
                        // Exception with only the message.
                        UserData tempuserdata = (MinonexFormatter.Deserialize(userinfo.User.UserDetails)) as UserData;
                        userinfo.User.Street = tempuserdata.Street;
                        userinfo.User.City = tempuserdata.City;
                        userinfo.User.State = tempuserdata.State;
                        userinfo.User.Country = tempuserdata.Country;
                        userinfo.User.Company = tempuserdata.Company;
                        userinfo.User.Department = tempuserdata.Department;
                        userinfo.User.Office = tempuserdata.Office;
                        userinfo.User.Phone = tempuserdata.Phone;
                        userinfo.User.Description = tempuserdata.Description;
                        userinfo.User.POBox = tempuserdata.POBox;
                        userinfo.User.Zip = tempuserdata.Zip;
                        // User is serialized after the email, names, password and address fields
                        // are all set, so the new UserDetails string holds the request changes
                        // together with the kept address.
                        string serializeuserdetails = MinonexFormatter.Serialize(userinfo.User);
                        userinfo.User.UserDetails = serializeuserdetails;
                    }
                    // A null old password is passed to the backend.
                    SetAdminUserData(userinfo.User, null);
                }

                //Updating Site info.

                SiteObject so = new SiteObject(ShortName,this);   //Calling constructor with limited parameters so as to retrive data
                // siteinfo is read here, before any service change. It is used both for the
                // contact update and later for the component presence checks in the first loop.
                SiteInfo siteinfo = new SiteInfo();
                siteinfo = GetSiteInfo(new OUKey(ShortName));

                SiteData sd = new SiteData();

                // Only the three contact fields are taken from the request node. Every other site
                // field keeps its stored value.
                sd = GetxmlSiteData(gennode);
                siteinfo.Site.ContactEmail = sd.ContactEmail;
                siteinfo.Site.ContactPhone = sd.ContactPhone;
                siteinfo.Site.ContactName = sd.ContactName;
                // The contact update is written in its own backend call before the WebHosting
                // config step, so it stays saved even if a later step throws.
                SetSiteData (new OUKey(ShortName), siteinfo.Site);


                //Getting service information from hashtable to update service.


                String SName = "WebHosting";
                String SVersion = "2.0.0";

                // This is the stored WebHosting config as loaded. The replacement below is built
                // only from the request, so any stored key that the request does not carry is
                // dropped.
                Hashtable serviceconfig = so.GetServiceConfig(SName, SVersion);
                // The new WebHosting config replaces the whole stored config. A null webhosting
                // gives an empty table.
                Hashtable newserviceconfig = GetWebHostingHT(site.webhosting);
                // The first object is released, so every later step works only on the freshly
                // loaded SiteObject.
                so = null;

                // A fresh SiteObject is loaded before the config is set, so the service config
                // change is saved against current backend state.
                so = new SiteObject(ShortName, this);
                // SetServiceConfig matches by exact name and version. If the site has no
                // WebHosting 2.0.0 service, nothing changes, and Save still sends the site data
                // and the unchanged services.
                so.SetServiceConfig(SName, SVersion, newserviceconfig);
                so.Save();


                //checking service components hashtable and forward to setservicecomponentconfig method.

                foreach (SvcComps sc in site.webhosting.ServiceComponents)
                {
                    // Name and version together identify the component in every SiteObject lookup.
                    // The presence test just below compares the name only.
                    string CName = sc.Name;
                    string CVersion = sc.Version;
                    // Gethashtable turns the request component into the table used both for a new
                    // component's config and for the merge with a stored config.
                    Hashtable SCconfig = sc.Gethashtable();
                    string Status = "";

                    // Enabled is reduced to "1" or "0". Only these two values are tested below.
                    if (sc.Enabled == true)
                        Status = "1";
                    else
                        Status = "0";

                    //service component enabled
                    if (Status == "1")
                    {
                        // Presence is checked in siteinfo, which was read before this loop. A
                        // component added earlier in the same loop is not seen by this check.
                        if (checkifsvcPresent(siteinfo, CName))
                        {
                            // This returns the component's config table held in so, not a copy, so
                            // changes made to it by GetFinalTable are changes to the object's own
                            // data.
                            Hashtable servicecontainer = so.GetServiceComponentConfig(SName, SVersion, CName, CVersion);
                            // An empty or null stored config is never overwritten here.
                            if (servicecontainer.Count > 0)
                            {
                                // GetFinalTable changes servicecontainer in place and returns it,
                                // so finalHashtable and servicecontainer are the same table. For
                                // example, stored {a:1, b:2} with request {a:5, c:9} becomes {a:5,
                                // b:2}.
                                Hashtable finalHashtable = GetFinalTable(SCconfig, servicecontainer);
                               
                                // The merged table is wrapped in a new EDictionary on the
                                // component. Save then sends it to the backend together with the
                                // site's other services through SiteUpdateServices.
                                so.SetServiceComponentConfig(SName, SVersion, CName, CVersion , servicecontainer);
                                // Saving inside the loop makes the SiteObject reload from the
                                // backend, so the next component's stored config is read from
                                // current state.
                                so.Save();

                            }
                        }
                        else
                        {
                            // Each addition is saved at once. Save reloads the object from the
                            // backend, so the next iteration works on fresh data.
                            so.AddServiceComponent(SName, SVersion, CName, CVersion, SCconfig);
                            // AddServiceComponent throws if the same name and version already
                            // exist under WebHosting 2.0.0, and it throws if the site has no such
                            // service.
                            so.Save();
                        }
                    }

                }
                // Second pass: it removes every component marked disabled. RemoveServiceComponent
                // throws when the component is not on the site, so a disabled entry must name an
                // existing component.
                foreach (SvcComps sc in site.webhosting.ServiceComponents)
                {
                    // The second pass starts after every addition and merge from the first pass
                    // has been saved, so removals see the updated site.
                    string CName = sc.Name;
                    string CVersion = sc.Version;
                    Hashtable SCconfig = sc.Gethashtable();
                    string Status = "";

                    if (sc.Enabled == true)
                        Status = "1";
                    else
                        Status = "0";
                    // service component disabled
                    if (Status == "0")
                    {
                        // RemoveServiceComponent only edits the in-memory component list. The Save
                        // that follows sends the changed service through SiteUpdateServices and
                        // reloads the object.
                        so.RemoveServiceComponent(SName, SVersion, CName, CVersion );
                        so.Save();
                    }


                }

            }
            catch (MissingPropertyException mpe)
            {
                // Rethrown with only the message, so callers still see the
                // MissingPropertyException type.
                throw new MissingPropertyException( mpe.Message);
            }
            catch (Exception e)
            {
                // Rethrowing as a plain Exception drops the original type and stack. Callers get
                // only the message text.
                throw new Exception( e.Message);
            }
        }

        #endregion

        /// <summary>
        /// Returns a site with its WebHosting configuration and the configuration of each known
        /// component.
        /// </summary>
        [ WebMethod(false) , SoapHeader ("AuthInfo")]
        public SiteInformation GetSiteInfo(string siteshortname ,string username, string password)
        {
            AuthInfoHeader lo_tmpAuthInfo = new AuthInfoHeader();
            lo_tmpAuthInfo.username = username;
            lo_tmpAuthInfo.password = password;

            this.AuthInfo = lo_tmpAuthInfo;

            VerifyLogin(new LoginRole[] { LoginRole.Administrator, LoginRole.Reseller });
            // site is the flat reply object. The backend SiteInfo is read once and copied into it
            // field by field.
            SiteInformation site = new SiteInformation();
            String siteshortname1 = siteshortname;
            SiteInfo si = new SiteInfo();
            // This call resolves to the private overload that takes an OUKey, which fetches the
            // site from the backend. The empty SiteInfo created above is replaced.
            si = GetSiteInfo(new OUKey(siteshortname1));
            SiteData sd = si.Site;
            Hashtable siteinfo = new Hashtable();

            //Get Site information and format it.

            site.DisplayName = sd.DisplayName;
            // The reply's DomainName takes the backend Name field, so the two sides use different
            // names for the same value.
            site.DomainName = sd.Name;
            site.ShortName = sd.ShortName;
            site.ContactName = sd.ContactName;
            site.ContactEmail = sd.ContactEmail;
            site.ContactPhone = sd.ContactPhone;

            site.AdminUserName = sd.AdminUserName;

            //Get WebHosting Service Information and format it.

            foreach (VirtualServiceInfo vsi in si.Services)
            {
                // A new WebHostingInfo is made for every service, and each one is assigned to
                // site.webhosting. A site with several services therefore returns only the last
                // one visited.
                WebHostingInfo whinfo = new WebHostingInfo();
                whinfo.Name = vsi.VirtualService.ServiceName;
                whinfo.Version = vsi.VirtualService.ServiceVersion;
                // The service's stored config is handed to SetConfig as loaded, with no filtering
                // of keys here.
                whinfo.SetConfig(vsi.VirtualService.config);
                
                // Components are visited in backend order. If a component name occurs twice, the
                // later one replaces the earlier one in its field of whinfo.
                for (int i = 0; i < vsi.VirtualServiceComponents.Length; i++)
                {
                  string s = vsi.VirtualServiceComponents[i].Name;
                  
                  // Component names not listed in this switch are skipped without an error.
                  switch (s)
                  {
                        // Each case builds the reply type for that component, copies name, version
                        // and config, and stores it in the single field of whinfo reserved for
                        // that component.
                        case "msdns":
                            msdnsinfo msdnsi = new msdnsinfo();
                            msdnsi.Name = vsi.VirtualServiceComponents[i].Name;
                            msdnsi.Version = vsi.VirtualServiceComponents[i].Version;
                            msdnsi.SetConfig(vsi.VirtualServiceComponents[i].config);
                            whinfo._msdnsinfo = msdnsi;
                            break;
                        case "msftpsvc":
                            msftpsvcinfo msftpsvci = new msftpsvcinfo();
                            msftpsvci.Name = vsi.VirtualServiceComponents[i].Name;
                            msftpsvci.Version = vsi.VirtualServiceComponents[i].Version;
                            msftpsvci.SetConfig(vsi.VirtualServiceComponents[i].config);
                            whinfo._msftpsvcinfo = msftpsvci;
                            break;
                        case "w3svc":
                            w3svcinfo w3svci = new w3svcinfo();
                            w3svci.Name = vsi.VirtualServiceComponents[i].Name;
                            w3svci.Version = vsi.VirtualServiceComponents[i].Version;
                            w3svci.SetConfig(vsi.VirtualServiceComponents[i].config);
                            whinfo._w3svcinfo = w3svci;
                            break;
                        case "frontpage":
                            frontpageinfo frontpagei = new frontpageinfo();
                            frontpagei.Name = vsi.VirtualServiceComponents[i].Name;
                            frontpagei.Version = vsi.VirtualServiceComponents[i].Version;
                            frontpagei.SetConfig(vsi.VirtualServiceComponents[i].config);
                            whinfo._frontpageinfo = frontpagei;
                            break;
                        case "coldfusion":
                            coldfusioninfo cfinfo = new coldfusioninfo();
                            cfinfo.Name = vsi.VirtualServiceComponents[i].Name;
                            cfinfo.Version = vsi.VirtualServiceComponents[i].Version;
                            cfinfo.SetConfig(vsi.VirtualServiceComponents[i].config);
                            whinfo._coldfusioninfo = cfinfo;
                            break;
                        case "mysql":
                            mysqlinfo mysqli = new mysqlinfo();
                            mysqli.Name = vsi.VirtualServiceComponents[i].Name;
                            mysqli.Version = vsi.VirtualServiceComponents[i].Version;
                            mysqli.SetConfig(vsi.VirtualServiceComponents[i].config);
                            whinfo._mysqlinfo = mysqli;
                            break;
                        case "mssql":
                            mssqlinfo mssqli = new mssqlinfo();
                            mssqli.Name = vsi.VirtualServiceComponents[i].Name;
                            mssqli.Version = vsi.VirtualServiceComponents[i].Version;
                            mssqli.SetConfig(vsi.VirtualServiceComponents[i].config);
                            whinfo._mssqlinfo = mssqli;
                            break;
                        case "perl":
                            perlinfo perli = new perlinfo();
                            perli.Name = vsi.VirtualServiceComponents[i].Name;
                            perli.Version = vsi.VirtualServiceComponents[i].Version;
                            perli.SetConfig(vsi.VirtualServiceComponents[i].config);
                            whinfo._perlinfo = perli;
                            break;
                        case "php":
                            phpinfo phpi = new phpinfo();
                            phpi.Name = vsi.VirtualServiceComponents[i].Name;
                            phpi.Version = vsi.VirtualServiceComponents[i].Version;
                            phpi.SetConfig(vsi.VirtualServiceComponents[i].config);
                            whinfo._phpinfo = phpi;
                            break;
                        case "urchin":
                            urchininfo urchini = new urchininfo();
                            urchini.Name = vsi.VirtualServiceComponents[i].Name;
                            urchini.Version = vsi.VirtualServiceComponents[i].Version;
                            urchini.SetConfig(vsi.VirtualServiceComponents[i].config);
                            whinfo._urchininfo = urchini;
                            break;
                        case "webalizer":
                            webalizerinfo webalizeri = new webalizerinfo();
                            webalizeri.Name = vsi.VirtualServiceComponents[i].Name;
                            webalizeri.Version = vsi.VirtualServiceComponents[i].Version;
                            webalizeri.SetConfig(vsi.VirtualServiceComponents[i].config);
                            whinfo._webalizerinfo = webalizeri;
                            break;
                        case "mail":
                            mailinfo maili = new mailinfo();
                            maili.Name = vsi.VirtualServiceComponents[i].Name;
                            maili.Version = vsi.VirtualServiceComponents[i].Version;
                            maili.SetConfig(vsi.VirtualServiceComponents[i].config);
                            whinfo._mailinfo = maili;
                            break;
                        case "filemanager":
                            filemanagerinfo filemanageri = new filemanagerinfo();
                            filemanageri.Name = vsi.VirtualServiceComponents[i].Name;
                            filemanageri.Version = vsi.VirtualServiceComponents[i].Version;
                            filemanageri.SetConfig(vsi.VirtualServiceComponents[i].config);
                            whinfo._filemanagerinfo = filemanageri;
                            break;
                        case "odbc":
                            odbcinfo odbci = new odbcinfo();
                            odbci.Name = vsi.VirtualServiceComponents[i].Name;
                            odbci.Version = vsi.VirtualServiceComponents[i].Version;
                            odbci.SetConfig(vsi.VirtualServiceComponents[i].config);
                            whinfo._odbcinfo = odbci;
                            break;
                        case "powertools":
                            powertoolsinfo powertoolsi = new powertoolsinfo();
                            powertoolsi.Name = vsi.VirtualServiceComponents[i].Name;
                            powertoolsi.Version = vsi.VirtualServiceComponents[i].Version;
                            powertoolsi.SetConfig(vsi.VirtualServiceComponents[i].config);
                            whinfo._powertoolsinfo = powertoolsi;
                            break;
                  }
                }
                site.webhosting = whinfo;
            }

            // When the site has no services, webhosting is left unset and only the site and
            // contact fields are returned.
            return site;
        }

        #region add_reseller
        /// <summary>
        /// Creates a reseller from a reseller template. Only administrators may call it.
        /// </summary>
        [ WebMethod(false) , SoapHeader ("AuthInfo")]
        public void AddReseller(Reseller reseller, string username, string password)
        {

            AuthInfoHeader lo_tmpAuthInfo = new AuthInfoHeader();
            lo_tmpAuthInfo.username = username;
            lo_tmpAuthInfo.password = password;

            this.AuthInfo = lo_tmpAuthInfo;

            // Only administrators may create resellers. Resellers and site administrators fail
            // inside VerifyLogin.
            VerifyLogin(new LoginRole[] { LoginRole.Administrator });

            // resellerdata is filled from the request and handed to the ResellerObject, which
            // keeps the same reference as resinfo.Reseller. That is why the flags set after
            // construction still take effect.
            ResellerData resellerdata = new ResellerData();

            resellerdata.DisplayName = reseller.DisplayName;
            resellerdata.Name = reseller.Name;
            resellerdata.ShortName = reseller.ShortName;
            resellerdata.ContactPhone = reseller.ContactPhone;
            resellerdata.ContactEmail = reseller.ContactEmail;


            // The reseller's login is built directly from request fields, unlike AddSite, which
            // builds its admin from property nodes.
            UserData userdata = new UserData();

            userdata.FullName = reseller.FullName;
            userdata.UserName = reseller.UserName;
            userdata.Password = reseller.Password;
            userdata.Email = reseller.Email;
            userdata.Enabled = true;

            // The template name is used as given. Only the empty string is rejected by the
            // ResellerObject constructor.
            String TemplateName = reseller.TemplateName;

            // The template is loaded and its services and quotas are turned into creation data. An
            // empty template name throws "Invalid Template Name".
            ResellerObject so = new ResellerObject(TemplateName , resellerdata , userdata , this);

            // These flags are set on resellerdata after the object is built. This works because
            // the object holds the same ResellerData reference it was given.
            resellerdata.AdministrativeAccess = true;
            resellerdata.EnableServices = true;

            // The object is marked as not yet created, so Save calls AddReseller.
            so.Save();


        }
        #endregion

        #region delete_reseller
        /// <summary>
        /// Removes a reseller identified by its short name, after a login check that admits
        /// administrators only.
        /// </summary>
        [ WebMethod(false) , SoapHeader ("AuthInfo")]
        public void DeleteReseller(string resellershortname , string username, string password)
        {
            AuthInfoHeader lo_tmpAuthInfo = new AuthInfoHeader();
            lo_tmpAuthInfo.username = username;
            lo_tmpAuthInfo.password = password;

            this.AuthInfo = lo_tmpAuthInfo;

            VerifyLogin(new LoginRole[] { LoginRole.Administrator });
            // The forced flag is always true for reseller deletion.
            this.DeleteReseller(new OUKey(resellershortname), true);
        }
        #endregion

        /// <summary>
        /// Updates a reseller's contact data and adds or revokes capacity in the "Base Pool" of
        /// WebHosting 2.0.0. reseller.Add set to 1 adds, and any other value revokes.
        /// </summary>
        [ WebMethod(false) , SoapHeader("AuthInfo")]
        public void UpdateReseller(ResellerForUpdate reseller , string username, string password)
        {

            AuthInfoHeader lo_tmpAuthInfo = new AuthInfoHeader();
            lo_tmpAuthInfo.username = username;
            lo_tmpAuthInfo.password = password;

            this.AuthInfo = lo_tmpAuthInfo;

            // Unlike UpdateSite, only administrators may update a reseller.
            VerifyLogin(new LoginRole[] { LoginRole.Administrator });

            try
            {
                // The short name is the key for every lookup and write below, from the reseller
                // info to the capacity object.
                String sname = reseller.ShortName;

                ResellerInfo resinfo = new ResellerInfo();
                ResellerData resdata = new ResellerData();

                try
                {
                    // A bad short name surfaces here with a message that asks the caller to check
                    // it.
                    resinfo = GetResellerInfo(new OUKey(sname));
                }
                catch(Exception e)
                {
                    // The backend message is appended straight after the period, with no space in
                    // between.
                    throw new Exception(String.Format("Could not obtain reseller info. Please verify the shortname.{0}" ,e.Message ));
                }
                ResellerServiceInfo[] resserviceinfo = GetResellerCapacity(new OUKey(sname), null);


                //Update Reseller Information

                resinfo.Reseller.ContactEmail = reseller.ContactEmail;
                resinfo.Reseller.ContactPhone = reseller.ContactPhone;
                resinfo.Reseller.ContactName = reseller.ContactName;
                resinfo.Reseller.DisplayName = reseller.DisplayName;
                // Contact fields and the display name are written first, in their own backend
                // call, before any capacity change is tried. They stay saved even if the capacity
                // step throws.
                SetResellerData(new OUKey(sname), resinfo.Reseller);

                //Update Reseller Capacity

                ResellerObject resel_obj = new ResellerObject(sname, this);
                Hashtable lastcapacity = new Hashtable();
                Hashtable newcapacity = new Hashtable();

                // The current limits in the "Base Pool" for WebHosting 2.0.0. An empty table means
                // the reseller has no capacity there yet.
                lastcapacity = resel_obj.GetCapacity("WebHosting", "2.0.0", "Base Pool");
                // This one-slot array is replaced with the seed array if seeding happens.
                QuotaData[] quotadata = new QuotaData[1];


                ArrayList qdata = new ArrayList();

                // del records that a seed delegation was made. isnegative records that a Bandwidth
                // value was adjusted for that seed.
                bool del = false;
                bool isnegative = false;
                // The list always holds every quota name built in GetServiceComponentsXMLNodes, so
                // every quota is sent on each update, whether or not the caller meant to change
                // it.
                EXMLNode[] QuotaNodes = GetServiceComponentsXMLNodes(reseller);
                string addrevoke = reseller.Add.ToString();
                
                // With no existing capacity there are no quota entries for AddCapacity or
                // RevokeCapacity to change. A bandwidth quota of 1.2 is delegated first to create
                // those entries.
                if (lastcapacity.Count == 0)
                {

                    del = true;

                    // The first quota type of the first quota group of the first listed service is
                    // used as the seed. This assumes that entry is the bandwidth quota.
                    ServiceInfo serviceinfo = resel_obj.sinfolist[0];
                    QuotaGroupDetails quotagroup = serviceinfo.QuotaGroups[0];
                    QuotaTypeData quotatype = quotagroup.quotaTypes[0];
                    QuotaData qd = new QuotaData();
                    // The seed quota takes its type id and group id from the first entries of the
                    // loaded service list.
                    qd.quotaTypeId = quotatype.id;
                    qd.quotaGroupId = quotagroup.quotaGroup.id;

                    // The seed is finite, with a limit of 1.2.
                    qd.isFinite = true;
                    qd.limit = 1.2;

                    qdata.Add(qd);

                    // The typed ToArray gives a QuotaData array that holds only the one seed
                    // entry.
                    quotadata = (QuotaData[])qdata.ToArray(typeof(QuotaData));
                    // Pool id 1 is taken as the source pool for the seed delegation.
                    PoolData pool = new PoolData(1);
                    // Only the group id is set on the group data, taken from the seed quota, so
                    // the delegation names the same group as its single quota.
                    QuotaGroupData quotagroupdata = new QuotaGroupData();
                    quotagroupdata.id = quotadata[0].quotaGroupId;
                    // The target is the OUID of the loaded reseller, so the seed lands on the
                    // reseller being updated.
                    DelegateCapacity(pool, quotagroupdata, resel_obj.resellerdata.OUID, quotadata);

                    // The reseller is loaded again so that the capacity list includes the seeded
                    // quota.
                    resel_obj = new ResellerObject(sname, this);
                    // The second read should now find the seeded quota, so the counters below
                    // start from the reloaded limits.
                    lastcapacity = resel_obj.GetCapacity("WebHosting", "2.0.0", "Base Pool");

                }

                foreach (EXMLNode qr in QuotaNodes)
                {

                    string quotaname;
                    // The quota name comes from the "quota" attribute set by
                    // GetServiceComponentsXMLNodes.
                    quotaname = qr.GetAttribute("quota");

                    // Every quota must have a value. An empty string stops the update before
                    // anything is changed.
                    if (qr.Text.Equals("")) throw new MissingPropertyException();

                    // After seeding, the 1.2 already delegated is subtracted from the requested
                    // bandwidth, so the total matches the request. Requesting 10 sends 8.8. A
                    // value of -1 means unlimited and is passed as is.
                    if (quotaname == "Bandwidth" && del != false)
                    {
                        isnegative = true;

                        // The test compares text, so only the exact text "-1" skips the
                        // subtraction.
                        if (qr.Text != "-1")
                            newcapacity[quotaname] = Convert.ToDouble(qr.Text) - 1.2;
                        else
                            newcapacity[quotaname] = Convert.ToDouble(qr.Text);

                    }
                    else
                        newcapacity[quotaname] = Convert.ToDouble(qr.Text);
                }

                // After seeding, if no bandwidth value was processed, -1.2 is sent so that the
                // seed is taken back.
                if (!isnegative)
                {
                    if (del)
                        newcapacity["Bandwidth"] = -1.2;
                }

                // AddCapacity and RevokeCapacity only change counters in memory. Nothing reaches
                // the backend until Save.
                if (addrevoke == "1")
                    resel_obj.AddCapacity("WebHosting", "2.0.0", newcapacity, "Base Pool");
                else
                    resel_obj.RevokeCapacity("WebHosting", "2.0.0", newcapacity, "Base Pool");



                // Control panel access is always switched on after an update.
                resel_obj.EnableControlPanel = true;

                // Save sends the collected delegations or revocations, then reloads the reseller.
                resel_obj.Save();

            }
            catch (MissingPropertyException)
            {
                // A new MissingPropertyException without the first one's message is thrown, so
                // callers see only the type.
                throw new MissingPropertyException();
            }
            catch (Exception e)
            {
                // Any other failure, including one from the capacity calls, reaches the caller as
                // a plain Exception with only the message text.
                throw new Exception(e.Message);
            }
        }


        /// <summary>
        /// Returns contact data and quota figures for a reseller. Each quota is a string of the
        /// form "sold,limit,usage", for example "0,Unlimited,3".
        /// </summary>
        [ WebMethod(false) , SoapHeader ("AuthInfo")]
        public ResellerForUpdate GetResellerInfo(string resellershortname , string username, string password)
        {

            AuthInfoHeader lo_tmpAuthInfo = new AuthInfoHeader();
            lo_tmpAuthInfo.username = username;
            lo_tmpAuthInfo.password = password;

            this.AuthInfo = lo_tmpAuthInfo;

            // Reading reseller details is limited to administrators, as is changing them.
            VerifyLogin(new LoginRole[] { LoginRole.Administrator });

            String sname = resellershortname;
                        
            ResellerInfo resinfo = new ResellerInfo();
            
            ResellerForUpdate resl = new ResellerForUpdate();

            try
            {
                // This call resolves to the protected overload that takes an OUKey, and the empty
                // ResellerInfo created above is replaced.
                resinfo = GetResellerInfo(new OUKey(sname));
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("Could not obtain reseller info. Please verify the shortname.{0}", e.Message));
            }

            // The usage summary is read before the capacity. It is later treated as a Hashtable to
            // find the number of sites.
            EDictionary resourceUsageSummary = GetResellerUsageSummary(new OUKey(sname));

            // No pool is passed. Each returned service carries its own quotas and its components'
            // quotas, and both are flattened into the reply below.
            ResellerServiceInfo[] resserviceinfo = GetResellerCapacity(new OUKey(sname), null);
            ResellerData resdata = resinfo.Reseller;


            // Get reseller information

            Hashtable resHash = new Hashtable();


            // The contact fields come straight from the stored reseller data. The quota fields are
            // filled by MapQuotaValues.
            resl.DisplayName = resdata.DisplayName;
            resl.ShortName = resdata.ShortName;
            resl.ContactName = resdata.ContactName;
            resl.ContactEmail =resdata.ContactEmail;
            resl.ContactPhone = resdata.ContactPhone;
           
           
            // Service and component quotas share one set of names here. MapQuotaValues writes by
            // quota name, so a later quota with the same name replaces an earlier one in the
            // reply.
            foreach ( ResellerServiceInfo res in resserviceinfo )
            {

                Hashtable hash = new Hashtable();

                hash = (Hashtable)res.Data.config;
                for (int i = 0; i < res.Quotas.Length; i++)
                {
                    // A missing subAllocated value is shown as "0".
                    if (res.Quotas[i].subAllocated == null) res.Quotas[i].subAllocated = 0;

                    // An infinite quota is shown as "Unlimited" instead of its numeric limit.
                    MapQuotaValues(ref resl, res.Quotas[i].quotaTypeData.name.ToString(), res.Quotas[i].subAllocated.ToString(), (res.Quotas[i].isFinite ? res.Quotas[i].limit.ToString() : "Unlimited"), res.Quotas[i].usage.ToString());
                }
                
                // Component quotas go through the same mapping. The per-component install counts
                // each land in their own reply field.
                for (int i = 0; i < res.ServiceComponents.Length; i++)
                {
                    Hashtable compHash = new Hashtable();

                    compHash = (Hashtable)res.ServiceComponents[i].config;
                    for (int j = 0; j < res.ServiceComponents[i].Quotas.Length; j++)
                    {
                        // As for service quotas, a null subAllocated is set to 0 before it is
                        // turned into text.
                        if (res.ServiceComponents[i].Quotas[j].subAllocated == null) res.ServiceComponents[i].Quotas[j].subAllocated = 0;

                        MapQuotaValues(ref resl, res.ServiceComponents[i].Quotas[j].quotaTypeData.name.ToString(), res.ServiceComponents[i].Quotas[j].subAllocated.ToString(), (res.ServiceComponents[i].Quotas[j].isFinite ? res.ServiceComponents[i].Quotas[j].limit.ToString() : "Unlimited"), res.ServiceComponents[i].Quotas[j].usage.ToString() );
                    }   

                }

            }

            //Get Created Capacity

            Hashtable sitesHash = new Hashtable();

            // The usage summary is used as a plain Hashtable. The "resellers" entry is dropped so
            // that only the site count remains.
            sitesHash = (Hashtable)resourceUsageSummary;
            // This removes the key equal to the value stored under "resellers". The named entry
            // itself is removed on the next line.
            sitesHash.Remove(sitesHash["resellers"]);
            sitesHash.Remove("resellers");

            // After the two removals, the remaining entries are walked, and each value overwrites
            // NumberOfSitesCreated in turn.
            IDictionaryEnumerator sitesdict = sitesHash.GetEnumerator();

            // Only the last remaining value is kept. If more than one entry is left, the result
            // depends on Hashtable enumeration order.
            while( sitesdict.MoveNext() )
                resl.NumberOfSitesCreated = sitesdict.Value.ToString();
           
            // Quota fields whose names were never returned keep their default values in the reply.
            return resl;
        }

        #region add_user
        /// <summary>
        /// Adds a user to the site of the calling site administrator. The fields are joined into
        /// one comma-separated record in the column order that constructUserInfo parses.
        /// </summary>
        [ WebMethod(false) , SoapHeader("AuthInfo")]
        public void AddUser(User user , string username , string password )
        {

            AuthInfoHeader lo_tmpAuthInfo = new AuthInfoHeader();
            lo_tmpAuthInfo.username = username;
            lo_tmpAuthInfo.password = password;

            this.AuthInfo = lo_tmpAuthInfo;

            // Only site administrators may add users.
            VerifyLogin(new LoginRole[] { LoginRole.SiteAdmin });

            // Column order: username, password, template, first, middle, last, admin, email,
            // phone, description, enabled, street, city, state, country, company, department,
            // office. Fields containing commas would shift every later column.
            String user1 = "";

            // The record starts with the login name and password, which constructUserInfo requires
            // to be non-blank.
            user1 = user.Username;
            user1= user1 +"," + user.Password;
            user1 = user1 + "," + user.Template;
            user1 = user1 + "," + user.FirstName;
            user1 = user1 + "," + user.MiddleName;
            user1 = user1 + "," + user.LastName;
            // Admin and Enabled are sent as their ToString text, such as "True". constructUserInfo
            // compares that text case-insensitively, so it reads back as true.
            user1 = user1 + "," + user.Admin.ToString();
            user1 = user1 + "," + user.Email;
            user1 = user1 + "," + user.Phone;
            user1 = user1 + "," + user.Description;
            user1 = user1 + "," + user.Enabled.ToString();
            user1 = user1 + "," + user.Street;
            user1 = user1 + "," + user.City;
            user1 = user1 + "," + user.State;
            user1 = user1 + "," + user.Country;
            user1 = user1 + "," + user.Company;
            user1 = user1 + "," + user.Department;
            // Office is the last of 18 columns. constructUserInfo reads index 17 without a length
            // check, so the record must always reach this column.
            user1 = user1 + "," + user.Office;
            
            //Get The shortname exactly

            string shortname = "";

            // The site is taken from the caller's login. "admin@site1" gives "site1". Without an
            // '@' after the first character, shortname stays empty.
            int index = username.IndexOf("@");
            if (index > 0)
                shortname = username.Substring(index + 1);
            
            
            SiteInfo si = new SiteInfo();

            si = GetSiteInfo(new OUKey(shortname));

            // The site's OUID ties the new user to the caller's site. constructUserInfo also uses
            // it to reload the site when matching template services.
            UserInfo userinfo = constructUserInfo(user1 , si.Site.OUID );

           
            // This resolves to the private overload that takes UserInfo. The UserKey returned by
            // the backend is not used here.
            AddUser(userinfo);

            
        }
        #endregion
        #region delete_user
        /// <summary>
        /// Deletes a user by name with the forced flag set. The caller's site is not checked here.
        /// </summary>
        [ WebMethod(false) , SoapHeader("AuthInfo")]
        public void DeleteUser(string name, string username, string password)
        {

            AuthInfoHeader lo_tmpAuthInfo = new AuthInfoHeader();
            lo_tmpAuthInfo.username = username;
            lo_tmpAuthInfo.password = password;

            this.AuthInfo = lo_tmpAuthInfo;

            // Only site administrators may delete users. The role check runs before the name is
            // used.
            VerifyLogin(new LoginRole[] { LoginRole.SiteAdmin });
            
            // The user key is built from the bare name argument. No site suffix is added here.
            DeleteUser(new UserKey(name), true);
        }
        #endregion

        /// <summary>
        /// Updates a user's profile and the component configs of their WebHosting service. Only
        /// components that the request supplies and that the caller's site has enabled are changed.
        /// </summary>
        [ WebMethod(false) , SoapHeader("AuthInfo")]
        public void UpdateUser(UserForUpdate user , string username, string password)
        {
            AuthInfoHeader lo_tmpAuthInfo = new AuthInfoHeader();
            lo_tmpAuthInfo.username = username;
            lo_tmpAuthInfo.password = password;

            this.AuthInfo = lo_tmpAuthInfo;

            // Updates are limited to site administrators. The site used below comes from their
            // login name, not from the request.
            VerifyLogin(new LoginRole[] { LoginRole.SiteAdmin });

            // Update user information

            String username11 = user.Username;
            // userdata starts empty, so any field not set below goes to SetUserData with its
            // default value.
            UserData userdata = new UserData();
            userdata.UserName = username11;
            userdata.FirstName = user.FirstName;
            userdata.MiddleName = user.MiddleName;
            userdata.LastName = user.LastName;

            // The middle name is included only when it is not blank. "Ann", "" and "Lee" give "Ann
            // Lee".
            if (userdata.MiddleName.Trim().Length > 0)
            {
                string[] name = { userdata.FirstName, userdata.MiddleName.Trim(), userdata.LastName };
                userdata.FullName = string.Join(" ", name);
            }
            else
            {
                string[] name = { userdata.FirstName, userdata.LastName };
                userdata.FullName = string.Join(" ", name);
            }

            string ss0 = user.Admin.ToString();
            // Admin counts as true for "1", "true" or "yes", in any case and with spaces around.
            // Every other value, including blank, counts as false.
            userdata.IsAdmin = (ss0.Trim() == "" ? false : ((ss0.Trim() == "1") ? true : ((ss0.Trim().ToLower() == "true") ? true : ((ss0.Trim().ToLower() == "yes") ? true : false))));
            // Email, phone and description are passed as sent, and blank values are not turned
            // into null as they are in constructUserInfo.
            userdata.Email = user.Email;
            userdata.Phone = user.Phone;
            userdata.Description = user.Description;

            String ss1 = user.Enabled.ToString();
            // Enabled is parsed with the same rule as Admin, so anything other than "1", "true" or
            // "yes" disables the user.
            userdata.Enabled = (ss1.Trim() == "" ? false : ((ss1.Trim() == "1") ? true : ((ss1.Trim().ToLower() == "true") ? true : ((ss1.Trim().ToLower() == "yes") ? true : false))));

            userdata.Street = user.Street;
            userdata.City = user.City;
            userdata.State = user.State;
            userdata.Country = user.Country;
            userdata.Company = user.Company;
            userdata.Department = user.Department;
            userdata.Office = user.Office;

            // The address fields are serialized into UserDetails, because the backend keeps them
            // there.
            string serializeuserdetails = MinonexFormatter.Serialize(userdata);
            // UserDetails is filled only after every address field is set, so the serialized text
            // matches the fields sent in the same call.
            userdata.UserDetails = serializeuserdetails;
            // A null old password is passed, as in the admin update of UpdateSite.
            this.SetUserData(userdata, null);

            // Update Site User

            string dsname = "";

            //calculating the shortname.

            int index = username.IndexOf("@");
            // The short name is taken from the caller's login, as in AddUser. "admin@site1" gives
            // "site1", and a login with no '@' after its first character leaves dsname empty.
            if (index > 0)
                dsname = username.Substring(index + 1);

            //getting userinfo first, so that we can add it later to useplaninfo
            UserInfo userinfo = GetUserInfo(new UserKey(username11));

            //getting service info and component enabled or not

            String servicename = "WebHosting";

            // The site lookup supplies both the list of components the site has and the virtual
            // ids used when a user component is created.
            SiteInfo si = GetSiteInfo(new OUKey(dsname));

            // These are the component names that the caller's site has under WebHosting. Only
            // these can be set on the user.
            ArrayList am = GetEnabledServiceComponents(si, servicename);

            // The service name is listed first, so that service passes the filter in the loop
            // below next to its components.
            ArrayList ab = new ArrayList();
            ab.Add(servicename);
            // Only components that the request sets to non-null appear as keys. w3svc maps to an
            // empty table.
            Hashtable ServiceComponentshash = GetServicComponentFromUser(user);
            IDictionaryEnumerator IDE = ServiceComponentshash.GetEnumerator();

            // A component is kept only if the request supplied it and the site has it.
            while (IDE.MoveNext())
            {
                string key = IDE.Key.ToString();
                // A null value skips the key. A name the site does not have under WebHosting is
                // also skipped, even if the request sent it.
                if (IDE.Value != null)
                    if (am.Contains(key))
                        ab.Add(key);

            }

            // The user's current component data is indexed by ServiceComponentID, so existing
            // entries are updated instead of added again.
            ListDictionary ld = new ListDictionary();//used to store SvcConfigIDs of user and service combination

            
            // Every component of every service the user holds is indexed, so ld covers all of the
            // user's services, not only WebHosting.
            foreach ( VirtualServiceUserInfo vsid in userinfo.Services)
                foreach( VirtualServiceComponentUserData vscd in vsid.Components )
                    ld[ vscd.ServiceComponentID.ID ] = vscd;
            
             
            VirtualServiceComponentUserData vscud = null;

            // The loop is driven by the site's services. A service the user does not hold is never
            // sent, because the update below needs an existing user service with the same name.
            foreach (VirtualServiceInfo svcinfo in si.Services)
            {
                if (!ab.Contains(svcinfo.Name)) continue;
                
                // al becomes the user's full component list for this service. Components not
                // selected are left out, so they drop out of the user's service when it is
                // updated.
                ArrayList al = new ArrayList();
                foreach (VirtualServiceComponentData component in svcinfo.VirtualServiceComponents)
                {
                   if (!ab.Contains(component.Name)) continue;

                   // The request table is looked up by the component name the site reports, the
                   // same name used as the key in GetServicComponentFromUser.
                   Hashtable comps = (Hashtable)ServiceComponentshash[((ExtendedComponentData)component).Name];

                   // The lookup uses ComponentID while the index above uses ServiceComponentID. A
                   // miss builds a new entry.
                   vscud = ld[component.ComponentID.ID] as VirtualServiceComponentUserData;

                   if (vscud == null)
                   {
                        vscud = new VirtualServiceComponentUserData();
                        vscud.ServiceComponentID = component.ServiceComponentID;
                        vscud.VirtualServiceComponentID = component.VirtualServiceComponentID;
                        vscud.Name = component.ComponentName;
                        vscud.Version = component.ComponentVersion;
                   }
                   // The component config is replaced with the request values. Settings not sent
                   // in the request are not kept.
                   vscud.config = new EDictionary(comps);
                   // Each selected component is added once, in the site's order, whether it was
                   // found in ld or newly built.
                   al.Add(vscud);
                }
                // The user's existing service entry with the same name gets the new component
                // list, and the backend is updated once per matching service.
                foreach( VirtualServiceUserInfo vsid in userinfo.Services )
                if( ((ComponentBundle)vsid).Name == ((ComponentBundle)svcinfo).Name )
                {
                    // The user's component list is replaced outright with al, so it becomes
                    // exactly the selected components.
                    vsid.Components = (VirtualServiceComponentUserData[])al.ToArray(typeof(VirtualServiceComponentUserData));
                    UserKey us = new UserKey(username11);
                    VirtualServiceUserInfo[] vs = new VirtualServiceUserInfo[1];
                    vs[0] = vsid;
                    // Only this one service is sent per call, so the backend is updated once for
                    // each service that matches.
                    UserUpdateServices( us , vs);
                    // Only the first user service with this name receives the new list.
                    break;
                }
            }
        }

        #region add_user_template
        /// <summary>
        /// Creates a user template for the caller's site from the components supplied in the
        /// request.
        /// </summary>
        [ WebMethod(false) , SoapHeader("AuthInfo")]
        public void AddUserTemplate(UserTemplate userTemplate, string username,string password)
        {
            AuthInfoHeader lo_tmpAuthInfo = new AuthInfoHeader();
            lo_tmpAuthInfo.username = username;
            lo_tmpAuthInfo.password = password;

            this.AuthInfo = lo_tmpAuthInfo;


            // Templates are created only by site administrators, and the site comes from their
            // login name.
            VerifyLogin(new LoginRole[] {LoginRole.SiteAdmin});

            String name = userTemplate.Name;
            String description = userTemplate.Description;
            // enabled is copied to the plan. constructUserInfo later refuses to use a template
            // whose plan is disabled.
            bool enabled = userTemplate.Enabled;

            string dsname = "";

            //calculating the shortname.

            int index = username.IndexOf("@");
            if (index > 0)
                dsname = username.Substring(index + 1);

            // The caller's site supplies the services and components that the template can
            // include.
            SiteInfo si = GetSiteInfo(new OUKey(dsname));

            // Created as UserPlanInfo and used as a PlanDefInfo to fill the common plan fields.
            PlanDefInfo userplaninfo = System.Activator.CreateInstance(typeof(UserPlanInfo)) as PlanDefInfo;

            // The plan is tied to the caller's site through its OUID.
            userplaninfo.Plan.OUID = si.Site.OUID;
            userplaninfo.Plan.Name = name;
            userplaninfo.Plan.Description = description;
            userplaninfo.Plan.Enabled = enabled;

            String servicename = "WebHosting";

            // Only components that the site has under WebHosting can enter the template.
            ArrayList am = GetEnabledServiceComponents(si, servicename);

            ArrayList ab = new ArrayList();
            ab.Add(servicename);
            // Keys are the component names the request filled. w3svc appears with an empty table.
            Hashtable ServiceComponentshash = GetServicComponentFromUserTemplate(userTemplate);
            IDictionaryEnumerator IDE = ServiceComponentshash.GetEnumerator();

            while (IDE.MoveNext())
            {
                string key = IDE.Key.ToString();
                if (IDE.Value != null)
                    if (am.Contains(key))
                        ab.Add(key);

            }


            // svci counts the filled service slots in ServiceList.
            int svci = 0;

            // Sized for all site services. Only those passing the filter are filled, so trailing
            // slots may stay null.
            userplaninfo.ServicePlanConfigs = new ServicePlanConfigInfo[si.Services.Length];

            foreach (VirtualServiceInfo svcinfo in si.Services)
            {
                if (!ab.Contains(svcinfo.Name)) continue;

                // svcci counts the filled component slots for the current service.
                int svcci = 0;
                ServicePlanConfigInfo svcplanconfiginfo = new ServicePlanConfigInfo();
                // The plan refers to the site service's ServiceID, not to its virtual service id.
                svcplanconfiginfo.ServicePlanConfig.ServiceID = svcinfo.VirtualService.ServiceID;

                // Sized by the number of selected components, which is the filter list minus the
                // service name itself.
                ServiceComponentPlanConfigData[] svccomponents = new ServiceComponentPlanConfigData[ab.Count - 1];

                foreach (VirtualServiceComponentData component in svcinfo.VirtualServiceComponents)
                {
                    if (!ab.Contains(component.Name)) continue;
                    Hashtable comps = (Hashtable)ServiceComponentshash[((ExtendedComponentData)component).Name];
                    ServiceComponentPlanConfigData compconfigdata = new ServiceComponentPlanConfigData();

                    // ComponentID is set first, and the assignment a few lines below replaces it.
                    compconfigdata.ServiceComponentID = component.ComponentID;
                    compconfigdata.Name = component.ComponentName;
                    compconfigdata.Version = component.ComponentVersion;
                    // Each component config records the template name it belongs to.
                    compconfigdata.PlanName = name;
                    // ServiceComponentID is set twice. This second assignment wins.
                    compconfigdata.ServiceComponentID = component.ServiceComponentID;
                    compconfigdata.ServiceID = component.ServiceID;
                    compconfigdata.ServiceName = component.ServiceName;
                    compconfigdata.ServiceVersion = component.ServiceVersion;
                    compconfigdata.config = new EDictionary(comps);
                    // Components are stored in the site's order, one slot per selected component.
                    svccomponents[svcci++] = compconfigdata;
                }
                // Slots not reached stay null in the component array.
                svcplanconfiginfo.ServiceComponentPlanConfigs = svccomponents;
                // Each filled service plan is placed at the next free index.
                userplaninfo.ServiceList[svci++] = svcplanconfiginfo;
                
            }

            // The cast back to UserPlanInfo holds, because the object was created as that type.
            // The PlanDefKey the backend returns is not used here.
            AddUserTemplate((UserPlanInfo)userplaninfo);

        }
        #endregion
        #region delete_user_template
        /// <summary>
        /// Finds the user template by exact name and deletes only the first match.
        /// </summary>
        [ WebMethod(false) , SoapHeader("AuthInfo")]
        public void DeleteUserTemplate(string userTemplateName , string username , string password )
        {
            AuthInfoHeader lo_tmpAuthInfo = new AuthInfoHeader();
            lo_tmpAuthInfo.username = username;
            lo_tmpAuthInfo.password = password;

            this.AuthInfo = lo_tmpAuthInfo;


            // Deleting templates is limited to site administrators.
            VerifyLogin(new LoginRole[] { LoginRole.SiteAdmin });

            SearchObject so = new SearchObject();
            so.AddComparison(new Comparison("Name", userTemplateName));
            // The search names the template, and the backend returns the plans that match it.
            UserPlanInfoList userplaninfolist = GetUserTemplateInfoList(so);
            
            ServiceBundle[] sBundleArray = userplaninfolist.plans;

            // When no plan has the exact name, the loop ends without a delete and without an
            // error.
            foreach (ServiceBundle sBundle in sBundleArray)
            {
                // Each plan's Data is read as PlanDefData to get its name and its PlanDefID.
                PlanDefData pddata = sBundle.Data as PlanDefData;

                // The name is checked again here, so that only an exact name match is deleted.
                if (pddata.Name == userTemplateName)
                {
                    // The key passed is the PlanDefID from the found plan, not the name.
                    DeleteUserTemplate(pddata.PlanDefID);
                    break;

                }

            }
            
        }

        #endregion
		
        #region addMSSQLDatabase

        /// <summary>
        /// Creates a SQL Server database on the caller's site. The name is prefixed with the site
        /// short name, with dots turned into underscores. Site "a.com" with name "x" gives
        /// "a_com_db___x".
        /// </summary>
        [ WebMethod(false) , SoapHeader("AuthInfo")]
        public void AddMSSQLDatabase(String DatabaseName, String username, String password)
        {
            AuthInfoHeader lo_tmpAuthInfo = new AuthInfoHeader();
            lo_tmpAuthInfo.username = username;
            lo_tmpAuthInfo.password = password;
            this.AuthInfo = lo_tmpAuthInfo;
            // Only site administrators can create databases, and their login name fixes the site.
            VerifyLogin(new LoginRole[] { LoginRole.SiteAdmin });
            string shortname = "";
            int index = username.IndexOf("@");
            if (index > 0)
                shortname = username.Substring(index + 1);
            SiteInfo si = new SiteInfo();
            // si is replaced by the backend result. The null test below then decides whether any
            // component is searched.
            si = this.GetSiteInfo(new OUKey(shortname));
            if (si != null)
            {

                DatabaseName = shortname.Replace(".", "_") + "_db___" + DatabaseName;
                // The call goes to the first "mssql" component found in each service. Without such
                // a component nothing happens and no error is raised.
                foreach (VirtualServiceInfo vsi in si.Services)
                {
                    foreach (VirtualServiceComponentData vmcd in vsi.VirtualServiceComponents)
                    {
                        if (vmcd.Name == "mssql")
                        {
                            // The backend method name and a one-element argument array go to
                            // InvokeSvcMethodOnSite, together with the component's virtual id.
                            object[] argument = { DatabaseName };
                            try
                            {
                                // The component's virtual id, not the site key, chooses which
                                // installation runs the method.
                                object var = this.InvokeSvcMethodOnSite(new VirtualServiceComponentKey(vmcd.VirtualServiceComponentID.ID), "AddMSSQLDatabase", argument);
                            }
                            catch (Exception e)
                            {
                                // The backend message is appended straight after "Cannot create
                                // database." with no space in between.
                                throw new Exception("Cannot create database." + e.Message);
                            }
                            // The break ends only the component loop. Another service with an
                            // "mssql" component would receive the call as well.
                            break;
                        }
                    }
                }
            }
        }
        #endregion

        #region DeleteMSSQLDatabase

        /// <summary>
        /// Deletes a SQL Server database. Unlike AddMSSQLDatabase, the name is passed as given,
        /// with no site prefix.
        /// </summary>
        [ WebMethod(false) , SoapHeader("AuthInfo")]
        public void DeleteMSSQLDatabase(String DatabaseName, String username, String password)
        {
            AuthInfoHeader lo_tmpAuthInfo = new AuthInfoHeader();
            lo_tmpAuthInfo.username = username;
            lo_tmpAuthInfo.password = password;
            this.AuthInfo = lo_tmpAuthInfo;
            // The same role and site rules as AddMSSQLDatabase apply.
            VerifyLogin(new LoginRole[] { LoginRole.SiteAdmin });
            string shortname = "";

            //Calculating the shortname from username
            int index = username.IndexOf("@");
            if (index > 0)
                shortname = username.Substring(index + 1);

            SiteInfo si = new SiteInfo();
            si = this.GetSiteInfo(new OUKey(shortname));
            if (si != null)
            {
                foreach (VirtualServiceInfo vsi in si.Services)
                {
                    foreach (VirtualServiceComponentData vmcd in vsi.VirtualServiceComponents)
                    {
                        if (vmcd.Name == "mssql" )
                        {
                            // The name is sent unchanged, so a caller must pass the full prefixed
                            // name that AddMSSQLDatabase produced, such as "a_com_db___x".
                            object[] argument = { DatabaseName };
                            try
                            {
                                // Deletion needs "EnableDBMgmt" set to a value that parses as
                                // true. A missing key or "false" throws, and a value that does not
                                // parse as a boolean also throws.
                                if ( vmcd.config["EnableDBMgmt"] == null || ! Boolean.Parse(vmcd.config["EnableDBMgmt"].ToString()) )
                                    throw new Exception("Microsoft SQL Server 2005 Database Management is not enabled for this site.");
                                
                                // This call runs only after the EnableDBMgmt test passes.
                                object var = this.InvokeSvcMethodOnSite(new VirtualServiceComponentKey(vmcd.VirtualServiceComponentID.ID), "DeleteMSSQLDatabase", argument);
                            }
                            catch (Exception e)
                            {
                                // Both the EnableDBMgmt failure and any backend failure are
                                // reported with the same prefix, followed straight by the inner
                                // message.
                                throw new Exception("Cannot Delete database." + e.Message);
                            }
                            // As in AddMSSQLDatabase, the break leaves only this service's
                            // component loop.
                            break;
                        }
                    }
                }
            }
        }

        #endregion

        #region AddDatabaseTool
        /// <summary>
        /// Adds a database tool. The enum is mapped to the type text the backend stores.
        /// </summary>
        [ WebMethod(false) , SoapHeader("AuthInfo")]
        public void AddDatabaseTool(DatabaseToolData databasetool, String username, String password)
        {
            AuthInfoHeader lo_tmpAuthInfo = new AuthInfoHeader();
            lo_tmpAuthInfo.username = username;
            lo_tmpAuthInfo.password = password;
            this.AuthInfo = lo_tmpAuthInfo;
            // Database tools are managed by administrators only.
            VerifyLogin(new LoginRole[] { LoginRole.Administrator });
            String toolname = databasetool.ToolName;
            String tooltype = "";

            // The enum is turned into the exact type text that GetDatabaseToolsList later
            // compares. All four tool methods use the same two strings.
            if (databasetool.ToolType == DatabaseToolType.MSSQL2005)
                tooltype = "Microsoft SQL Server 2005";

            if (databasetool.ToolType == DatabaseToolType.MySQL)
                tooltype = "MySQL";

            String tooltarget = databasetool.Target;
            String tooltargethelp = databasetool.HelpTarget;

            // Any enum value other than MSSQL2005 or MySQL leaves tooltype empty and is rejected
            // here.
            if ((tooltype != "Microsoft SQL Server 2005") && (tooltype != "MySQL"))
                throw new Exception("tooltype must be one of the following: \"Microsoft SQL Server 2005\" or \"MySQL\"");

            // The backend record is built fresh, so only the fields set here are sent with the
            // "add" action.
            DatabaseToolsData dbttd = new DatabaseToolsData();
            dbttd.ToolName = toolname;
            dbttd.ToolType = tooltype;
            dbttd.Target = tooltarget;
            dbttd.Helptarget = tooltargethelp;
            // Tools added here are always marked as user created.
            dbttd.SystemGenerated = 0;

            // The private overload sends the record with the action "add".
            EditDatabaseTool(dbttd, "add");
        }
        #endregion

        #region EditDatabaseTool
        /// <summary>
        /// Edits an existing tool found by ToolName. Only the first match is changed.
        /// </summary>
        [ WebMethod(false) , SoapHeader("AuthInfo")]
        public void EditDatabaseTool(DatabaseToolData databasetool, String username, String password)
        {
            AuthInfoHeader lo_tmpAuthInfo = new AuthInfoHeader();
            lo_tmpAuthInfo.username = username;
            lo_tmpAuthInfo.password = password;
            this.AuthInfo = lo_tmpAuthInfo;
            VerifyLogin(new LoginRole[] { LoginRole.Administrator });
            String toolname = databasetool.ToolName;
            String tooltype = "";

            if (databasetool.ToolType == DatabaseToolType.MSSQL2005)
                tooltype = "Microsoft SQL Server 2005";

            if (databasetool.ToolType == DatabaseToolType.MySQL)
                tooltype = "MySQL";

            String tooltarget = databasetool.Target;
            String tooltargethelp = databasetool.HelpTarget;

            // The tool is looked up by name before the type check, so a request with a bad type
            // still makes the backend search before it is rejected.
            SearchObject so = new SearchObject();
            so.AddComparison("ToolName", toolname);
            DatabaseToolsData[] dbtdata = this.GetDBToolsListForCLI("", so);

            if ((tooltype != "Microsoft SQL Server 2005") && (tooltype != "MySQL"))
                throw new Exception("tooltype must be one of the following: \"Microsoft SQL Server 2005\" or \"MySQL\"");

            // Only the first tool returned is edited, even when several share the name.
            if (dbtdata != null && dbtdata.Length > 0)
            {
                // System-generated tools cannot be changed.
                if (dbtdata[0].SystemGenerated == 1) throw new Exception("Cannot delete system generated tools.");

                // The name is written back unchanged, since the tool was found by it. Only the
                // type and the two targets really change.
                dbtdata[0].ToolName = toolname;
                dbtdata[0].ToolType = tooltype;
                dbtdata[0].Target = tooltarget;
                dbtdata[0].Helptarget = tooltargethelp;
                // The edited tool stays marked as user created.
                dbtdata[0].SystemGenerated = 0;

                // The private overload sends the changed record with the action "edit".
                EditDatabaseTool(dbtdata[0], "edit");
            }
            else
            {
                throw new Exception("Specified tool does not exist.");
            }

        }
        #endregion

        #region DeleteDatabaseTool
        /// <summary>
        /// Deletes a database tool found by name, after an administrator-only login check. System
        /// tools and unknown names are refused with an exception.
        /// </summary>
        [ WebMethod(false) , SoapHeader("AuthInfo")]
        public void DeleteDatabaseTool(string databasetoolname, String username, String password)
        {
            AuthInfoHeader lo_tmpAuthInfo = new AuthInfoHeader();
            lo_tmpAuthInfo.username = username;
            lo_tmpAuthInfo.password = password;
            this.AuthInfo = lo_tmpAuthInfo;
            VerifyLogin(new LoginRole[] { LoginRole.Administrator });
            String toolname = databasetoolname;
            SearchObject so = new SearchObject();
            so.AddComparison("ToolName", toolname);
            // Looks the tool up by name to get its numeric id, which the backend delete call
            // needs.
            DatabaseToolsData[] dbtdata = this.GetDBToolsListForCLI("", so);
            if (dbtdata != null && dbtdata.Length > 0)
            {
                // The same refusal text is used as in EditDatabaseTool.
                if (dbtdata[0].SystemGenerated == 1) throw new Exception("Cannot delete system generated tools.");

                // The numeric id is turned into text, because the backend delete call takes a
                // string id.
                this.DeleteDatabaseTool("" + dbtdata[0].ID.ID);
            }
            else
            {
                throw new Exception("Specified tool does not exist.");
            }

        }
        #endregion

        #region GetDatabaseToolsList
        /// <summary>
        /// Lists database tools of one type, or all tools when the type is All.
        /// </summary>
        [ WebMethod(false) , SoapHeader("AuthInfo")]
        public DatabaseToolData[] GetDatabaseToolsList(DatabaseToolType databasetooltype, String username, String password)
        {
            AuthInfoHeader lo_tmpAuthInfo = new AuthInfoHeader();
            lo_tmpAuthInfo.username = username;
            lo_tmpAuthInfo.password = password;
            this.AuthInfo = lo_tmpAuthInfo;
            // Listing tools is limited to administrators, like the other tool methods.
            VerifyLogin(new LoginRole[] { LoginRole.Administrator });
            String tooltype = "";
            DatabaseToolsData[] dbtdata;

            if (databasetooltype == DatabaseToolType.MSSQL2005)
                tooltype = "Microsoft SQL Server 2005";

            if (databasetooltype == DatabaseToolType.MySQL)
                tooltype = "MySQL";

            if (databasetooltype == DatabaseToolType.All)
                tooltype = "";

            // All maps to the empty type, which passes this test and chooses the unfiltered query
            // below.
            if ((tooltype != "Microsoft SQL Server 2005") && (tooltype != "MySQL") && (tooltype != ""))
                throw new Exception("tooltype must be one of the following: \"Microsoft SQL Server 2005\" or \"MySQL\" or blank[return all tools]");

            // No search object is passed, so this code applies no filter at all.
            if (tooltype == "")
                dbtdata = this.GetDBToolsListForCLI("", null);
            else
            {
                SearchObject so = new SearchObject();
                so.AddComparison("ToolType", tooltype);
                dbtdata = this.GetDBToolsListForCLI("", so);
            }
            // The result array has one slot per backend row. A row with an unknown type keeps the
            // enum's default ToolType.
            DatabaseToolData[] databaseToolsList = new DatabaseToolData[dbtdata.Length];
            int i = 0;

            foreach (DatabaseToolsData dbt in dbtdata)
            {
                DatabaseToolData databaseToolData = new DatabaseToolData();
                // The id is returned as text built from the backend key, the same form
                // DeleteDatabaseTool expects.
                databaseToolData.ID = "" + dbt.ID.ID;
                databaseToolData.ToolName = dbt.ToolName;
                databaseToolData.Target = dbt.Target;
                databaseToolData.HelpTarget = dbt.Helptarget;
                if (dbt.ToolType == "Microsoft SQL Server 2005") databaseToolData.ToolType = DatabaseToolType.MSSQL2005;
                if (dbt.ToolType == "MySQL") databaseToolData.ToolType = DatabaseToolType.MySQL;
                // i advances once per backend row, so every slot of the result array is filled.
                databaseToolsList[i++] = databaseToolData;
            }
            return databaseToolsList;
        }
        #endregion
        /// <summary>
        /// Sends a license key to the backend and returns its response text. Only administrators
        /// may call it.
        /// </summary>
        [ WebMethod(false) , SoapHeader("AuthInfo")]
        public string UpdateLicense(string licensekey,string username,string password)
        {
            AuthInfoHeader lo_tmpAuthInfo = new AuthInfoHeader();
            lo_tmpAuthInfo.username = username;
            lo_tmpAuthInfo.password = password;

            this.AuthInfo = lo_tmpAuthInfo;
            VerifyLogin(new LoginRole[] { LoginRole.Administrator });
            // Returns the backend's response message for the license key.
            string responsemessage = this.SetLicenseInformation(licensekey);
            return responsemessage;
        }

 

        #region SetEncodingType

        /// <summary>
        /// Stores the site-wide text encoding name under the "Settings" OU config.
        /// </summary>
        [ WebMethod(false) , SoapHeader("AuthInfo")]
        public void SetEncodingType(string EncodingType, string username, string password)
        {
            AuthInfoHeader lo_tmpAuthInfo = new AuthInfoHeader();
            lo_tmpAuthInfo.username = username;
            lo_tmpAuthInfo.password = password;

            this.AuthInfo = lo_tmpAuthInfo;

            // The encoding is a system-wide setting, so only administrators may change it.
            VerifyLogin(new LoginRole[] { LoginRole.Administrator});
            
            try
            {
                // GetEncoding throws for an unknown name, which stops the write. The result is
                // used only as that check.
                Encoding ecdobj = System.Text.Encoding.GetEncoding(EncodingType);
                // The current Settings config is read first, so the write below keeps its other
                // entries and replaces only encodingType.
                EDictionary encodinginfo = this.GetOUConfig("Settings", "None");
                encodinginfo["encodingType"] = EncodingType;
                // The name is stored exactly as the caller gave it, not in the canonical form held
                // by the Encoding object.
                this.SetOUConfig("Settings", "None", encodinginfo);
            }
            catch (Exception e) 
            {
                // Both an unknown encoding name and a backend failure are reported with this
                // prefix.
                throw new Exception("Could not set the encoding type. " + e.Message);
            }
        }
        #endregion
        
        #endregion


        #region privatemethods



        /// <summary>
        /// Returns the text of the first "property" child whose name attribute matches
        /// propertyname. Returns null when no such child exists, so callers get null rather than an
        /// empty string for a missing property.
        /// </summary>
        static String GetPropertyValue(EXMLNode node ,  String propertyname)
        {
            // The children are searched in the order GetElements returns them, so with duplicate
            // names the first one wins.
            EXMLNode[] properties = node.GetElements("property");

            foreach (EXMLNode n in properties)
            {
                if (n.GetAttribute("name").Equals(propertyname))
                {
                    return n.Text;
                }
            }

            return null;

        }

        /// <summary>
        /// Walks the incoming table and overwrites an entry in config only when config already has
        /// that key and its value differs. Keys that exist only in xml are never added, so the
        /// result keeps exactly the key set of config.
        /// </summary>
        private Hashtable GetFinalTable(Hashtable xml, Hashtable config)
        {
            
            IDictionaryEnumerator xmlHash = config.GetEnumerator();
            IDictionaryEnumerator xmlHash2 = xml.GetEnumerator();

           
            while (xmlHash2.MoveNext())
            {
                      
                // The ContainsKey test comes first so that the indexer is only read for keys that
                // exist. This keeps the Equals call off a missing entry.
                if (config.ContainsKey(xmlHash2.Key) && !config[xmlHash2.Key].Equals(xmlHash2.Value))
                {
                    // The new value is read from xml by the current key, which is the same value
                    // the enumerator holds.
                    config[xmlHash2.Key] = xml[xmlHash2.Key];
                }
            }
            // Returns the same config instance it was given, now changed in place, not a copy.
            return config;

        }


        /// <summary>
        /// Compares against ComponentName across every service of the site, not only WebHosting. A
        /// component of the same name under another service also counts as present.
        /// </summary>
        private bool checkifsvcPresent(SiteInfo si, string CompName)
        {

            // The search stops at the first match. A site with no services gives false.
            foreach ( VirtualServiceInfo vsinfo in si.Services)
            {
                for ( int j = 0 ; j < vsinfo.VirtualServiceComponents.Length ; j++)
                    if ( vsinfo.VirtualServiceComponents[j].ComponentName == CompName) 
                        
                        return true;

            }
            return false;
        }


        /// <summary>
        /// Builds the WebHosting service configuration from the request. A null webhosting gives an
        /// empty table, not null, so callers can always pass the result on.
        /// </summary>
        private Hashtable GetWebHostingHT(WebHosting webhosting)
        {
            // A fresh table is built on each call, so callers can hand it on without it being
            // shared.
            Hashtable configHashCollection = new Hashtable();

            if (webhosting == null)
                return configHashCollection;

            // These key names must match the keys the backend reads for the WebHosting service.
            // AddSite uses the same "IsIpbased", "IPSelection" and "ip" names.
            configHashCollection.Add("IsIpbased", webhosting.IsIpbased);
            configHashCollection.Add("IPSelection", webhosting.IPSelection);
            configHashCollection.Add("ip", webhosting.ip);
            // Quota and billing values are passed as the request holds them, with no range checks
            // here.
            configHashCollection.Add("BandwidthQuota", webhosting.BandwidthQuota);
            configHashCollection.Add("BillingCycleStartDay", webhosting.BillingCycleStartDay);
            configHashCollection.Add("BandwidthActionSendMail", webhosting.BandwidthActionSendMail);
            configHashCollection.Add("BandwidthCapped", webhosting.BandwidthCapped);
            // DiskQuota and MaxUsers complete the set of keys sent with every update.
            configHashCollection.Add("DiskQuota", webhosting.DiskQuota);
            // MaxUsers ends the fixed set of nine keys.
            configHashCollection.Add("MaxUsers", webhosting.MaxUsers);

            return configHashCollection;
        }

        /// <summary>
        /// Only the contact fields and Name are taken from the node. Every other SiteData member
        /// keeps its default.
        /// </summary>
        private SiteData GetxmlSiteData(EXMLNode sitexmlinfo)
        {
            // A new SiteData is built, so the result shares nothing with the node's other
            // properties.
            SiteData siteData = new SiteData();

            siteData.ContactEmail = GetPropertyValue(sitexmlinfo, "ContactEmail");
            siteData.ContactPhone = GetPropertyValue(sitexmlinfo, "ContactPhone");
            siteData.ContactName = GetPropertyValue(sitexmlinfo, "ContactName");

            // Name is filled from the DisplayName property, not from a Name property.
            siteData.Name = GetPropertyValue(sitexmlinfo, "DisplayName");

            // GetPropertyValue gives null for a missing property, so an absent contact field comes
            // back as null, not as an empty string.
            return siteData;
        }
        #region method_declaration
        /**********************************Remote methods*********************************/

        #region remote_site
        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        private void SetAdminUserData(UserData data, String oldpassword)
        {
            // Each wrapper packs its arguments, in order, into an object array and names the
            // backend method as a string. The string must match the backend method name, and the
            // array order must match its parameters.
            String methodName = "SetAdminUserData";
            Object[] invokeargs = { data, oldpassword };
            this.InvokeMethod(methodName, invokeargs);
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        private UserInfo GetAdminUserInfo(UserKey adminKey)
        {
            String methodName = "GetAdminUserInfo";
            Object[] invokeargs = { adminKey };
            // The result is cast to UserInfo, so any other returned type throws
            // InvalidCastException here.
            return (UserInfo)this.InvokeMethod(methodName, invokeargs);
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        private void DeleteSite(OUKey site, bool forced)
        {
            String methodName = "DeleteSite";
            // The forced flag is passed as the second argument. Both public callers set it to
            // true.
            Object[] invokeargs = { site, forced };
            this.InvokeMethod(methodName, invokeargs);
        }


        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        private void ImportSites(ExportImportOptionsSite[] exportimportoptions)
        {
            String methodName = "ImportSites";
            // The options array is sent as a single argument.
            Object[] invokeargs = { exportimportoptions};
            this.InvokeMethod(methodName, invokeargs);
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        private void ExportSites(ExportImportOptionsSite[] exportimportoptions)
        {
            String methodName = "ExportSites";
            Object[] invokeargs = { exportimportoptions };
            this.InvokeMethod(methodName, invokeargs);
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        private SiteInfo GetSiteInfo(OUKey site)
        {
            String methodName = "GetSiteInfo";
            Object[] invokeargs = { site };
            // Used by several public methods and by SiteObject to load and reload sites by key.
            return (SiteInfo)this.InvokeMethod(methodName, invokeargs);
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        private Object InvokeSvcMethodOnSite(VirtualServiceComponentKey vsc, String method, Object[] args)
        {
            String methodName = "InvokeSvcMethodOnSite";
            // The component method name and its arguments travel as the second and third elements
            // of the outer argument array.
            Object[] invokeargs = { vsc, method, args };
            return this.InvokeMethod(methodName, invokeargs);
        }

        /// <summary>
        /// Resolves the caller from the AuthInfo header already placed on this instance, so every
        /// web method assigns AuthInfo before calling this.
        /// </summary>
        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        private void VerifyLogin(LoginRole[] validloginroles)
        {
            String methodName = "VerifyLogin";
            Object[] invokeargs = { };
            // The backend throws here on bad credentials, so the role check below only runs for a
            // logged-in caller.
            LoginInfo loginfo = (LoginInfo)this.InvokeMethod(methodName, invokeargs);

            // The license is checked on every call, after the login succeeds and before the role
            // test, so an invalid license blocks even permitted roles.
            methodName = "ValidateLicenseForCLI";
            // ValidateLicenseForCLI is also sent with no arguments. Its result is ignored, so only
            // an exception from it stops the call.
            invokeargs = new object[0];
            this.InvokeMethod(methodName, invokeargs);

            // The caller passes only if its single role appears in the allowed list. An empty list
            // always ends in the exception below.
            foreach (LoginRole lr in validloginroles)
                if (loginfo.role == lr) return;

            // This is reached when no listed role equals the caller's role. For example, a
            // SiteAdmin calling AddReseller fails, because that list holds only Administrator.
            throw new Exception("User is not allowed to perform this operation");
        }

        /// <summary>
        /// Turns the SOAP request entries into backend export or import options, with one entry per
        /// site in the same order.
        /// </summary>
        private ExportImportOptionsSite[] _PrepareOrgEIData(SiteExportImport[] exportimportoptions, bool IsExport)
        {
            // The result length equals the input length. An empty input gives an empty array, and
            // a null input throws on Length.
            ExportImportOptionsSite[] lo_eios = new ExportImportOptionsSite[exportimportoptions.Length];
            Hashtable servicenames = new Hashtable();
            // counter follows the foreach position, so each option keeps the index of its input
            // entry.
            int counter = 0;
            ExportImportOptionsSite eios;
            foreach (SiteExportImport ce in exportimportoptions)
            {
                // Each entry gets its own options and its own one-element array.
                SiteServiceOptions[] siteserviceoptions = new SiteServiceOptions[1];
                SiteServiceOptions siteservicesoptions = new SiteServiceOptions();
                siteservicesoptions.ServiceName = "WebHosting";
                siteservicesoptions.ServiceVersion = "2.0.0";
                // ConfigOnly is the one per-service setting taken from the request.
                siteservicesoptions.ConfigOnly = ce.ConfigOnly;
                // Pool 1 and the loopback server are fixed for every site. Only ConfigOnly comes
                // from the request.
                siteservicesoptions.PoolID = 1;
                siteservicesoptions.Server = "127.0.0.1";

                // The site is named by its short name in the options object.
                string shortname = ce.SiteShortName;
                string ssp = "";

                // The path is used only on import. On export an empty path is passed and the
                // backend decides the location.
                if (IsExport == false)
                    ssp = ce.ExportImportPath;

                // The single service option for this site is placed in its own array.
                siteserviceoptions[0] = siteservicesoptions;

                // The last argument is always false. All services are then forced on through
                // WithAllServices below.
                eios = new ExportImportOptionsSite(shortname, ssp, siteserviceoptions, false);
                // WithAllUsers comes from the request. WithAllServices is fixed to true.
                eios.WithAllUsers = ce.WithAllUsers;
                eios.WithAllServices = true;
                lo_eios[counter] = eios;
                counter++;

            }

            return lo_eios;
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        protected internal SitePlanInfo GetSiteTemplateInfo(PlanDefKey templateKey)
        {
            // SiteObject supplies the key with the kind "Site".
            String methodName = "GetSiteTemplateInfo";
            Object[] invokeargs = { templateKey };
            return (SitePlanInfo)this.InvokeMethod(methodName, invokeargs);
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        protected internal void ResumeVirtualService(VirtualServiceKey vskey)
        {
            // SiteObject.Save calls this for each service whose recorded status is true.
            String methodName = "ResumeVirtualService";
            Object[] invokeargs = { vskey };
            this.InvokeMethod(methodName, invokeargs);
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        protected internal void SuspendVirtualService(VirtualServiceKey vskey)
        {
            // SiteObject.Save calls this for each service whose recorded status is false.
            String methodName = "SuspendVirtualService";
            Object[] invokeargs = { vskey };
            this.InvokeMethod(methodName, invokeargs);
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        protected internal void SetSiteData(OUKey site, SiteData data)
        {
            // Called by UpdateSite and SiteObject.Save, with the site key first and the data
            // second.
            String methodName = "SetSiteData";
            Object[] invokeargs = { site, data };
            this.InvokeMethod(methodName, invokeargs);
            return;
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        protected internal void SiteAddServices(OUKey site, VirtualServiceInfo[] newServices)
        {
            // SiteObject.Save passes the services whose status entry ends in "A".
            String methodName = "SiteAddServices";
            Object[] invokeargs = { site, newServices };
            this.InvokeMethod(methodName, invokeargs);
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        protected internal void SiteRemoveServices(OUKey site, VirtualServiceKey[] deadServices, bool forced)
        {
            // SiteObject.Save always passes true as the forced flag.
            String methodName = "SiteRemoveServices";
            Object[] invokeargs = { site, deadServices, forced };
            this.InvokeMethod(methodName, invokeargs);
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        protected internal void SiteUpdateServices(OUKey site, VirtualServiceInfo[] existingServices)
        {
            // This receives the services that were neither added nor removed in the same Save.
            String methodName = "SiteUpdateServices";
            Object[] invokeargs = { site, existingServices };
            this.InvokeMethod(methodName, invokeargs);
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        protected internal void AddSite(SiteInfo siteInfo, UserData adminInfo)
        {
            // SiteObject.Save calls this for a site not yet created. The admin user data is sent
            // together with the site.
            String methodName = "AddSite";
            Object[] invokeargs = { siteInfo, adminInfo };

            this.InvokeMethod(methodName, invokeargs);
        }
        #endregion

        #region remote_databasetools

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        private void EditDatabaseTool(DatabaseToolsData data, String action)
        {
            // action is "add" or "edit", as passed by the public tool methods.
            String methodName = "EditDatabaseTool";
            Object[] invokeargs = { data, action };
            this.InvokeMethod(methodName, invokeargs);
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        private DatabaseToolsData[] GetDBToolsListForCLI(String tooltype, SearchObject search)
        {
            // The first argument is always the empty string from the callers in this class. The
            // search object may be null.
            String methodName = "GetDBToolsListForCLI";
            Object[] invokeargs = { tooltype, search };
            return (DatabaseToolsData[])this.InvokeMethod(methodName, invokeargs);
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        private void DeleteDatabaseTool(string id)
        {
            // The id arrives as text, built from the tool's numeric key.
            String methodName = "DeleteDatabaseTool";

            Object[] invokeargs = { id };

            this.InvokeMethod(methodName, invokeargs);
        }

        #endregion

        #region remote_license
        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        private String SetLicenseInformation(String licenseFile)
        {
            String methodName = "SetLicenseInformation";
            Object[] invokeargs = { licenseFile };
            // The backend returns a license object, and only its ResponseMessage is passed back.
            Minonex.WVH.License licobject = (Minonex.WVH.License)this.InvokeMethod(methodName, invokeargs);
            return (licobject.ResponseMessage);
        }

        #endregion
        #region remote_settings
        

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        private void SetOUConfig(String name, String category, EDictionary data)
        {
            // SetEncodingType calls this with name "Settings" and category "None".
            String methodName = "SetOUConfig";
            Object[] invokeargs = { name, category, data };
            this.InvokeMethod(methodName, invokeargs);
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        private EDictionary GetOUConfig(String name, String category)
        {
            // The returned EDictionary is edited and sent back by SetEncodingType.
            String methodName = "GetOUConfig";
            Object[] invokeargs = { name, category };
            return (EDictionary)this.InvokeMethod(methodName, invokeargs);
        }
        #endregion
        #endregion

        /// <summary>
        /// Turns the components in the template into name-to-config tables. A component left null
        /// in the request is left out. "w3svc" is included with an empty config.
        /// </summary>
        private Hashtable GetServicComponentFromUserTemplate(UserTemplate ut)
        {
            // st maps each component name to its config table. Callers use its keys to decide
            // which components to include.
            Hashtable st = new Hashtable();
            Hashtable correspondingCollection=null;

            if (ut.w3svc != null)
            {

                 correspondingCollection = new Hashtable();
                 st.Add("w3svc" , correspondingCollection);

            }

            if (ut.msftpsvc != null)
            {
                correspondingCollection = new Hashtable();
                // The four FTP settings are copied by name, and these key names become the
                // component's config keys.
                correspondingCollection.Add("IISPermRead", ut.msftpsvc.IISPermRead );
                correspondingCollection.Add("IISPermWrite", ut.msftpsvc.IISPermWrite);
                correspondingCollection.Add("UserLog", ut.msftpsvc.UserLog);
                correspondingCollection.Add("ContentUploader", ut.msftpsvc.ContentUploader);

                st.Add("msftpsvc", correspondingCollection);
            }

            if (ut.frontpage != null)
            {
                correspondingCollection = new Hashtable();
                // Only the upload setting is carried for this component.
                correspondingCollection.Add("ContentUploader", ut.frontpage.ContentUploader);

                st.Add("frontpage", correspondingCollection);
            }

            if (ut.mail != null)
            {
                correspondingCollection = new Hashtable();
                // The three mail options become the mail component's config keys.
                correspondingCollection.Add("UserEnableWebAccess", ut.mail.UserEnableWebAccess);
                correspondingCollection.Add("UserEnableForwards", ut.mail.UserEnableForwards);
                correspondingCollection.Add("UserEnableAutoresponders", ut.mail.UserEnableAutoresponders);

                st.Add("mail", correspondingCollection);
            }

            return st;
        }

        /// <summary>
        /// Returns the component names of the named service on the site. An empty list means the
        /// site does not have that service.
        /// </summary>
        private ArrayList GetEnabledServiceComponents(SiteInfo siteInfo, string servicename)
        {
            // A site without the named service gives an empty list.
            ArrayList arraylist = new ArrayList();

            // If several services share the name, all of them add their components, so names can
            // repeat in the list.
            foreach (VirtualServiceInfo vsinfo in siteInfo.Services)
                if (((ComponentBundle)vsinfo).Name == servicename)
                {
                    foreach (VirtualServiceComponentData vscinfo in vsinfo.VirtualServiceComponents)
                        arraylist.Add(vscinfo.ComponentName);
                }

            return arraylist;
        }



        #region remote_usertemplate
        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        private PlanDefKey AddUserTemplate(UserPlanInfo info)
        {
            // The backend returns the new template's key.
            string methodName = "AddUserTemplate";
            object[] invokeargs = { info };
            return (PlanDefKey)(this.InvokeMethod(methodName, invokeargs));
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        private UserPlanInfoList GetUserTemplateInfoList(SearchObject search)
        {
            string methodName = "GetUserTemplateInfoList";
            // UserPlanInfoList exposes its plans as ServiceBundle entries.
            object[] invokeargs = { search };
            return (UserPlanInfoList)(this.InvokeMethod(methodName, invokeargs));
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        private void DeleteUserTemplate(PlanDefKey templateKey)
        {
            // The key passed is the PlanDefID of a found plan.
            string methodName = "DeleteUserTemplate";
            object[] invokeargs = { templateKey };
            this.InvokeMethod(methodName, invokeargs);
        }
        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        private UserPlanInfo GetUserTemplateInfo(PlanDefKey templateKey)
        {
            // constructUserInfo uses this to read a template by name and kind.
            string methodName = "GetUserTemplateInfo";
            object[] invokeargs = { templateKey };
            return (UserPlanInfo)(this.InvokeMethod(methodName, invokeargs));
        }
        #endregion
        //readymade code for service component hashtable.
        private Hashtable GetServicComponentFromUser(UserForUpdate ut)
        {
            // Builds from the user update request the same name-to-config table that
            // GetServicComponentFromUserTemplate builds. A null component is left out, and w3svc
            // gets an empty table.
            Hashtable st = new Hashtable();
            Hashtable correspondingCollection = null;

            if (ut.w3svc != null)
            {

                correspondingCollection = new Hashtable();
                st.Add("w3svc", correspondingCollection);

            }

            if (ut.msftpsvc != null)
            {
                correspondingCollection = new Hashtable();
                correspondingCollection.Add("IISPermRead", ut.msftpsvc.IISPermRead);
                correspondingCollection.Add("IISPermWrite", ut.msftpsvc.IISPermWrite);
                correspondingCollection.Add("UserLog", ut.msftpsvc.UserLog);
                correspondingCollection.Add("ContentUploader", ut.msftpsvc.ContentUploader);

                st.Add("msftpsvc", correspondingCollection);
            }

            if (ut.frontpage != null)
            {
                correspondingCollection = new Hashtable();
                correspondingCollection.Add("ContentUploader", ut.frontpage.ContentUploader);

                st.Add("frontpage", correspondingCollection);
            }

            if (ut.mail != null)
            {
                correspondingCollection = new Hashtable();
                correspondingCollection.Add("UserEnableWebAccess", ut.mail.UserEnableWebAccess);
                correspondingCollection.Add("UserEnableForwards", ut.mail.UserEnableForwards);
                correspondingCollection.Add("UserEnableAutoresponders", ut.mail.UserEnableAutoresponders);

                st.Add("mail", correspondingCollection);
            }

            return st;
        }

        /// <summary>
        /// Parses the comma-separated user record built by AddUser. The first three fields are
        /// required, and a blank one throws InvalidCSVRecordFormatException.
        /// </summary>
        private Minonex.WVH.UserInfo constructUserInfo(String user, OUKey oukey)
		{
			UserInfo userinfo;
			bool isadmin;
            bool enable;
			String serUser;

			// Split keeps empty fields, so "a,,b" gives three elements, and blank columns keep
			// their positions.
			String[] userarray = user.Split(new char[] { ',' });

			// For example, "u1,pw,,Ann" fails, because the template column is blank.
			if ((userarray.Length < 3) || (userarray[0].Trim().Length <= 0) || (userarray[1].Trim().Length <= 0) || (userarray[2].Trim().Length <= 0))
				throw new InvalidCSVRecordFormatException();

			UserData data = new UserData();
			// The user is placed in the OU given by the caller, which AddUser takes from the site.
			data.OUID = oukey;

			data.UserName = userarray[0].Trim();
			data.Password = userarray[1].Trim();
			// The template name is kept apart, because it selects the services rather than filling
			// a user field.
			String templatename = userarray[2].Trim();

			// A missing or blank optional name field gives an empty string.
			data.FirstName = userarray.Length >= 4 ? ((userarray[3].Trim() == "") ? "" : userarray[3].Trim()) : "";
			data.MiddleName = userarray.Length >= 5 ? ((userarray[4].Trim() == "") ? "" : userarray[4].Trim()) : "";
			data.LastName = userarray.Length >= 6 ? ((userarray[5].Trim() == "") ? "" : userarray[5].Trim()) : "";

            // The full name joins first, trimmed middle and last names with single spaces. "Ann",
            // "" and "Lee" give "Ann Lee", while a blank last name leaves a trailing space.
            if (data.MiddleName.Trim().Length > 0)
            {
                string[] name = { data.FirstName, data.MiddleName.Trim(), data.LastName };
                data.FullName = string.Join(" ", name);
            }
            else
            {
                string[] name = { data.FirstName, data.LastName };
                data.FullName = string.Join(" ", name);
            }


			// Admin defaults to false when the column is absent.
			isadmin = false;
			if (userarray.Length >= 7)
            {
                string ss0 = userarray[6].Trim();
				// "Yes", "TRUE" and "1" count as true. Any other text counts as false.
				isadmin = (ss0.Trim() == "" ? false : ((ss0.Trim() == "1") ? true : ((ss0.Trim().ToLower() == "true") ? true : ((ss0.Trim().ToLower() == "yes") ? true : false))));
            }

			data.IsAdmin = isadmin;
			// A blank email gives an empty string, unlike phone and description below.
			data.Email = userarray.Length >= 8 ? ((userarray[7].Trim() == "") ? "" : userarray[7].Trim()) : "";
			// A blank phone or description gives null, not an empty string.
			data.Phone = userarray.Length >= 9 ? ((userarray[8].Trim() == "") ? null : userarray[8].Trim()) : null;
			data.Description = userarray.Length >= 10 ? ((userarray[9].Trim() == "") ? null : userarray[9].Trim()) : null;

			// Enabled defaults to true only when the field is absent. A blank field means false.
			enable = true;
			if (userarray.Length >= 11)
            {
                string ss1 = userarray[10].Trim();
				enable = (ss1.Trim() == "" ? false : ((ss1.Trim() == "1") ? true : ((ss1.Trim().ToLower() == "true") ? true : ((ss1.Trim().ToLower() == "yes") ? true : false))));
            }

			data.Enabled = enable;
			// Indexes 11 to 17 are read without a length check, so the record must have all 18
			// columns. AddUser always builds that many.
			data.Street = userarray[11].Trim();
			data.City = userarray[12].Trim();
			data.State = userarray[13].Trim();
			data.Country = userarray[14].Trim();
			data.Company = userarray[15].Trim();
			data.Department = userarray[16].Trim();
			data.Office = userarray[17].Trim();

			// Serialization runs after every field, including the address, is set, so UserDetails
			// carries the whole record.
			serUser = MinonexFormatter.Serialize(data);

			data.UserDetails = serUser;
			userinfo = null;
			UserPlanInfo upi = null;
			SiteInfo si = null;
			// With a template, the user's services come from the template. Without one, the user
			// gets no services.
			if (templatename != "")
			{
				userinfo = new UserInfo();
				try
				{
					// The template key pairs the name with the kind "User".
					upi = GetUserTemplateInfo(new PlanDefKey(templatename , "User"));
					// A disabled template is rejected with its name.
					if (upi.Plan.Enabled == false) throw new PlanDisabledException(upi.Plan.Name);
				}
				catch (Exception e)
				{
					throw (e);
				}
				// The site is reloaded by its OUID to get its services and their virtual ids.
				si = GetSiteInfo(new OUKey(oukey));
				// Slots follow the template's ServiceList order, so slot i always belongs to
				// template service i.
				userinfo.Services = new VirtualServiceUserInfo[upi.ServiceList.Length];

				userinfo.User = data;

				VirtualServiceUserData svcdata = null;
				VirtualServiceComponentUserData svccomponentdata = null;


				// Every site service is checked for each template service, so the active-status
				// test also runs for services the template does not use.
				for (int i = 0; i < upi.ServiceList.Length; ++i)
				{
					for (int j = 0; j < si.Services.Length; ++j)
					{
						// Every service of the site must be active. Any inactive service stops
						// user creation, even one the template does not use.
						if (si.Services[j].VirtualService.Status != true)
						{
							throw new ServiceDisabledException(si.Services[j].Name);
						}
						// Template services are matched to site services by ServiceID. A template
						// service missing from the site leaves its slot null.
						if (upi.ServiceList[i].ServiceID.ID == si.Services[j].ServiceID.ID)
						{
							svcdata = new VirtualServiceUserData();
							svcdata.VirtualServiceID = si.Services[j].VirtualService.VirtualServiceID;
							// The service config comes from the template's plan config at the same
							// index i as its ServiceList entry.
							svcdata.config = upi.ServicePlanConfigs[i].ServicePlanConfig.config;
							svcdata.ServiceName = si.Services[j].VirtualService.ServiceName;
							svcdata.ServiceVersion = si.Services[j].VirtualService.ServiceVersion;

							// Component slots follow the template's order. A template component
							// that is absent from the site stays null.
							VirtualServiceComponentUserData[] components = new VirtualServiceComponentUserData[upi.ServiceList[i].ComponentList.Length];

							for (int k = 0; k < upi.ServiceList[i].ComponentList.Length; ++k)
							{
								for (int l = 0; l < si.Services[j].ComponentList.Length; l++)
								{
									// Template components are matched to site components by
									// ComponentID. The site's virtual component ids are copied so
									// the user is bound to this site's instances.
									if (si.Services[j].ComponentList[l].ComponentID.ID == upi.ServiceList[i].ComponentList[k].ComponentID.ID)
									{
										svccomponentdata = new VirtualServiceComponentUserData();
										// The component keeps the template's config but takes its
										// identity from the site's instance.
										svccomponentdata.config = upi.ServiceList[i].ComponentList[k].config;

										// The same index l reads both ComponentList and
										// VirtualServiceComponents of the site service.
										svccomponentdata.VirtualServiceID = si.Services[j].VirtualServiceComponents[l].VirtualServiceID;
										svccomponentdata.ServiceID = si.Services[j].VirtualServiceComponents[l].ServiceID;
										svccomponentdata.DisplayName = si.Services[j].VirtualServiceComponents[l].DisplayName;
										svccomponentdata.ServiceComponentID = si.Services[j].VirtualServiceComponents[l].ServiceComponentID;
										svccomponentdata.VirtualServiceComponentID = si.Services[j].VirtualServiceComponents[l].VirtualServiceComponentID;
										svccomponentdata.Name = si.Services[j].VirtualServiceComponents[l].Name;
										svccomponentdata.Version = si.Services[j].VirtualServiceComponents[l].Version;
										svccomponentdata.VirtualServiceComponentID = si.Services[j].VirtualServiceComponents[l].VirtualServiceComponentID;

										components[k] = svccomponentdata;

									}
								}
							}
							// Slot i gets the service only when some site service matches it.
							VirtualServiceUserInfo vssvcinfo = new VirtualServiceUserInfo(svcdata, components);
							userinfo.Services[i] = vssvcinfo;

						}
					}
				}
			}
			else
            {
				userinfo = new UserInfo(data, new VirtualServiceUserInfo[0]);
            }

			return userinfo;
		}

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        private UserKey AddUser(UserInfo userInfo)
        {
            // The backend returns the key of the new user.
            string methodName = "AddUser";
            object[] invokeargs = { userInfo };
            return (UserKey)(this.InvokeMethod(methodName, invokeargs));
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        private void DeleteUser(UserKey userKey, bool forced)
        {
            // The forced flag is passed as given. DeleteUser always passes true.
            String methodName = "DeleteUser";
            Object[] invokeargs = { userKey, forced };
            this.InvokeMethod(methodName, invokeargs);
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        private void SetUserData(UserData userData, String oldpassword)
        {
            // Both UpdateUser and the admin rewrite pass null as the old password.
            String methodName = "SetUserData";
            Object[] invokeargs = { userData, oldpassword };
            this.InvokeMethod(methodName, invokeargs);
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        private UserInfo GetUserInfo(UserKey userKey)
        {
            // The record returned includes the user's services and components, which UpdateUser
            // indexes.
            String methodName = "GetUserInfo";
            Object[] invokeargs = { userKey };
            return (UserInfo)this.InvokeMethod(methodName, invokeargs);
        }


        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        private void UserUpdateServices(UserKey user, VirtualServiceUserInfo[] existingServices)
        {
            // UpdateUser sends one service at a time.
            String methodName = "UserUpdateServices";
            Object[] invokeargs = { user, existingServices };
            this.InvokeMethod(methodName, invokeargs);
        }

        /// <summary>
        /// Stores "sold,limit,usage" in the field named by the quota type. Names not listed are
        /// ignored.
        /// </summary>
        private void MapQuotaValues(ref ResellerForUpdate resl, string quotaname , string sold , string limit, string usage)
        {
			// Keys must match the backend quota type names exactly, including case and spacing.
			// "Disk Space" with sold 0, limit 500 and usage 120 fills DiskSpace with "0,500,120".
			switch (quotaname)
			{
				case "Bandwidth":
                    resl.Bandwidth = sold + "," + limit + "," + usage;
					break;
				case "Disk Space":
                    resl.DiskSpace = sold + "," + limit + "," + usage;
					break;
				case "Number of Users":
                    resl.NumberOfUsers = sold + "," + limit + "," + usage;
					break;
				case "# of DNS Zones":
                    resl.NumberOfDNSZones = sold + "," + limit + "," + usage;
					break;
				case "Instances of DNS":
                    resl.InstancesOfDNS = sold + "," + limit + "," + usage;
					break;
				case "# of SubDomains":
                    resl.NumberOfSubDomains = sold + "," + limit + "," + usage;
					break;
				case "Number of Installations of w3svc":
                    resl.NumberOfInstallationsOfW3Svc = sold + "," + limit + "," + usage;
					break;
				case "Number of Installations of msftpsvc":
                    resl.NumberOfInstallationsOfMSFTPSvc = sold + "," + limit + "," + usage;
					break;
				case "Number of Installations of php":
                    resl.NumberOfInstallationsOfPHP = sold + "," + limit + "," + usage;
					break;
				case "Number of Installations of frontpage":
                    resl.NumberOfInstallationsOfFrontPage = sold + "," + limit + "," + usage;
					break;
				case "# of SQL DSNs":
                    resl.NumberOfSQLDSNs = sold + "," + limit + "," + usage;
					break;
				case "# of MyODBC DSNs":
                    resl.NumberOfMyODBCDSNs = sold + "," + limit + "," + usage;
					break;
				case "# of Access DSNs":
                    resl.NumberOfAccessDSNs = sold + "," + limit + "," + usage;
					break;
				case "Number of Installations of odbc":
                    resl.NumberOfInstallationsOfODBC = sold + "," + limit + "," + usage;
					break;
				case "Number of Installations of filemanager":
                    resl.NumberOfInstallationsOfFileManager = sold + "," + limit + "," + usage;
					break;
				case "Number of Installations of webalizer":
                    resl.NumberOfInstallationsOfWebalizer = sold + "," + limit + "," + usage;
					break;
				case "Number of Installations of perl":
                    resl.NumberOfInstallationsOfPerl = sold + "," + limit + "," + usage;
					break;
				case "Number of Installations of Power Tools":
                    resl.NumberOfInstallationsOfPowerTools = sold + "," + limit + "," + usage;
					break;
				case "Number of Installations of urchin":
                    resl.NumberOfInstallationsOfUrchin = sold + "," + limit + "," + usage;
					break;
				case "Number of Installations of mysql":
                    resl.NumberOfInstallationsOfMySQL = sold + "," + limit + "," + usage;
					break;
				case "# of MySQL Databases":
                    resl.NumberOfMySQLDatabases = sold + "," + limit + "," + usage;
					break;
				case "Number of Installations of Coldfusion":
                    resl.NumberOfInstallationsOfColdfusion = sold + "," + limit + "," + usage;
					break;
				case "Total Database size of Microsoft SQL Server 2005 Databases":
                    resl.TotalDatabasesizeOfMSSQLDatabases = sold + "," + limit + "," + usage;
					break;
				case "# of Microsoft SQL Server 2005 Databases":
                    resl.NumberOfMSSQLDatabases = sold + "," + limit + "," + usage;
					break;
				case "Number of Installations of Microsoft SQL Server 2005":
                    resl.NumberOfInstallationsOfMSSQL = sold + "," + limit + "," + usage;
					break;
				case "Number of Installations of mail":
                    resl.NumberOfInstallationsOfMail = sold + "," + limit + "," + usage;
					break;
				default: break;
			}

			
        }
        
        /**********************************Remote methods*********************************/
        #region remote_reseller

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        protected internal Minonex.Lib.WVH.EDictionary GetResellerUsageSummary(OUKey oukey)
        {
            // GetResellerInfo reads the result as a Hashtable and drops its "resellers" entry.
            String methodName = "GetResellerUsageSummary";
            Object[] invokeargs = { oukey };
            return (Minonex.Lib.WVH.EDictionary)this.InvokeMethod(methodName, invokeargs);
        }

        /// <summary>
        /// Returns the id of the pool with this exact name, or -1 if no such pool exists.
        /// </summary>
        protected internal int GetPoolId(String PoolName)
        {
            // The first pool whose name matches exactly supplies the id.
            PoolData[] pooldata_list = ListPools(null).items;
            // -1 stays the result when no pool has the name.
            int PoolId = -1;
            foreach (PoolData pd in pooldata_list)
            {
                if (pd.name == PoolName)
                {
                    // The id is cast to int. SiteObject and Util use this to place services in
                    // pools.
                    PoolId = (int)pd.id;
                    break;
                }
            }
            return PoolId;
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        protected internal ResellerInfo GetResellerInfo(OUKey resellerKey)
        {
            // Used by the public reseller methods and by ResellerObject when it loads and reloads.
            string methodName = "GetResellerInfo";
            object[] invokeargs = { resellerKey };
            return (ResellerInfo)(this.InvokeMethod(methodName, invokeargs));
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        protected internal ResourceDetailsList ListResources(SearchObject search, bool returnServices, bool returnServiceComponents, bool returnQuotas)
        {
            // ResellerObject passes false for all three flags and reads only resource and service
            // fields.
            String methodName = "ListResources";
            Object[] invokeargs = { search, returnServices, returnServiceComponents, returnQuotas };
            return (ResourceDetailsList)this.InvokeMethod(methodName, invokeargs);

        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        protected internal ServiceInfo[] GetServiceInfoList()
        {
            // ResellerObject keeps the list in sinfolist. UpdateReseller reads its first entry for
            // the seed quota.
            String methodName = "GetServiceInfoList";
            Object[] invokeargs = { };
            return (ServiceInfo[])this.InvokeMethod(methodName, invokeargs);
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        protected internal ResellerPlanInfo GetResellerTemplateInfo(PlanDefKey templateKey)
        {
            // The key pairs the template name with the kind "Reseller".
            String methodName = "GetResellerTemplateInfo";
            Object[] invokeargs = { templateKey };
            return (ResellerPlanInfo)this.InvokeMethod(methodName, invokeargs);
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        protected internal PoolDataList ListPools(SearchObject search)
        {
            // A null search is passed by GetPoolId, and an empty SearchObject by ReadCapacity.
            String methodName = "ListPools";
            Object[] invokeargs = { search };
            return (PoolDataList)this.InvokeMethod(methodName, invokeargs);

        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        protected internal ResellerServiceInfo[] GetResellerCapacity(OUKey ou, PoolData srcPool)
        {
            // ReadCapacity calls this once per pool. The public methods pass null.
            String methodName = "GetResellerCapacity";
            Object[] invokeargs = { ou, srcPool };
            return (ResellerServiceInfo[])this.InvokeMethod(methodName, invokeargs);

        }
        
        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        protected internal ServiceInfo GetServiceInfo(ServiceKey service)
        {
            // ResellerObject.AddService uses this to map a new service's quotas.
            String methodName = "GetServiceInfo";
            Object[] invokeargs = { service };
            return (ServiceInfo)this.InvokeMethod(methodName, invokeargs);
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        protected internal void DeleteReseller(OUKey resellerKey, bool forced)
        {
            // The forced flag is sent as given, and both callers pass true.
            String methodName = "DeleteReseller";
            Object[] invokeargs = { resellerKey, forced };
            this.InvokeMethod(methodName, invokeargs);
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        protected internal OUKey AddReseller(CreateResellerInfo resellerInfo, UserData userInfo)
        {
            // The backend returns the new reseller's key, which Save does not use.
            String methodName = "AddReseller";
            Object[] invokeargs = { resellerInfo, userInfo };
           return (OUKey)this.InvokeMethod(methodName, invokeargs);
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        protected internal void ResumeReseller(OUKey resellerKey)
        {
            // Save calls this only when EnableReseller changed to true.
            String methodName = "ResumeReseller";
            Object[] invokeargs = { resellerKey };
            this.InvokeMethod(methodName, invokeargs);
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        protected internal void SuspendReseller(OUKey resellerKey)
        {
            // Save calls this only when EnableReseller changed to false.
            String methodName = "SuspendReseller";
            Object[] invokeargs = { resellerKey };
            this.InvokeMethod(methodName, invokeargs);
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        protected internal void SetResellerData(OUKey resellerKey, ResellerData data)
        {
            // UpdateReseller and ResellerObject.Save both send reseller data through here.
            String methodName = "SetResellerData";
            Object[] invokeargs = { resellerKey, data };
            this.InvokeMethod(methodName, invokeargs);
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        protected internal void ResellerDeleteServices(OUKey resellerKey, ResellerServiceKey[] deleteServices)
        {
            // Save passes the keys of services marked "R".
            String methodName = "ResellerDeleteServices";
            Object[] invokeargs = { resellerKey, deleteServices };
            this.InvokeMethod(methodName, invokeargs);
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        protected internal void ResellerAddServices(OUKey resellerKey, CreateResellerServiceInfo[] newServices)
        {
            // Save passes the services marked "A".
            String methodName = "ResellerAddServices";
            Object[] invokeargs = { resellerKey, newServices };
            this.InvokeMethod(methodName, invokeargs);
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        protected internal CapacityData DelegateCapacity(PoolData srcPool, QuotaGroupData quotaGroup, OUKey ou, QuotaData[] quotas)
        {
            // Used both for the seed in UpdateReseller and for the delegate step in Save.
            String methodName = "DelegateCapacity";
            Object[] invokeargs = { srcPool, quotaGroup, ou, quotas };
            return (CapacityData)this.InvokeMethod(methodName, invokeargs);
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        protected internal void RevokeCapacity(PoolData srcPool, RoleData role, QuotaGroupData quotaGroup, QuotaData[] quotas)
        {
            // Save passes the reseller's role as the second argument.
            String methodName = "RevokeCapacity";
            Object[] invokeargs = { srcPool, role, quotaGroup, quotas };
            this.InvokeMethod(methodName, invokeargs);
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        protected internal ResourceDetails GetResource(ResourceData resource, bool getQuotas)
        {
            // Save fetches the resource before undelegating it.
            String methodName = "GetResource";
            Object[] invokeargs = { resource, getQuotas };
            return (ResourceDetails)this.InvokeMethod(methodName, invokeargs);
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        protected internal void UndelegateResource(ResourceData rd)
        {
            // The resource given is the child resource recorded at load.
            String methodName = "UndelegateResource";
            Object[] invokeargs = { rd };
            this.InvokeMethod(methodName, invokeargs);
            return;
        }

        [WebMethodAttribute(false), SoapHeader("AuthInfo")]
        protected internal ResourceData DelegateResource(ResourceData resource, OUKey ou)
        {
            // The server is delegated to the reseller's OU.
            string methodName = "DelegateResource";
            object[] invokeargs = { resource, ou };
            return (ResourceData)(this.InvokeMethod(methodName, invokeargs));
        }

       

        /// <summary>
        /// Builds one node per reseller quota, with the quota name in the "quota" attribute and the
        /// requested value as text. Each ToString runs on a request field, so a null field throws
        /// here.
        /// </summary>
        private EXMLNode[] GetServiceComponentsXMLNodes(ResellerForUpdate reseller)
        {
            // Nodes are added in a fixed order, which sets the order in which UpdateReseller fills
            // newcapacity.
            ArrayList list = new ArrayList();
            EXMLNode temp_XMLnode = null;


            // The attribute is named "quota", and UpdateReseller reads it back with GetAttribute.
            temp_XMLnode = new EXMLNode("property");
            temp_XMLnode.AddAttribute("quota", "Bandwidth");
            temp_XMLnode.Text = reseller.Bandwidth.ToString();
            list.Add(temp_XMLnode);

            temp_XMLnode = new EXMLNode("property");
            temp_XMLnode.AddAttribute("quota", "Disk Space");
            temp_XMLnode.Text = reseller.DiskSpace.ToString();
            list.Add(temp_XMLnode);

            temp_XMLnode = new EXMLNode("property");
            temp_XMLnode.AddAttribute("quota", "Number of Users");
            temp_XMLnode.Text = reseller.NumberOfUsers.ToString();
            list.Add(temp_XMLnode);

            temp_XMLnode = new EXMLNode("property");
            temp_XMLnode.AddAttribute("quota", "# of DNS Zones");
            temp_XMLnode.Text = reseller.NumberOfDNSZones.ToString();
            list.Add(temp_XMLnode);

            temp_XMLnode = new EXMLNode("property");
            temp_XMLnode.AddAttribute("quota", "Instances of DNS");
            temp_XMLnode.Text = reseller.InstancesOfDNS.ToString();
            list.Add(temp_XMLnode);

            temp_XMLnode = new EXMLNode("property");
            temp_XMLnode.AddAttribute("quota", "# of SubDomains");
            temp_XMLnode.Text = reseller.NumberOfSubDomains.ToString();
            list.Add(temp_XMLnode);

            temp_XMLnode = new EXMLNode("property");
            temp_XMLnode.AddAttribute("quota", "Number of Installations of w3svc");
            temp_XMLnode.Text = reseller.NumberOfInstallationsOfW3Svc.ToString();
            list.Add(temp_XMLnode);

            temp_XMLnode = new EXMLNode("property");
            temp_XMLnode.AddAttribute("quota", "Number of Installations of msftpsvc");
            temp_XMLnode.Text = reseller.NumberOfInstallationsOfMSFTPSvc.ToString();
            list.Add(temp_XMLnode);

            temp_XMLnode = new EXMLNode("property");
            temp_XMLnode.AddAttribute("quota", "Number of Installations of php");
            temp_XMLnode.Text = reseller.NumberOfInstallationsOfPHP.ToString();
            list.Add(temp_XMLnode);

            temp_XMLnode = new EXMLNode("property");
            temp_XMLnode.AddAttribute("quota", "Number of Installations of frontpage");
            temp_XMLnode.Text = reseller.NumberOfInstallationsOfFrontPage.ToString();
            list.Add(temp_XMLnode);

            temp_XMLnode = new EXMLNode("property");
            temp_XMLnode.AddAttribute("quota", "# of SQL DSNs");
            temp_XMLnode.Text = reseller.NumberOfSQLDSNs.ToString();
            list.Add(temp_XMLnode);

            temp_XMLnode = new EXMLNode("property");
            temp_XMLnode.AddAttribute("quota", "# of MyODBC DSNs");
            temp_XMLnode.Text = reseller.NumberOfMyODBCDSNs.ToString();
            list.Add(temp_XMLnode);

            temp_XMLnode = new EXMLNode("property");
            temp_XMLnode.AddAttribute("quota", "# of Access DSNs");
            temp_XMLnode.Text = reseller.NumberOfAccessDSNs.ToString();
            list.Add(temp_XMLnode);

            temp_XMLnode = new EXMLNode("property");
            temp_XMLnode.AddAttribute("quota", "Number of Installations of odbc");
            temp_XMLnode.Text = reseller.NumberOfInstallationsOfODBC.ToString();
            list.Add(temp_XMLnode);

            temp_XMLnode = new EXMLNode("property");
            temp_XMLnode.AddAttribute("quota", "Number of Installations of filemanager");
            temp_XMLnode.Text = reseller.NumberOfInstallationsOfFileManager.ToString();
            list.Add(temp_XMLnode);

            temp_XMLnode = new EXMLNode("property");
            temp_XMLnode.AddAttribute("quota", "Number of Installations of webalizer");
            temp_XMLnode.Text = reseller.NumberOfInstallationsOfWebalizer.ToString();
            list.Add(temp_XMLnode);

            temp_XMLnode = new EXMLNode("property");
            temp_XMLnode.AddAttribute("quota", "Number of Installations of perl");
            temp_XMLnode.Text = reseller.NumberOfInstallationsOfPerl.ToString();
            list.Add(temp_XMLnode);

            temp_XMLnode = new EXMLNode("property");
            temp_XMLnode.AddAttribute("quota", "Number of Installations of Power Tools");
            temp_XMLnode.Text = reseller.NumberOfInstallationsOfPowerTools.ToString();
            list.Add(temp_XMLnode);

            temp_XMLnode = new EXMLNode("property");
            temp_XMLnode.AddAttribute("quota", "Number of Installations of urchin");
            temp_XMLnode.Text = reseller.NumberOfInstallationsOfUrchin.ToString();
            list.Add(temp_XMLnode);

            temp_XMLnode = new EXMLNode("property");
            temp_XMLnode.AddAttribute("quota", "Number of Installations of mysql");
            temp_XMLnode.Text = reseller.NumberOfInstallationsOfMySQL.ToString();
            list.Add(temp_XMLnode);

            temp_XMLnode = new EXMLNode("property");
            temp_XMLnode.AddAttribute("quota", "# of MySQL Databases");
            temp_XMLnode.Text = reseller.NumberOfMySQLDatabases.ToString();
            list.Add(temp_XMLnode);

            temp_XMLnode = new EXMLNode("property");
            temp_XMLnode.AddAttribute("quota", "Number of Installations of Coldfusion");
            temp_XMLnode.Text = reseller.NumberOfInstallationsOfColdfusion.ToString();
            list.Add(temp_XMLnode);

            temp_XMLnode = new EXMLNode("property");
            temp_XMLnode.AddAttribute("quota", "Total Database size of Microsoft SQL Server 2005 Databases");
            temp_XMLnode.Text = reseller.TotalDatabasesizeOfMSSQLDatabases.ToString();
            list.Add(temp_XMLnode);

            temp_XMLnode = new EXMLNode("property");
            temp_XMLnode.AddAttribute("quota", "# of Microsoft SQL Server 2005 Databases");
            temp_XMLnode.Text = reseller.NumberOfMSSQLDatabases.ToString();
            list.Add(temp_XMLnode);

            temp_XMLnode = new EXMLNode("property");
            temp_XMLnode.AddAttribute("quota", "Number of Installations of Microsoft SQL Server 2005");
            temp_XMLnode.Text = reseller.NumberOfInstallationsOfMSSQL.ToString();
            list.Add(temp_XMLnode);

            temp_XMLnode = new EXMLNode("property");
            temp_XMLnode.AddAttribute("quota", "Number of Installations of mail");
            temp_XMLnode.Text = reseller.NumberOfInstallationsOfMail.ToString();
            list.Add(temp_XMLnode);

            // The typed ToArray returns exactly one node per quota name added above.
            return (EXMLNode[])list.ToArray(typeof(EXMLNode));
        }
        #endregion
        

        #region Serializable_classes
        /// <summary>
        /// Wraps a site in memory. Service changes are tracked in siteservicesstatus, and Save
        /// works out the backend calls from it.
        /// </summary>
        internal class SiteObject
        {
            /// <summary>
            /// siteinfo holds the working copy that the Add, Remove and Set methods edit and that
            /// Save sends.
            /// </summary>
            SiteInfo siteinfo;
            public UserData userdata;
            public SiteData sitedata;
            /// <summary>
            /// _vsid holds the virtual service ids in load order, matching _sb.ServiceList by
            /// index, so Save can find a removed service's key.
            /// </summary>
            private ArrayList _vsid;
            /// <summary>
            /// _sb is the clone made at load, so edits to siteinfo do not change it.
            /// </summary>
            private ServiceBundle _sb;
            /// <summary>
            /// Each SiteObject keeps its own status list, and each constructor replaces it.
            /// </summary>
            ArrayList siteservicesstatus;
            /// <summary>
            /// verservicesstatus maps a virtual service id to the wanted state: true means resume
            /// and false means suspend.
            /// </summary>
            Hashtable verservicesstatus;
            HostingWS host;
            /// <summary>
            /// flagSiteCreated decides whether Save creates the site or updates it.
            /// </summary>
            private bool flagSiteCreated = false;
            /// <summary>
            /// ouid is the key used to reload the site after Save and to delete it.
            /// </summary>
            private string ouid = "";
            /// <summary>
            /// removefalg is set by RemoveSite, and Save then deletes the site instead of writing
            /// it.
            /// </summary>
            private bool removefalg = false;

            public SiteObject(HostingWS m_host)
            {
                this.host = m_host;
                // This constructor starts from empty data with no site key, so a Save would create
                // a site from empty data.
                this.NullifyThisObject();
            }

            /// <summary>
            /// Loads an existing site. Each service is marked with "O", so "WebHosting" becomes
            /// "WebHostingO".
            /// </summary>
            public SiteObject(string SiteName , HostingWS m_host)
            {
                this.host = m_host;

                // The site is loaded by its short name, which also becomes ouid for later reloads.
                this.siteinfo = host.GetSiteInfo (new OUKey (SiteName));
                this.sitedata = siteinfo.Site;
                this.flagSiteCreated = true;
                this.ouid = SiteName;
                
                // The clone holds the services as loaded. Save uses it to find the keys of
                // services to remove.
                this._sb = siteinfo.Clone();
                this._vsid = new ArrayList();
                
                // ServiceList and Services are read with the same index, so they must list the
                // same services in the same order.
                for ( int i =0; i < siteinfo.ServiceList.Length ; i++ )
                    this._vsid.Add( siteinfo.Services[i].VirtualService.VirtualServiceID.ID);

                // Every loaded service starts marked "O", meaning unchanged.
                siteservicesstatus = new ArrayList();

                for (int i = 0; i < siteinfo.Services.Length; i++)
                    siteservicesstatus.Add(siteinfo.Services[i].VirtualService.ServiceName + "O");

                this.verservicesstatus = new Hashtable();
            }
            
            public SiteObject (SiteData sitedata, UserData userdata, HostingWS m_host)
            {
                this.host = m_host;

               this.siteinfo = new SiteInfo();
               this.siteinfo.Site = sitedata;
               // A site built this way starts with no services.
               this.siteinfo.Services = new VirtualServiceInfo[0];
               this.userdata = userdata;
               this.sitedata = sitedata;
                   
               // In appliance mode the site is keyed by its short name, otherwise by its name.
               if (Constants.APPLIANCE_MODE)
                   this.ouid = sitedata.ShortName;
               else
                   this.ouid =sitedata.Name;
                             
               // Save on this object calls AddSite with the given site and user data.
               this.flagSiteCreated = false;

                siteservicesstatus = new ArrayList();
                this.verservicesstatus = new Hashtable();
            }

            /// <summary>
            /// Builds a new site from a site template, with each service placed in the template's
            /// pool or in "Base Pool" when none is named.
            /// </summary>
            public SiteObject(string TemplateName , SiteData sitedata, UserData userdata, HostingWS m_host)
            {
                this.host = m_host;

                SitePlanInfo sp;
                // poolid is set again for every service, so each service gets its own pool.
                int poolid = 0;

                if ( TemplateName != "")
                    sp = host.GetSiteTemplateInfo(new PlanDefKey(TemplateName, "Site"));
                else
                    throw new Exception("Invalid Template Name");



                this.siteinfo = new SiteInfo();
                this.siteinfo.Site = sitedata;
                this.userdata = userdata;
                this.sitedata = sitedata;
                
                if (Constants.APPLIANCE_MODE)
                    this.ouid = sitedata.ShortName;
                else
                    this.ouid = sitedata.Name;

                this.flagSiteCreated = false;

                // There is one service slot per template service plan.
                this.siteinfo.Services = new VirtualServiceInfo[sp.ServicePlanConfigs.Length ];

                for (int i = 0; i < sp.ServicePlanConfigs.Length; i++)
                {
                    // An empty or null default pool name falls back to "Base Pool". A name with no
                    // matching pool gives id -1 from GetPoolId.
                    if (((sp.ServicePlanConfigs[i]).ServicePlanConfig.DefaultPoolName == "") || ((sp.ServicePlanConfigs[i]).ServicePlanConfig.DefaultPoolName == null ))
                        poolid = host.GetPoolId("Base Pool");
                    else
                        poolid = host.GetPoolId((sp.ServicePlanConfigs[i]).ServicePlanConfig.DefaultPoolName);


                    // Each component takes its name, version and config from the template entry.
                    VirtualServiceComponentData[] spdata = new VirtualServiceComponentData[((sp.ServicePlanConfigs[i])).ComponentList.Length];
                    for ( int j = 0 ; j < ((sp.ServicePlanConfigs[i])).ComponentList.Length ; j++)
                    spdata[j] = Util.CreateVirtualServiceComponent(sp.ServicePlanConfigs[i].ServicePlanConfig.Name ,  sp.ServicePlanConfigs[i].ServicePlanConfig.Version, ((sp.ServicePlanConfigs[i])).ComponentList[j].ComponentName, ((sp.ServicePlanConfigs[i])).ComponentList[j].ComponentVersion , ((sp.ServicePlanConfigs[i])).ComponentList[j].config);

                    // The service is created with the template's service config, the chosen pool
                    // and the components just built.
                    siteinfo.Services[i] = Util.CreateVirtualServiceInfo(sp.ServicePlanConfigs[i].ServicePlanConfig.Name , sp.ServicePlanConfigs[i].ServicePlanConfig.Version , poolid , sp.ServicePlanConfigs[i].ServicePlanConfig.config , spdata);
                }
                // All template services start marked "O". Save on a new site sends them inside
                // siteinfo through AddSite rather than by marker.
                siteservicesstatus = new ArrayList();

                for (int i = 0; i < siteinfo.Services.Length; i++)
                    siteservicesstatus.Add(siteinfo.Services[i].VirtualService.ServiceName + "O");


                this.verservicesstatus = new Hashtable();
            }

            /// <summary>
            /// Adds a service in memory. Adding the same name and version twice throws.
            /// </summary>
            public void AddService(string ServiceName, string ServiceVer, Hashtable SerConfig, string PoolName )
            {

                // Duplicates are found by name and version together, so the same name with another
                // version is allowed.
                for (int i = 0; i < siteinfo.Services.Length; i++)
                {
                    if (siteinfo.Services[i].VirtualService.ServiceName == ServiceName && siteinfo.Services[i].VirtualService.ServiceVersion == ServiceVer)
                        throw new Exception("Service all ready exist");
                }


                // Arrays are fixed in size, so a new array one slot longer is built and the old
                // services are copied into it.
                VirtualServiceInfo[] nsi = new VirtualServiceInfo[siteinfo.Services.Length + 1];
                siteinfo.Services.CopyTo(nsi, 0);
                // The pool name is resolved here. An unknown name gives pool id -1.
                nsi[siteinfo.Services.Length] = Util.CreateVirtualServiceInfo(ServiceName, ServiceVer, host.GetPoolId(PoolName), new EDictionary(SerConfig));
                siteinfo.Services = nsi;

                // For a loaded site a new service is marked "A". A service that was already known
                // goes back to "O", which cancels an earlier "R".
                if (flagSiteCreated)
                {
                    // j ends at the index of the first status entry whose name matches.
                    int j = 0;
                    bool flag = false;
                    foreach (string ss in siteservicesstatus.ToArray(typeof(string)))
                    {
                        // The last character, the status letter, is dropped, so the name is
                        // compared without its marker.
                        if (ss.Substring(0, ss.Length - 1) == ServiceName)
                        {
                            flag = true;
                            break;
                        }
                        j++;
                    }
                    // A new name gets an "A" entry, and a known name has its entry at j reset to
                    // "O". For example, ["WebHostingR"] becomes ["WebHostingO"] after
                    // AddService("WebHosting", ...).
                    if (!flag)
                        siteservicesstatus.Add(ServiceName + "A");
                    else
                        if (siteservicesstatus.Count > 0)
                            siteservicesstatus[j] = ServiceName + "O";
                        else
                            siteservicesstatus.Add(ServiceName + "O");
                }

            }

            /// <summary>
            /// Removes the service in memory and marks its status entry "R", so Save deletes it
            /// from the backend.
            /// </summary>
            public void RemoveService(string ServiceName, string ServiceVer)
            {
                // tarr holds the services so that one can be removed by index.
                ArrayList tarr = new ArrayList(siteinfo.Services);

                int i = 0;
                bool flag = false;

                // Only the first service with this name and version is removed.
                for (i = 0; i < siteinfo.Services.Length; i++)
                    if ((siteinfo.Services[i].VirtualService.ServiceName == ServiceName) && (siteinfo.Services[i].VirtualService.ServiceVersion == ServiceVer))
                    {
                        flag = true;
                        tarr.RemoveAt(i);
                        break;
                    }
                if (!flag)
                    throw new Exception("Either Service Name or Service Version is wrong");

                // The array is rebuilt from tarr, so the removed service is gone from siteinfo at
                // once.
                siteinfo.Services = new VirtualServiceInfo[tarr.Count];

                for (i = 0; i < tarr.Count; i++)
                    siteinfo.Services[i] = (VirtualServiceInfo)tarr[i];
                
                i = 0;
                // A snapshot is walked, so the list can be changed at index i without breaking the
                // loop.
                object[] servicestatus = siteservicesstatus.ToArray();
                
                foreach (string ss in servicestatus)
                {
                    // The marker is matched by name only, not by version, and only the first match
                    // is changed to "R".
                    if (ss.Substring(0, ss.Length - 1) == ServiceName)
                    { siteservicesstatus[i] = ServiceName + "R"; break; }
                    i++;
                }
            }

            /// <summary>
            /// Adds a component to a service in memory. The service must exist and the component
            /// name and version must be new.
            /// </summary>
            public void AddServiceComponent(string ServiceName, string ServiceVer, string CompName, string CompVer, Hashtable CompConfig)
            {
                // flag records whether the service was found, and pos records where.
                bool flag = false;
                int pos = -1;
                // Every service is scanned. If several match, pos ends at the last one, and the
                // duplicate test covers each of them.
                for (int i = 0; i < siteinfo.Services.Length; i++)
                  if (siteinfo.Services[i].VirtualService.ServiceName == ServiceName && siteinfo.Services[i].VirtualService.ServiceVersion == ServiceVer)
                  {
                      flag = true;
                      pos = i;
                      for (int j = 0; j < siteinfo.Services[i].VirtualServiceComponents.Length; j++)
                          if (siteinfo.Services[i].VirtualServiceComponents[j].ComponentName == CompName && siteinfo.Services[i].VirtualServiceComponents[j].ComponentVersion == CompVer)
                          throw new Exception("Service component all ready exist");
                  }
                // Nothing changes when the service is missing, because the throw comes before any
                // edit.
                if (!flag) throw new Exception("Service not found");

                // The component array is grown by one slot, in the same way as AddService grows
                // the service array.
                VirtualServiceComponentData[] tmpvscd = new VirtualServiceComponentData[siteinfo.Services[pos].VirtualServiceComponents.Length + 1];
                siteinfo.Services[pos].VirtualServiceComponents.CopyTo(tmpvscd, 0);
                // The new component's key is built from the service and component names and
                // versions.
                tmpvscd[siteinfo.Services[pos].VirtualServiceComponents.Length] = Util.CreateVirtualServiceComponent(ServiceName , ServiceVer , CompName, CompVer, new EDictionary(CompConfig));
                siteinfo.Services[pos].VirtualServiceComponents = tmpvscd;

            }

            /// <summary>
            /// Removes the component named by CompName and CompVer. If the service matches but the
            /// component is not found, it throws.
            /// </summary>
            public void RemoveServiceComponent(string ServiceName, string ServiceVer, string CompName, string CompVer)
            {
                // Every matching service is processed, and each one must contain the component or
                // the call throws.
                foreach (VirtualServiceInfo vsi in siteinfo.Services)
                {
                    if (vsi.VirtualService.ServiceName == ServiceName && vsi.VirtualService.ServiceVersion == ServiceVer)
                    {
                        // tmpvscd holds the components so that one can be removed by index.
                        ArrayList tmpvscd = new ArrayList(vsi.VirtualServiceComponents);
                        int i = 0;
                        bool flag = false;
                        for (i = 0; i < vsi.VirtualServiceComponents.Length; i++)
                            if (vsi.VirtualServiceComponents[i].ComponentName == CompName && vsi.VirtualServiceComponents[i].ComponentVersion == CompVer)
                            {
                                flag = true;

                                tmpvscd.RemoveAt(i);
                                break;
                            }

                        if (!flag)
                            throw new Exception("Either Service Name or Service Version is wrong");


                        // The array is rebuilt without the removed component and placed back on
                        // the same service.
                        vsi.VirtualServiceComponents = new VirtualServiceComponentData[tmpvscd.Count];

                        for (i = 0; i < tmpvscd.Count; i++)
                            vsi.VirtualServiceComponents[i] = (VirtualServiceComponentData)tmpvscd[i];

                    }

                }
            }

            /// <summary>
            /// Returns the stored component config, or null if the service or component is not
            /// found.
            /// </summary>
            public Hashtable GetServiceComponentConfig(string ServiceName, string ServiceVer, string CompName, string CompVer)
            {
                Hashtable SCConfig = null;

                foreach (VirtualServiceInfo vsi in siteinfo.Services)
                {
                    // The first matching component in the first matching service is returned.
                    if (vsi.VirtualService.ServiceName == ServiceName && vsi.VirtualService.ServiceVersion == ServiceVer)
                        for (int i = 0; i < vsi.VirtualServiceComponents.Length; i++)
                            if (vsi.VirtualServiceComponents[i].ComponentName == CompName && vsi.VirtualServiceComponents[i].ComponentVersion == CompVer)
                                return (Hashtable)vsi.VirtualServiceComponents[i].config;
                }
                return SCConfig;
            }

            /// <summary>
            /// Sets the config on every component that matches by service and component name and
            /// version. No match changes nothing and raises no error.
            /// </summary>
            public void SetServiceComponentConfig(string ServiceName, string ServiceVer, string CompName, string CompVer, Hashtable CompConfig)
            {
                foreach (VirtualServiceInfo vsi in siteinfo.Services)
                {
                    if (vsi.VirtualService.ServiceName == ServiceName && vsi.VirtualService.ServiceVersion == ServiceVer)
                        for (int i = 0; i < vsi.VirtualServiceComponents.Length; i++)
                            if (vsi.VirtualServiceComponents[i].ComponentName == CompName && vsi.VirtualServiceComponents[i].ComponentVersion == CompVer)
                                vsi.VirtualServiceComponents[i].config = new EDictionary(CompConfig);
                }
            }


            /// <summary>
            /// The cast does not copy, so a caller that edits the returned table edits the
            /// service's own config. AddSite relies on this before it calls SetServiceConfig.
            /// </summary>
            public Hashtable GetServiceConfig(string ServiceName, string ServiceVer)
            {
                foreach (VirtualServiceInfo vsi in siteinfo.Services)
                    if (vsi.VirtualService.ServiceName == ServiceName && vsi.VirtualService.ServiceVersion == ServiceVer)
                        return (Hashtable)vsi.VirtualService.config;

                return null;
            }

            /// <summary>
            /// Every service that matches name and version gets a new EDictionary built from
            /// SerConfig.
            /// </summary>
            public void SetServiceConfig(string ServiceName, string ServiceVer, Hashtable SerConfig)
            {
                foreach (VirtualServiceInfo vsi in siteinfo.Services)
                    if (vsi.VirtualService.ServiceName == ServiceName && vsi.VirtualService.ServiceVersion == ServiceVer)
                        vsi.VirtualService.config = new EDictionary(SerConfig);
            }

            /// <summary>
            /// Only sets a flag. The delete happens on the next Save.
            /// </summary>
            public void RemoveSite()
            {
                removefalg = true;
            }

            /// <summary>
            /// This only flips EnableServices on the site data, which Save sends with the rest of
            /// the site.
            /// </summary>
            public void SuspendAllServices()
            {
                siteinfo.Site.EnableServices = false;
            }

            public void ResumeAllServices()
            {
                siteinfo.Site.EnableServices = true;
            }

            /// <summary>
            /// The change is recorded and sent on the next Save.
            /// </summary>
            public void SuspendService(string ServiceName, string ServiceVer)
            {
                ChangeServiceStatus(false, ServiceName, ServiceVer);
            }

            public void ResumeService(string ServiceName, string ServiceVer)
            {
                ChangeServiceStatus(true, ServiceName, ServiceVer);
            }

            /// <summary>
            /// Records each suspend or resume by virtual service id. Save applies them after the
            /// service update.
            /// </summary>
            private void ChangeServiceStatus(bool status , string ServiceName , string ServiceVer )
            {

                // Every service that matches name and version is changed.
                foreach (VirtualServiceInfo vsi in siteinfo.Services)
                {
                    if (vsi.VirtualService.ServiceName == ServiceName && vsi.VirtualService.ServiceVersion == ServiceVer)
                    {
                        // The in-memory status changes too, so the next SiteUpdateServices call
                        // carries it.
                        vsi.VirtualService.Status = status;
                        // A second change for the same id replaces the first, so only the last
                        // request for each service is applied.
                        if (verservicesstatus.Contains(vsi.VirtualService.VirtualServiceID))
                            verservicesstatus[vsi.VirtualService.VirtualServiceID] = status;
                        else
                            verservicesstatus.Add(vsi.VirtualService.VirtualServiceID, status);
                    }
                }
            }

            public bool AdministrativeAccess
            {
                get
                {
                    // The value is read straight from the site data held in siteinfo.
                    return siteinfo.Site.AdministrativeAccess;
                }
                set
                {
                    siteinfo.Site.AdministrativeAccess = value;
                }
            }


            /// <summary>
            /// Reloads the site by ouid and rebuilds the clone, the ids and the markers, as the
            /// loading constructor does.
            /// </summary>
            private void ReInitializeThisObject()
            {
                this.siteinfo = host.GetSiteInfo(new OUKey(ouid));
                this.sitedata = this.siteinfo.Site;
                this.flagSiteCreated = true;
                this._sb = this.siteinfo.Clone();

                this._vsid = new ArrayList();

                for (int i = 0; i < siteinfo.ServiceList.Length; i++)
                    this._vsid.Add(siteinfo.Services[i].VirtualService.VirtualServiceID.ID);

                // The existing list object is cleared and refilled rather than replaced.
                siteservicesstatus.Clear();

                for (int i = 0; i < siteinfo.Services.Length; i++)
                    siteservicesstatus.Add(siteinfo.Services[i].VirtualService.ServiceName + "O");

                // Pending suspend and resume requests are dropped after a reload.
                verservicesstatus.Clear();

            }

            /// <summary>
            /// Used after a delete. The object is left empty and without a site key.
            /// </summary>
            private void NullifyThisObject()
            {
                this.siteinfo = new SiteInfo();
                this.userdata = new UserData();
                this.sitedata = new SiteData();
                this.flagSiteCreated = false;
                siteservicesstatus = new ArrayList();
                this.verservicesstatus = new Hashtable();
                _vsid = new ArrayList();
                _sb = null;
                this.ouid = "";
                this.removefalg = false;
            }

            /// <summary>
            /// Applies the changes in this order: delete, or create, or update the site data, then
            /// remove services, add services, update the rest, and suspend or resume. After that
            /// the object is reloaded from the backend.
            /// </summary>
            public void Save()
            {
                try
                {
                    // A pending delete takes priority over every other change, and the object is
                    // emptied afterwards.
                    if (this.removefalg)
                    {
                        host.DeleteSite(new OUKey(ouid), true);
                        NullifyThisObject();
                        return;
                    }

                    if (this.removefalg) throw new Exception("Can't perform operation. This object is Removed");

                    if (!flagSiteCreated)
                    {
                        // A new site is sent whole, with every service it holds. Status markers
                        // are not used on this path.
                        host.AddSite(siteinfo, this.userdata);
                    }
                    else
                    {
                        // The site data is written first, before any service change.
                        host.SetSiteData(this.siteinfo.Site.OUID, siteinfo.Site);
                        ArrayList cont = new ArrayList();
                        ArrayList rem = new ArrayList();
                        // The loop bound is the larger of the status count and the loaded service
                        // count.
                        int maxcount = ((siteservicesstatus.Count > _sb.ServiceList.Length) ? siteservicesstatus.Count : _sb.ServiceList.Length);
                        int i = 0;
                        int j = 0;
                        VirtualServiceKey vsk;
                        
                        
                        if (siteservicesstatus.Count > 0)
                        {
                            // Each entry's full text is the prefix passed in, so an entry at least
                            // matches itself. "WebHostingR" gives true for removal, and
                            // "WebHostingO" gives false for both tests.
                            for (i = 0; i < maxcount; i++)
                            {
                                if (Utility.needToRemove(siteservicesstatus[i].ToString(), siteservicesstatus))
                                {
                                    // The removed service is found in the clone taken at load,
                                    // because it is no longer in siteinfo.
                                    for (j = 0; j < _sb.ServiceList.Length; j++)
                                        if ((_sb.ServiceList[j].Name + "R") == (string)siteservicesstatus[i])
                                        {
                                            vsk = new VirtualServiceKey();
                                            // The key comes from _vsid at the same index j, which
                                            // holds the id recorded at load.
                                            vsk = new VirtualServiceKey((int)_vsid[j]);
                                            rem.Add(vsk);
                                            break;
                                        }

                                }
                                if (Utility.needToAdd(siteservicesstatus[i].ToString(), siteservicesstatus))
                                {
                                    // An added service is found in siteinfo by its name plus "A".
                                    for ( j = 0 ; j < siteinfo.Services.Length ; j++ )
                                    if ( (siteinfo.Services[j].VirtualService.ServiceName + "A") == (string)siteservicesstatus[i])
                                    { 
                                        cont.Add (siteinfo.Services[j]);
                                        break;
                                    }
                                }

                            }
                        }

                        // Removals are sent before additions, so a service can be removed and then
                        // added within one Save.
                        if (rem.Count > 0)
                            host.SiteRemoveServices(this.siteinfo.Site.OUID, (VirtualServiceKey[])rem.ToArray(typeof(VirtualServiceKey)), true);

                        if (cont.Count > 0)
                            host.SiteAddServices(this.siteinfo.Site.OUID, (VirtualServiceInfo[])cont.ToArray(typeof(VirtualServiceInfo)));

                        // tempupdate collects the services that are neither removed nor newly
                        // added.
                        ArrayList tempupdate = new ArrayList();
                        bool addedflag = false;
                        bool rem1 = false;

                        // Services being removed or just added are left out of the update batch.
                        for (int k = 0; k < siteinfo.Services.Length; k++)
                        {
                            for (int l = 0; l < rem.Count; l++)
                                if (((VirtualServiceKey)rem[l]).ID == siteinfo.Services[k].VirtualService.VirtualServiceID.ID) rem1 = true;
                            // Added services are matched by name, because they have no virtual
                            // service id yet.
                            for (int m = 0; m < cont.Count; m++)
                                if (((VirtualServiceInfo)cont[m]).VirtualService.ServiceName == siteinfo.Services[k].VirtualService.ServiceName) addedflag = true;
                            // The flags are reset after each service, so one match does not carry
                            // over to the next.
                            if (!addedflag && !rem1) tempupdate.Add(siteinfo.Services[k]);
                            addedflag = false;
                            rem1 = false;
                        }

                        if (tempupdate.Count > 0)
                        {
                            // All remaining services are sent in one call, so their config and
                            // component changes go together.
                            host.SiteUpdateServices(this.siteinfo.Site.OUID, (VirtualServiceInfo[])tempupdate.ToArray(typeof(VirtualServiceInfo)));
                            // Suspend and resume calls are made only when some services were sent
                            // for update.
                            if (verservicesstatus.Count > 0)
                                foreach (VirtualServiceKey vskey in verservicesstatus.Keys)
                                    if ((bool)verservicesstatus[vskey])
                                        host.ResumeVirtualService(vskey);
                                    else
                                        host.SuspendVirtualService(vskey);
                        }

                    }
                    // Reloading resets the status markers to "O" and clears the pending suspend
                    // and resume list, so the object can be changed and saved again.
                    ReInitializeThisObject();
                }
                catch (Exception e)
                {
                    throw e;
                }

            }

        }
        #endregion

        #region Util
        /// <remarks>
        /// A class that knows how to manipulate the common SDK objects
        /// </remarks>
        internal class Util
        {
            /// <summary>
            /// This function maps quotahash to QuotaData array
            /// </summary>
            public static QuotaData[] MapQuota(ServiceComponentData component, Hashtable quotaHash)
            {
                // A null table gives an empty array. Entries whose names do not match a quota type
                // leave trailing null slots.
                if (quotaHash == null) return new QuotaData[0];
                else
                {
                    QuotaData[] qd = new QuotaData[quotaHash.Count];
                    // Entries are visited in Hashtable order, so the quota order in the result is
                    // not fixed.
                    IDictionaryEnumerator ie = quotaHash.GetEnumerator();

                    int i = 0;

                    while ( ie.MoveNext() )
                    {
                        // Get a local copy of the quotatype and it's limit
                        string quotaTypeName = ie.Key as string;
                        QuotaData qdata = new QuotaData();
                        int j=0;

                        // The quota type is found by exact, case-sensitive name. j equals the
                        // array length when nothing matches.
                        for (j = 0; j < component.QuotaTypes.Length; j++)
                            if (String.Compare(component.QuotaTypes[j].name, ie.Key.ToString()) == 0)
                            {
                                break;
                            }

                        if (j < component.QuotaTypes.Length)
                        {
                            qdata.quotaGroupId = component.QuotaGroupID;
                            // The type id is sent as text.
                            qdata.quotaTypeId = component.QuotaTypes[j].id.ToString();
                            qdata.usage = (double)0.0;

                            // An entry value must be a boxed double. A limit of -1 means
                            // unlimited.
                            double limit = (double)ie.Value;
                            // -1 marks the quota unlimited, and limit is left unset.
                            if (limit == -1)
                                qdata.isFinite = false;
                            else
                            {
                                qdata.isFinite = true;
                                qdata.limit = limit;

                            }

                            // Add the quota to the list
                            qd[i++] = qdata;
                        }
                    }

                    return qd;
                }
            }

            /// <summary>
            /// Like MapQuota, but every quota group of the service is searched, so one name can
            /// yield several entries.
            /// </summary>
            public static QuotaData[] MapQuotaForService(ServiceInfo serviceinfo, Hashtable quotaHash)
            {
                if (quotaHash == null) return new QuotaData[0];
                else
                {
                    // The array has one slot per table entry.
                    QuotaData[] qd = new QuotaData[quotaHash.Count];
                    IDictionaryEnumerator ie = quotaHash.GetEnumerator();

                    int i = 0;

                    while (ie.MoveNext())
                    {
                        // Get a local copy of the quotatype and it's limit
                        string quotaTypeName = ie.Key as string;
                        // A name found in several quota groups is added once for each group, so
                        // the array must have room for every match.
                        foreach (QuotaGroupDetails qgd in serviceinfo.QuotaGroups)
                        {
                            QuotaData qdata = new QuotaData();
                            int j = 0;
                            for (j = 0; j < qgd.quotaTypes.Length; j++)
                                if (String.Compare(qgd.quotaTypes[j].name, ie.Key.ToString()) == 0)
                                {
                                    break;
                                }

                            if (j < qgd.quotaTypes.Length)
                            {
                                qdata.quotaGroupId = qgd.quotaGroup.id;
                                qdata.quotaTypeId = qgd.quotaTypes[j].id.ToString();
                                qdata.usage = (double)0.0;

                                // Values must be boxed doubles, as in MapQuota.
                                double limit = (double)ie.Value;
                                if (limit == -1)
                                    qdata.isFinite = false;
                                else
                                {
                                    qdata.isFinite = true;
                                    qdata.limit = limit;

                                }

                                // Add the quota to the list
                                qd[i++] = qdata;
                            }
                        }
                    }

                    return qd;
                }
            }

            /// <summary>
            /// This function creates a new VirtualServiceInfo object with the given service
            /// and component obejcts. It doesnt initialize the VirtualSite reference. 
            /// </summary>
            public static VirtualServiceInfo CreateVirtualServiceInfo(string name, string version, int poolID, EDictionary config, params VirtualServiceComponentData[] components)
            {
                VirtualServiceData service = new VirtualServiceData();

                // The service key is built from name and version. No virtual service id is set
                // here.
                service.ServiceID = new ServiceKey(name, version);
                service.config = config;
                service.PoolID = poolID;
                service.ServiceName = name;
                service.ServiceVersion = version;
                // The display name is the service name itself.
                service.ServiceDisplayName = name;

                return new VirtualServiceInfo(service, components);
            }

            /// <summary>
            /// This function creates a new VirtualServiceComponentData object 
            /// </summary>
            public static VirtualServiceComponentData CreateVirtualServiceComponent(string svcname, string svcversion, string name, string version, EDictionary config)
            {
                VirtualServiceComponentData component = new VirtualServiceComponentData();

                // The component key combines the component and service names and versions.
                component.ServiceComponentID = new ServiceComponentKey(name, version, svcname, svcversion);
                component.config = config;
                component.Name = name;
                component.Version = version;
                // The display name is the component name itself.
                component.DisplayName = name;      

                return component;
            }

            public static CreateResellerServiceInfo[] CreateResellerServiceInfo(ResellerPlanInfo resellerplaninfo , HostingWS host)
            {
                // One entry per template service. ServiceList and ServicePlanConfigs are read with
                // the same index i.
                CreateResellerServiceInfo[] crsi = new CreateResellerServiceInfo[((ServiceBundle)resellerplaninfo).ServiceList.Length];

                for (int i = 0; i < ((ServiceBundle)resellerplaninfo).ServiceList.Length; i++)
                {
                    // The default pool name goes to GetPoolId as it is, with no "Base Pool"
                    // fallback, so an empty or unknown name gives -1.
                    int poolid = host.GetPoolId(resellerplaninfo.ServicePlanConfigs[i].ServicePlanConfig.DefaultPoolName);

                    crsi[i] = new CreateResellerServiceInfo();
                    crsi[i].Pool = new PoolData(poolid);
                    crsi[i].Service = new ServiceKey(resellerplaninfo.ServicePlanConfigs[i].ServicePlanConfig.Name, resellerplaninfo.ServicePlanConfigs[i].ServicePlanConfig.Version);
                
                    // The plan config is read as a quota table whose keys have the form
                    // "group;type".
                    Hashtable quotahash = (Hashtable)resellerplaninfo.ServicePlanConfigs[i].ServicePlanConfig.config;

                    crsi[i].Quotas = QuotaHashAsQuotaData(quotahash);
                    crsi[i].ServiceComponents = new CreateResellerServiceComponentInfo[((ServiceBundle)resellerplaninfo).ServiceList[i].ComponentList.Length];
 
                   for (int j = 0; j < ((ServiceBundle)resellerplaninfo).ServiceList[i].ComponentList.Length; j++)
                    {
                        crsi[i].ServiceComponents[j] = new CreateResellerServiceComponentInfo();

                        // The component quotas come from the component's config, read in the same
                        // "group;type" form.
                        crsi[i].ServiceComponents[j] = CreateResellerServiceComponentInfo(resellerplaninfo.ServicePlanConfigs[i].ServicePlanConfig.Name, resellerplaninfo.ServicePlanConfigs[i].ServicePlanConfig.Version, ((ServiceBundle)resellerplaninfo).ServiceList[i].ComponentList[j].ComponentName, ((ServiceBundle)resellerplaninfo).ServiceList[i].ComponentList[j].ComponentVersion, QuotaHashAsQuotaData((Hashtable)((ServiceBundle)resellerplaninfo).ServiceList[i].ComponentList[j].config));
                    }

                }
                return crsi;
            }

            public static CreateResellerServiceComponentInfo CreateResellerServiceComponentInfo (string svcName , string svcVersion , string scName , string scVersion , QuotaData[] quotas)
            {
                // Only the quotas and the component key are set.
                CreateResellerServiceComponentInfo crscinfo = new CreateResellerServiceComponentInfo();
                crscinfo.Quotas = quotas;
                crscinfo.ServiceComponent = new ServiceComponentKey(scName, scVersion, svcName, svcVersion);

                return crscinfo;

            }

            public static CreateResellerServiceInfo[] ResellerServiceInfoToCreateResellerServiceInfo(ResellerServiceInfo[] resellerserviceinfo)
            {
                // Loaded reseller services are turned into creation form. Quotas are reused as
                // loaded, and no pool is set.
                CreateResellerServiceInfo[] crsi = new CreateResellerServiceInfo[resellerserviceinfo.Length];

                for (int i = 0; i < resellerserviceinfo.Length; i++)
                {
                    crsi[i] = new CreateResellerServiceInfo();
                    crsi[i].Service = resellerserviceinfo[i].Service.ServiceID;
                    // The same quota objects are shared, not rebuilt.
                    crsi[i].Quotas = resellerserviceinfo[i].Quotas;
                    crsi[i].ServiceComponents = new CreateResellerServiceComponentInfo[resellerserviceinfo[i].ServiceComponents.Length];

                    for (int j = 0; j < resellerserviceinfo[i].ServiceComponents.Length; j++)
                    {

                        crsi[i].ServiceComponents[j] = new CreateResellerServiceComponentInfo();
                        // Component quotas are reused as loaded, too.
                        crsi[i].ServiceComponents[j] = CreateResellerServiceComponentInfo(resellerserviceinfo[i].Service.ServiceName, resellerserviceinfo[i].Service.ServiceVersion, resellerserviceinfo[i].ServiceComponents[j].ComponentName, resellerserviceinfo[i].ServiceComponents[j].ComponentVersion, resellerserviceinfo[i].ServiceComponents[j].Quotas);
                    }

                }
                return crsi;
            }


            /// <summary>
            /// Keys have the form "groupId;typeId". For example, "3;7" gives group "3" and type
            /// "7". A key without ';' throws.
            /// </summary>
            public static QuotaData[] QuotaHashAsQuotaData(Hashtable quotaHash)
            {
                if (quotaHash == null) return new QuotaData[0];
                else
                {
                    // One slot per entry, and every entry fills a slot.
                    QuotaData[] qd = new QuotaData[quotaHash.Count];
                    IDictionaryEnumerator ie = quotaHash.GetEnumerator();

                    int i = 0;

                    while (ie.MoveNext())
                    {
                        // Get a local copy of the quotatype and it's limit to
                        string quotaTypeName = ie.Key as string;
                        string[] quotaGroupId;
                        QuotaData qd2 = new QuotaData();
                        // The part before ';' is the group, and the part after it is the type.
                        quotaGroupId = quotaTypeName.Split(new char[] { ';' });
                        qd2.quotaGroupId = quotaGroupId[0];
                        qd2.quotaTypeId = quotaGroupId[1];
                        
                        qd2.usage = (double)0.0;


                        // Each value must be a boxed double. -1 marks the quota unlimited and
                        // leaves limit unset.
                        double limit = (double)ie.Value;
                        if (limit == -1)
                            qd2.isFinite = false;
                        else
                        {
                            qd2.isFinite = true;
                            qd2.limit = limit;
                        }
                        qd[i++] = qd2;

                    }

                    return qd;
                }
            }

            public static CreateResellerServiceInfo ServiceInfoToCreateResellerServiceInfo(ServiceInfo serviceinfo, int poolId, Hashtable SerConfig, Hashtable SerCompConfig)
            {
                CreateResellerServiceInfo cri = new CreateResellerServiceInfo();
                cri.Service = serviceinfo.Service.ServiceID;
                cri.Pool = new PoolData(poolId);
                // The service's quotas are mapped against its quota groups.
                cri.Quotas = MapQuotaForService(serviceinfo,SerConfig);

                ArrayList AL = new ArrayList();

                // Only components named in SerCompConfig are included, and their quota tables go
                // through MapQuota.
                foreach (ServiceComponentData scd in serviceinfo.ServiceComponents)
                {
                    string compname = scd.Name;

                    if (SerCompConfig.Contains(compname))
                    {

                        CreateResellerServiceComponentInfo scpi = new CreateResellerServiceComponentInfo();
                        scpi.ServiceComponent = scd.ServiceComponentID;
                        Hashtable HT = SerCompConfig[compname] as Hashtable;
                        scpi.Quotas = MapQuota(scd, HT);
                        AL.Add(scpi);
                    }

                }

                // Only the included components are sent.
                cri.ServiceComponents = (CreateResellerServiceComponentInfo[])AL.ToArray(typeof(CreateResellerServiceComponentInfo));
                return cri;
            }


            public static VirtualServiceUserInfo[] PlanToVirtualServiceUserInfo(UserPlanInfo userplaninfo, SiteInfo si)
            {
                // The matching is the same as in constructUserInfo, but without the check for
                // active services.
                VirtualServiceUserInfo[] vsui = new VirtualServiceUserInfo[((ServiceBundle)userplaninfo).ServiceList.Length];
                VirtualServiceUserData svcdata = null;
                VirtualServiceComponentUserData svccomponentdata = null;
                for (int i = 0; i < ((ServiceBundle)userplaninfo).ServiceList.Length; ++i)
                {
                    for (int j = 0; j < si.Services.Length; ++j)
                    {
                        if (((ServiceBundle)userplaninfo).ServiceList[i].ServiceID.ID == ((ComponentBundle)si.Services[j]).ServiceID.ID)
                        {
                            svcdata = new VirtualServiceUserData();
                            svcdata.VirtualServiceID = si.Services[j].VirtualService.VirtualServiceID;
                            // The service config comes from the plan config at index i.
                            svcdata.config = ((PlanDefInfo)userplaninfo).ServicePlanConfigs[i].ServicePlanConfig.config;
                            svcdata.ServiceName = si.Services[j].VirtualService.ServiceName;
                            svcdata.ServiceVersion = si.Services[j].VirtualService.ServiceVersion;

                            VirtualServiceComponentUserData[] components = new VirtualServiceComponentUserData[((ServiceBundle)userplaninfo).ServiceList[i].ComponentList.Length];

                            for (int k = 0; k < ((ServiceBundle)userplaninfo).ServiceList[i].ComponentList.Length; ++k)
                            {
                                for (int l = 0; l < ((ComponentBundle)si.Services[j]).ComponentList.Length; l++)
                                {
                                    // Components are matched by ComponentID, and the site's
                                    // virtual ids are copied.
                                    if (((ComponentBundle)si.Services[j]).ComponentList[l].ComponentID.ID == ((ServiceBundle)userplaninfo).ServiceList[i].ComponentList[k].ComponentID.ID)
                                    {
                                        svccomponentdata = new VirtualServiceComponentUserData();
                                        svccomponentdata.config = ((ServiceBundle)userplaninfo).ServiceList[i].ComponentList[k].config;

                                        svccomponentdata.VirtualServiceID = si.Services[j].VirtualServiceComponents[l].VirtualServiceID;
                                        svccomponentdata.ServiceID = si.Services[j].VirtualServiceComponents[l].ServiceID;
                                        svccomponentdata.DisplayName = si.Services[j].VirtualServiceComponents[l].DisplayName;
                                        svccomponentdata.ServiceComponentID = si.Services[j].VirtualServiceComponents[l].ServiceComponentID;
                                        svccomponentdata.VirtualServiceComponentID = si.Services[j].VirtualServiceComponents[l].VirtualServiceComponentID;
                                        svccomponentdata.Name = si.Services[j].VirtualServiceComponents[l].Name;
                                        svccomponentdata.Version = si.Services[j].VirtualServiceComponents[l].Version;
                                        svccomponentdata.VirtualServiceComponentID = si.Services[j].VirtualServiceComponents[l].VirtualServiceComponentID;

                                        components[k] = svccomponentdata;

                                    }
                                }
                            }
                            VirtualServiceUserInfo vssvcinfo = new VirtualServiceUserInfo(svcdata, components);
                            vsui[i] = vssvcinfo;
                        }
                    }
                }
                return vsui;
            }

            public static VirtualServiceUserInfo CreateVirtualServiceUserInfo(string name, string version, EDictionary config, params VirtualServiceComponentUserData[] components)
            {
                // No virtual service id is set, only the service key, the config and the names.
                VirtualServiceUserData service = new VirtualServiceUserData();

                service.ServiceID = new ServiceKey(name, version);
                service.config = config;
                service.ServiceName = name;
                service.ServiceVersion = version;
                service.ServiceDisplayName = name;

                return new VirtualServiceUserInfo(service, components);
            }

            public static VirtualServiceComponentUserData CreateVirtualServiceUserComponent(string svcname, string svcversion, string name, string version, EDictionary config , SiteInfo si)
            {
                // svcno stays -1 when no service matches.
                int svcno = -1;
                for (int i = 0; i < si.ServiceList.Length; i++ )
                    if (((GenericServiceData)si.Services[i].VirtualService).ServiceName == svcname && ((GenericServiceData)si.Services[i].VirtualService).ServiceVersion == svcversion)
                    {
                        svcno = i;
                        break;
                    }
                if ( svcno == -1 ) throw new Exception ( "Service not found" );

                // The component must exist under the found service, or the call throws.
                int svccompno = -1;
                for (int i = 0; i < si.Services[svcno].ComponentList.Length; i++)
                if ( ((GenericComponentData)si.Services[svcno].VirtualServiceComponents[i]).ComponentName == name && ((GenericComponentData)si.Services[svcno].VirtualServiceComponents[i]).ComponentVersion == version )
                {
                    svccompno = i;
                    break;
                }
                if (svccompno == -1) throw new Exception("Service Component not found");



                VirtualServiceComponentUserData component = new VirtualServiceComponentUserData();

                // Every location and identity field is copied from the site's component instance.
                component.ADPath = si.Services[svcno].VirtualServiceComponents[svccompno].ADPath;
                component.config = config;
                // The new user component is always enabled.
                component.Enabled = true;
                component.OUID = si.Services[svcno].VirtualServiceComponents[svccompno].OUID;
                component.ServerName = si.Services[svcno].VirtualServiceComponents[svccompno].ServerName;
                component.ServiceComponentID = si.Services[svcno].VirtualServiceComponents[svccompno].ServiceComponentID;
                component.ServiceID = si.Services[svcno].VirtualServiceComponents[svccompno].ServiceID;
                component.ServiceName = si.Services[svcno].VirtualServiceComponents[svccompno].ServiceName;
                component.ServiceVersion = si.Services[svcno].VirtualServiceComponents[svccompno].ServiceVersion;
                component.SiteName = si.Services[svcno].VirtualServiceComponents[svccompno].SiteName;
                component.VirtualServiceComponentID = si.Services[svcno].VirtualServiceComponents[svccompno].VirtualServiceComponentID;
                component.VirtualServiceID = si.Services[svcno].VirtualServiceComponents[svccompno].VirtualServiceID;
                component.DisplayName = si.Services[svcno].VirtualServiceComponents[svccompno].DisplayName;
                component.Name = si.Services[svcno].VirtualServiceComponents[svccompno].Name;
                component.Version = si.Services[svcno].VirtualServiceComponents[svccompno].Version;

                return component;
            }
        } 
        #endregion

        /// <summary>
        /// Status entries are a service name plus one letter: O for unchanged, A for added, R for
        /// removed.
        /// </summary>
        internal class Utility
        {
            /// <summary>
            /// A prefix match is used, so "Web" also matches "WebHostingR".
            /// </summary>
            public static bool needToRemove(string ServiceName, ArrayList servicestatus)
            {
                int i = 0;
                foreach (string ss in servicestatus.ToArray(typeof(string)))
                {
                    if ((ss.StartsWith(ServiceName)) && (ss.EndsWith("R")))
                        return true;
                    i++;
                }
                return false;
            }

            /// <summary>
            /// The same prefix rule as needToRemove, applied to the "A" marker.
            /// </summary>
            public static bool needToAdd(string ServiceName, ArrayList servicestatus)
            {
                int i = 0;
                foreach (string ss in servicestatus.ToArray(typeof(string)))
                {
                    if ((ss.StartsWith(ServiceName)) && (ss.EndsWith("A")))
                        return true;
                    i++;
                }
                return false;
            }
        }

        /// <summary>
        /// Wraps a reseller in memory. Capacity changes, server delegation and service changes are
        /// collected, and Save applies them.
        /// </summary>
        internal class ResellerObject
        {
            /// <summary>
            /// resinfo holds the reseller in creation form, with its data and services, and is used
            /// both to create it and to track service changes.
            /// </summary>
            CreateResellerInfo resinfo;
            UserData userdata;
            public ResellerData resellerdata;
            /// <summary>
            /// capacityList holds the last backend reply for one pool while ReadCapacity runs.
            /// capacitylist holds the flattened Capacity entries.
            /// </summary>
            ResellerServiceInfo[] capacityList;
            ArrayList capacitylist;
            ResourceDetailsList resource_list;
            /// <summary>
            /// _sb holds the services as loaded. Save looks up the keys of removed services in it.
            /// </summary>
            ResellerServiceInfo[] _sb;
            /// <summary>
            /// poollist is the pool list from the last ReadCapacity, and Save walks it to group the
            /// capacity calls.
            /// </summary>
            PoolDataList poollist;
            ArrayList _Servers;
            /// <summary>
            /// Servers is the editable server list. _Servers holds the loaded state, and Save
            /// compares the two.
            /// </summary>
            public ArrayList Servers;
            ResellerPlanInfo resellerplaninfo;
            /// <summary>
            /// sinfolist lists every service known to the backend. UpdateReseller reads its first
            /// entry for the seed quota.
            /// </summary>
            public ServiceInfo[] sinfolist;
            private bool flagResellerCreated = false;
            ArrayList resellerservicesstatus;
            HostingWS host;
            private string ouid = "";
            /// <summary>
            /// del and undel mark a pending delegation and a pending revocation.
            /// </summary>
            private bool del = false;
            private bool undel = false;
            /// <summary>
            /// Each flag has a twin ending in Orignal that holds the loaded value, so Save can tell
            /// what changed.
            /// </summary>
            bool flagEnableReseller = false;
            bool flagEnableResellerOrignal = true;
            bool flagEnableSubReseller = false;
            bool flagEnableSubResellerOrignal = false;
            bool flagAdminAcess = false;
            bool flagAdminAcessOrignal = false;
            /// <summary>
            /// removefalg is set by RemoveReseller, and Save then deletes instead of writing.
            /// </summary>
            private bool removefalg = false;

            public ResellerObject(HostingWS m_host)
            {
                this.host = m_host;
                this.NullifyThisObject();
                
            }

            public ResellerObject(string ResellerName, HostingWS m_host)
            {
                this.host = m_host;


                // The reseller is loaded by its short name, which also becomes ouid for later
                // reloads.
                ResellerInfo informationreseller = m_host.GetResellerInfo(new OUKey(ResellerName));


                this.resinfo = new CreateResellerInfo();

                // The services are kept in creation form, so the same Save path serves both loaded
                // and new resellers.
                this.resinfo.Services = Util.ResellerServiceInfoToCreateResellerServiceInfo(informationreseller.Services);
                this.resinfo.Reseller = informationreseller.Reseller;
                this.resellerdata = resinfo.Reseller;
                this.ouid = ResellerName;
                // A separate array holds the loaded services, so later edits to resinfo do not
                // change it.
                this._sb = new ResellerServiceInfo[informationreseller.Services.Length];
                informationreseller.Services.CopyTo(this._sb, 0);

                // Every resource is listed, not only those of this reseller.
                resource_list = host.ListResources(new SearchObject(), false, false, false);
                Servers = new ArrayList();

                this._Servers = new ArrayList();

                // Each server is "Dedicated" when it has a child resource and "Shared" when it has
                // allocations, otherwise "Free". Shared takes precedence over Dedicated.
                for (int i = 0; i < resource_list.totalCount; i++)
                {
                    Server s;
                    s = new Server();
                    // The server id comes from the resource id.
                    s.ServerId = (int)resource_list.items[i].Resource.id;
                    if (resource_list.items[i].Resource.childId != null)
                    {
                        s.Status = "Dedicated";
                        s.DedicatedToResourceID = (int)resource_list.items[i].Resource.childId;
                        s.DedicatedToResourcename = resource_list.items[i].Resource.childName;
                        s.Delegated = true;
                    }
                    if ((int)resource_list.items[i].Resource.numAllocations != 0)
                        s.Status = "Shared";
                    if (s.Status == "" || s.Status == null)
                        s.Status = "Free";
                    s.ServerName = resource_list.items[i].Resource.name;
                    s.ServiceName = resource_list.items[i].Service.Name;
                    s.ServiceVer = resource_list.items[i].Service.Version;
                    s.ServiceId = resource_list.items[i].Service.ServiceID.ID;
                    // The pool id and pool name are copied for filtering by pool.
                    s.PoolId = (int)resource_list.items[i].Resource.poolId;
                    s.DedicatedToResourcename = resource_list.items[i].Resource.childName;
                    s.PoolName = resource_list.items[i].Resource.poolData.name;
                    this.Servers.Add(s);

                    // Server is a struct, so this is a copy. _Servers keeps the loaded state, and
                    // Save compares the two lists.
                    Server ss = s; 

                    this._Servers.Add(ss);

                }


                // sinfolist is filled before ReadCapacity, so UpdateReseller can use it right
                // after construction.
                this.sinfolist = m_host.GetServiceInfoList();
                this.capacitylist = new ArrayList();
                // ReadCapacity fills capacitylist from every pool.
                ReadCapacity();
                undel = false;
                del = false;
                this.flagResellerCreated = true;

                // EnableReseller starts as the opposite of IsSuspended.
                this.flagEnableReseller = !resinfo.Reseller.IsSuspended;
                this.flagEnableResellerOrignal = !resinfo.Reseller.IsSuspended;
                this.flagAdminAcess = resinfo.Reseller.AdministrativeAccess;
                this.flagAdminAcessOrignal = resinfo.Reseller.AdministrativeAccess;
                this.flagEnableSubResellerOrignal = resinfo.Reseller.EnableSubResellers;
                this.flagEnableSubReseller = resinfo.Reseller.EnableSubResellers;


                ServiceInfo[] sinfos = m_host.GetServiceInfoList();
                resellerservicesstatus = new ArrayList();

                // Each status entry is element 1 of the service key's WhereClause followed by "O".
                for (int i = 0; i < this.resinfo.Services.Length; i++)
                    resellerservicesstatus.Add(((object[])this.resinfo.Services[i].Service.WhereClause)[1] + "O");
            
            }

            public ResellerObject(ResellerData resellerdata, UserData userdata, HostingWS m_host)
            {
                this.host = m_host;

                this.resinfo = new CreateResellerInfo();

                this.resinfo.Reseller = resellerdata;
                this.resinfo.Services = new CreateResellerServiceInfo[0];
                this.userdata = userdata;
                this.resellerdata = resellerdata;

                if (Constants.APPLIANCE_MODE )
                    this.ouid = resellerdata.ShortName;
                else
                    this.ouid = resellerdata.Name;

                this.flagResellerCreated = false;

                resellerservicesstatus = new ArrayList();

                // A reseller built this way starts with no services, and Save creates it with
                // AddReseller.
                this.sinfolist = m_host.GetServiceInfoList();

            }
            public ResellerObject(string TemplateName, ResellerData resellerdata, UserData userdata, HostingWS m_host)
            {
                this.host = m_host;

                // An empty template name is rejected before any backend call.
                if (TemplateName != "")
                    resellerplaninfo = host.GetResellerTemplateInfo(new PlanDefKey(TemplateName, "Reseller"));
                else
                    throw new Exception("Invalid Template Name");

                this.resinfo = new CreateResellerInfo();
                
                this.resinfo.Reseller = resellerdata;
                this.userdata = userdata;
                this.resellerdata = resellerdata;
                if (Constants.APPLIANCE_MODE)
                    this.ouid = resellerdata.ShortName;
                else
                    this.ouid = resellerdata.Name;

                this.flagResellerCreated = false;
                // Services and their quotas come from the template through
                // Util.CreateResellerServiceInfo.
                resinfo.Services = Util.CreateResellerServiceInfo(resellerplaninfo, host);
                this.sinfolist = m_host.GetServiceInfoList();
                ServiceInfo[] sinfos = m_host.GetServiceInfoList();
                resellerservicesstatus = new ArrayList();

                for (int i = 0; i < this.resinfo.Services.Length; i++)
                    resellerservicesstatus.Add(((object[])this.resinfo.Services[i].Service.WhereClause)[1] + "O");
            
            }

            /// <summary>
            /// One Capacity entry is made for each quota in each pool, with the loaded limit in
            /// initvalue and both change counters at zero.
            /// </summary>
            void ReadCapacity()
            {
                // Every pool is listed, and then the reseller's capacity is read once per pool.
                poollist = host.ListPools(new SearchObject());
                for (int j = 0; j < poollist.totalCount; j++)
                {
                    capacityList = host.GetResellerCapacity(resinfo.Reseller.OUID, poollist.items[j]);

                    for (int i = 0; i < capacityList.Length; i++)
                    {
                        for (int k = 0; k < capacityList[i].Quotas.Length; k++)
                        {
                            Capacity temp;
                            temp = new Capacity();
                            temp.ServiceName = capacityList[i].Service.ServiceName;
                            temp.ServiceVer = capacityList[i].Service.ServiceVersion;
                            // The quota is keyed by its type name, which GetCapacity and
                            // AddCapacity compare.
                            temp.quota = capacityList[i].Quotas[k].quotaTypeData.name;
                            // quotadata is a new QuotaData built from the loaded quota. Save sets
                            // its limit before sending it.
                            temp.quotadata = new QuotaData(capacityList[i].Quotas[k]);
                            // initvalue is the loaded limit cast to double.
                            temp.initvalue = (double)capacityList[i].Quotas[k].limit;
                            temp.pool = poollist.items[j];
                            temp.revokevalue = 0.0;
                            temp.delegatevalue = 0.0;
                            temp.quotagroupdata = capacityList[i].Quotas[k].quotaGroupData;

                            this.capacitylist.Add(temp);
                        }
                        // Component quotas are flattened into the same list, under the service's
                        // name and version.
                        for (int p = 0; p < capacityList[i].ServiceComponents.Length; p++)
                        {
                            for (int q = 0; q < capacityList[i].ServiceComponents[p].Quotas.Length; q++)
                            {
                                Capacity temp;
                                temp = new Capacity();
                                temp.ServiceName = capacityList[i].Service.ServiceName;
                                temp.ServiceVer = capacityList[i].Service.ServiceVersion;
                                temp.quota = capacityList[i].ServiceComponents[p].Quotas[q].quotaTypeData.name;
                                temp.quotadata = new QuotaData(capacityList[i].ServiceComponents[p].Quotas[q]);
                                temp.initvalue = (double)capacityList[i].ServiceComponents[p].Quotas[q].limit;
                                temp.revokevalue = 0.0;
                                temp.delegatevalue = 0.0;
                                temp.quotagroupdata = capacityList[i].ServiceComponents[p].Quotas[q].quotaGroupData;
                                temp.pool = poollist.items[j];
                                this.capacitylist.Add(temp);
                            }
                        }
                    }
                }

            }

            public void AddService(string ServiceName, string ServiceVer, Hashtable SerConfig, Hashtable SerCompConfig, string PoolName)
            {
                // Element 1 of WhereClause is compared with the name and element 3 with the
                // version.
                for (int i = 0; i < resinfo.Services.Length; i++)
                {
                    if (((object[])resinfo.Services[i].Service.WhereClause)[1].ToString () == ServiceName && ((object[])resinfo.Services[i].Service.WhereClause)[3].ToString() == ServiceVer )
                        throw new Exception("Service all ready exist");
                }

                // Adding a service also turns EnableServices on.
                this.resinfo.Reseller.EnableServices = true;


                CreateResellerServiceInfo[] nsi = new CreateResellerServiceInfo[resinfo.Services.Length + 1];
                resinfo.Services.CopyTo(nsi, 0);
                // The backend service definition supplies the quota groups for the mapping.
                ServiceInfo sinfo = host.GetServiceInfo(new ServiceKey(ServiceName, ServiceVer));
                // The pool name is resolved here, and an unknown name gives -1.
                nsi[resinfo.Services.Length] = Util.ServiceInfoToCreateResellerServiceInfo(sinfo, host.GetPoolId(PoolName), SerConfig, SerCompConfig);
                resinfo.Services = nsi;

                if (flagResellerCreated)
                {
                    bool flag = false;
                    int j = 0;
                    foreach (string ss in resellerservicesstatus.ToArray(typeof(string)))
                    {
                        if (ss.Substring(0, ss.Length - 1) == ServiceName)
                        {
                            flag = true;
                            break;
                        }
                        j++;
                    }
                    if (!flag)
                        resellerservicesstatus.Add(ServiceName + "A");
                    else
                        if (resellerservicesstatus.Count > 0)
                            resellerservicesstatus[j] = ServiceName + "O";
                        else
                            resellerservicesstatus.Add(ServiceName + "O");
                }

            }

            public void RemoveService(string ServiceName, string ServiceVer)
            {
                ArrayList tarr = new ArrayList(resinfo.Services);

                int i = 0;
                bool flag = false;
                for (i = 0; i < resinfo.Services.Length; i++)
                {
                    int j = 0;
                    // Element 1 of WhereClause is parsed as an int and compared with the service
                    // id.
                    for (j = 0; j < sinfolist.Length; j++)
                        if (sinfolist[j].Service.ServiceID.ID == int.Parse ( (string)((object[])this.resinfo.Services[i].Service.WhereClause)[1]) && sinfolist[j].Service.Name == ServiceName && sinfolist[j].Service.Version == ServiceVer)
                        {
                            flag = true;
                            // The removal uses index i from the loop.
                            tarr.RemoveAt(i);
                            break;
                        }
                }
                if (!flag)
                    throw new Exception("Either Service Name or Service Version is wrong");

                resinfo.Services = new CreateResellerServiceInfo[tarr.Count];

                for (i = 0; i < tarr.Count; i++)
                    resinfo.Services[i] = (CreateResellerServiceInfo)tarr[i];
                
                i = 0;
                object[] servicestatus = resellerservicesstatus.ToArray();
                
                foreach (string ss in servicestatus)
                {
                    if (ss.Substring(0, ss.Length - 1) == ServiceName)
                    { resellerservicesstatus[i] = ServiceName + "R"; break; }
                    i++;
                }
            }
            /// <summary>
            /// Returns the effective limit of each quota, which is initial minus revoked plus
            /// delegated. For example, 100 - 0 + 20 = 120. An unlimited quota is given as the
            /// string "-1". A quota listed both for the service and for its component is given once.
            /// </summary>
            public Hashtable GetCapacity(string ServiceName, string ServiceVer, string PoolName)
            {
                // A null pool name throws before any lookup.
                if (PoolName ==  null ) throw new Exception ("Invalid pool name");

                Hashtable ht = new Hashtable();

                // Only entries whose pool, service and version all match are returned.
                foreach (Capacity c in capacitylist)
                {
                    if (c.pool.name == PoolName)
                    {
                        if (c.ServiceName == ServiceName && c.ServiceVer == ServiceVer)
                        {
                            // The three counters are combined only for finite quotas.
                            if ((bool)c.quotadata.isFinite)
                                ht[c.quota] = c.initvalue - c.revokevalue + c.delegatevalue;
                            else
                                ht[c.quota] = "-1";

                        }
                    }
                }
                return ht;

            }

            /// <summary>
            /// Adds each value to the delegate counter of the matching quota and marks the reseller
            /// for delegation on Save. "-1" turns a finite quota into an unlimited one.
            /// </summary>
            public void AddCapacity(string ServiceName, string ServiceVer, Hashtable ht, string PoolName)
            {
                // Each request entry updates the first matching quota in capacitylist.
                foreach (DictionaryEntry de in ht)
                {
                    for (int i = 0; i < capacitylist.Count; i++)
                    {
                        Capacity c = (Capacity)capacitylist[i];
                        if (c.pool.name == PoolName)
                        {    
                            if (c.ServiceName == ServiceName && c.ServiceVer == ServiceVer)
                            {
                                if ((string)de.Key == (string)c.quota)
                                {
                                    // A finite Bandwidth of 10 with the value "-1" becomes
                                    // unlimited, and its counter is unchanged. With the value "5",
                                    // the counter goes from 0 to 5.
                                    if (de.Value.ToString() == "-1" && (c.quotadata.isFinite).Equals(true))
                                        c.quotadata.isFinite = false;
                                    else
                                    {
                                        // double.Parse throws for a value that is not a number.
                                        c.delegatevalue = double.Parse(de.Value.ToString()) + c.delegatevalue;
                                        // Capacity is a struct, so the changed copy has to be
                                        // written back into the list.
                                        capacitylist[i] = c;
                                    }
                                    // del is set for any matched quota, including the switch to
                                    // unlimited.
                                    del = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Adds to the revoke counter. For an unlimited quota, "-1" sets the counter to zero
            /// and any other value makes the quota finite.
            /// </summary>
            public void RevokeCapacity(string ServiceName, string ServiceVer, Hashtable ht, string PoolName)
            {
                
                foreach (DictionaryEntry de in ht)
                {
                    for (int i = 0; i < capacitylist.Count; i++)
                    {
                        Capacity c = (Capacity)capacitylist[i];
                        if (c.pool.name == PoolName)
                        {
                            if (c.ServiceName == ServiceName && c.ServiceVer == ServiceVer)
                            {
                                if ((string)de.Key == (string)c.quota)
                                {
                                    // An unlimited quota given "-1" has its revoke counter set to
                                    // 0. Given 3, it becomes finite, and its counter stays as it
                                    // was.
                                    if ((c.quotadata.isFinite).Equals(false))
                                    {
                                        if (de.Value.ToString() == "-1")
                                            c.revokevalue = double.Parse("0.0");
                                        else
                                            c.quotadata.isFinite = true;
                                    }
                                    else
                                        c.revokevalue = double.Parse(de.Value.ToString()) + c.revokevalue;

                                    // The changed copy is always written back, in every branch.
                                    capacitylist[i] = c;
                                    // undel marks the reseller for revocation on Save.
                                    undel = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            public ArrayList GetAvailableServerToAdd(string PoolName, string ServiceName, string ServiceVer)
            {
                // A null pool name throws, but this method does not filter by pool.
                if (PoolName == null) throw new Exception("Invalid pool name");

                ArrayList srv_list=new ArrayList();

                // The array is a copy taken before the loop.
                Server[] tServers = (Server[])this.Servers.ToArray(typeof(Server));

                for (int i = 0; i < this.Servers.Count; i++)
                {
                    if (tServers[i].ServiceName == ServiceName && tServers[i].ServiceVer == ServiceVer)
                        if (tServers[i].Status == "Free")
                        {
                            Server s = tServers[i];
                            srv_list.Add(s);

                        }
                }
                return srv_list;

            }
            public void AddServer( string ServerName )
            {
                // Every server with this name is marked, not only the first. Save delegates those
                // whose flag changed.
                Server[] tServers = (Server[])this.Servers.ToArray(typeof(Server));

                for (int i = 0; i < this.Servers.Count; i++)
                {
                    if (tServers[i].ServerName == ServerName)
                    {

                        Server s = tServers[i];
                        s.Delegated = true;
                        // Server is a struct, so the changed copy has to be written back into the
                        // list.
                        this.Servers[i] = s;
                    }
                }
            }
            public void RemoveServer(string ServerName)
            {
                // Every server with this name is unmarked.
                Server[] tServers = (Server[])this.Servers.ToArray(typeof(Server));

                for (int i = 0; i < this.Servers.Count; i++)
                {
                    if (tServers[i].ServerName == ServerName)
                    {

                        Server s = tServers[i];
                        s.Delegated = false;
                        this.Servers[i] = s;
                    }
                }
            }
            public bool EnableReseller
            {
                get
                {
                    // EnableReseller starts as the opposite of IsSuspended at load.
                    return flagEnableReseller;
                }
                set
                {
                    flagEnableReseller = value;
                }
            }

            public bool EnableControlPanel
            {
                get
                {
                    // Save copies this flag into AdministrativeAccess.
                    return flagAdminAcess;
                }
                set
                {
                    flagAdminAcess = value;
                }
            }

            public bool EnableCreateSubReseller
            {
                get
                {
                    return resinfo.Reseller.EnableSubResellers;
                }
                set
                {
                    // Sub-resellers can only be switched on here. Once they are enabled, the
                    // setter does nothing.
                    if (resinfo.Reseller.EnableSubResellers == false )
                    {
                    resinfo.Reseller.EnableSubResellers = value;
                    this.flagEnableSubReseller = value;
                    }
                }
            }

            public void Save()
            {
                try
                {
                    // A pending delete takes priority over every other change.
                    if (this.removefalg )
                    {
                        host.DeleteReseller(new OUKey(ouid), true );
                        NullifyThisObject();
                        return;
                    }

                    if (this.removefalg) throw new Exception("Can't perform operation. This object is Removed");

                    // A new reseller is sent whole, with its services. Capacity counters are not
                    // used on this path.
                    if (!flagResellerCreated)
                    {
                        host.AddReseller(resinfo, this.userdata);
                    }
                    else
                    {
                        // A fresh ResellerData carries only the fields set below, so other fields
                        // of the stored reseller are not sent in this write.
                        ResellerData tresellerData = new ResellerData();
                        // EnableServices and IsSuspended are first taken from the loaded data.
                        tresellerData.EnableServices = resinfo.Reseller.EnableServices;
                        tresellerData.IsSuspended = resinfo.Reseller.IsSuspended;

                        // Suspend or resume is called only when the enabled state changed since
                        // loading.
                        if (flagEnableResellerOrignal != flagEnableReseller)
                        {
                            if (flagEnableReseller == false)
                            {
                                host.SuspendReseller(resinfo.Reseller.OUID);
                                tresellerData.IsSuspended = true;
                            }
                            else
                            {
                                host.ResumeReseller(resinfo.Reseller.OUID);
                                tresellerData.IsSuspended = false;
                            }
                        }
                        tresellerData.ContactEmail = resinfo.Reseller.ContactEmail;
                        tresellerData.Name = resinfo.Reseller.Name;
                        tresellerData.DisplayName = resinfo.Reseller.DisplayName;
                        tresellerData.ShortName = resinfo.Reseller.ShortName;
                        tresellerData.ContactPhone = resinfo.Reseller.ContactPhone;
                        tresellerData.ContactName = resinfo.Reseller.ContactName;
                        // AdministrativeAccess is sent from the flag, which UpdateReseller sets to
                        // true.
                        tresellerData.AdministrativeAccess = flagAdminAcess;
                        // If sub-resellers were on at load time, true is always sent.
                        if (this.flagEnableSubResellerOrignal == true )
                        tresellerData.EnableSubResellers = true;
                        else
                        tresellerData.EnableSubResellers = this.flagEnableSubReseller;
                        
                        // The reseller data is written before any service or capacity change.
                        host.SetResellerData(resinfo.Reseller.OUID, tresellerData);

                        ArrayList cont = new ArrayList();
                        ArrayList rem = new ArrayList();
                        // The loop bound is the larger of the status count and the service count.
                        int maxcount = ((resellerservicesstatus.Count > resinfo.Services.Length) ? resellerservicesstatus.Count : resinfo.Services.Length);
                        int i;
                        int j;
                        
                        
                        
                         ResellerServiceKey vsk;
                        if (resellerservicesstatus.Count > 0)
                        {
                            for (i = 0; i < maxcount; i++)
                            {
                                // As in SiteObject.Save, an entry counts for removal when it ends
                                // in "R".
                                if (Utility.needToRemove(resellerservicesstatus[i].ToString(), resellerservicesstatus))
                                {
                                    
                                            // The removed service's key is found in _sb, the array
                                            // as loaded.
                                            for (j = 0; j < this._sb.Length; j++)
                                            if ((this._sb[j].Name + "R") == (string)resellerservicesstatus[i])
                                            {
                                                vsk = new ResellerServiceKey();
                                                // The key comes from the loaded service's
                                                // ResellerServiceID.
                                                vsk = new ResellerServiceKey((int)this._sb[j].Service.ResellerServiceID.ID);
                                                rem.Add(vsk);
                                                break;
                                            }

                                }
                                if (Utility.needToAdd(resellerservicesstatus[i].ToString(), resellerservicesstatus))
                                {
                                    bool next = false;
                                    for (j = 0; j < resinfo.Services.Length && next == false; j++)
                                    {
                                        for (int k = 0; k < sinfolist.Length && next == false; k++)
                                            if (sinfolist[k].Service.ServiceID.ID == int.Parse( (string)((object[])this.resinfo.Services[i].Service.WhereClause)[1]) && (sinfolist[k].Service.Name + "A") == (string)resellerservicesstatus[i])
                                            {
                                                cont.Add(resinfo.Services[i]);
                                                next = true;
                                                break;
                                            }
                                    }

                                }
                            }
                        }
                        // Removals are sent before additions.
                        if (rem.Count > 0)
                            host.ResellerDeleteServices(this.resinfo.Reseller.OUID, (ResellerServiceKey[])rem.ToArray(typeof(ResellerServiceKey)));

                        if (cont.Count > 0) 
                        {
                            CreateResellerServiceInfo[] crsi = (CreateResellerServiceInfo[])cont.ToArray(typeof(CreateResellerServiceInfo));

                            host.ResellerAddServices(this.resinfo.Reseller.OUID, crsi);
                        }




                        // For each pool, every quota of that pool is sent with its delegate
                        // counter as the limit. The last quota's group is used for the whole call.
                        if (del)
                        {
                            ArrayList tempupdate = new ArrayList();
                           

                            // Every quota in the pool is sent, including those whose counter is
                            // zero, which go with limit 0.
                            for (int J = 0; J < poollist.totalCount; J++)
                            {
                                PoolData poolsrc = null;
                                QuotaGroupData quotagrp = null;
                                for (int ii = 0; ii < capacitylist.Count; ii++)
                                {
                                    Capacity cap = (Capacity)capacitylist[ii];
                                    if (cap.pool.name == poollist.items[J].name )
                                    {
                                        // The limit sent is the delegate counter alone, not the
                                        // sum of the initial value and the counter.
                                        cap.quotadata.limit = cap.delegatevalue;
                                        tempupdate.Add(cap.quotadata);
                                        poolsrc = cap.pool;
                                        quotagrp = cap.quotagroupdata;
                                    }

                                }
                                // tempupdate is emptied after each pool, so every call carries
                                // only that pool's quotas.
                                QuotaData[] tempQD = (QuotaData[])tempupdate.ToArray(typeof(QuotaData));

                                // A pool with no quotas is skipped.
                                if (tempQD.Length > 0)
                                    host.DelegateCapacity(poolsrc, quotagrp, resinfo.Reseller.OUID, tempQD);


                                tempupdate.Clear();

                            }

                        }
                        // Revocation sends the revoke counter as the limit, grouped by pool as in
                        // delegation.
                        if (undel)
                        {
                            ArrayList tempupdate = new ArrayList();

                            // Revocation walks the pools in the same order as delegation.
                            for (int J = 0; J < poollist.totalCount; J++)
                            {
                                PoolData poolsrc = null;
                                QuotaGroupData quotagrp = null;
                                foreach (Capacity cap in capacitylist)
                                {
                                    if (cap.pool.name == poollist.items[J].name)
                                    {
                                        // The limit sent is the revoke counter.
                                        cap.quotadata.limit = cap.revokevalue;
                                        tempupdate.Add(cap.quotadata);
                                        poolsrc = cap.pool;
                                        quotagrp = cap.quotagroupdata;
                                    }

                                }
                                QuotaData[] tempQD = (QuotaData[])tempupdate.ToArray(typeof(QuotaData));

                                // Revocation also passes the reseller's role, built from its
                                // RoleID.
                                if (tempQD.Length > 0)
                                    host.RevokeCapacity(poolsrc, new RoleData(resinfo.Reseller.RoleID), quotagrp, tempQD);


                                tempupdate.Clear();

                            }

                        }
                        // Both lists are copied to arrays and compared server by server.
                        Server[] slist1 = (Server[])this.Servers.ToArray(typeof(Server));
                        Server[] slist2 = (Server[])this._Servers.ToArray(typeof(Server));
                        // Servers whose Delegated flag changed since loading are delegated to the
                        // reseller or undelegated.
                        for (int iii = 0; iii < Servers.Count; iii++)
                        {
                            // Servers are matched by ServerId, and only those whose Delegated flag
                            // changed are acted on.
                            for (j = 0; j < _Servers.Count; j++)
                                if (slist1[iii].ServerId == slist2[j].ServerId && slist1[iii].Delegated != slist2[j].Delegated)
                                {
                                    if (slist1[iii].Delegated == false)
                                    {
                                        ResourceData rd1 = new ResourceData(slist1[iii].ServerId);
                                        ResourceDetails rdt = host.GetResource(rd1, false);
                                        // Undelegation uses the child resource id recorded at
                                        // load, not the server id.
                                        host.UndelegateResource(new ResourceData(slist1[iii].DedicatedToResourceID));


                                    }
                                    else
                                    {
                                        ResourceData rd1 = new ResourceData(slist1[iii].ServerId);
                                        // Delegation uses the server id and the reseller's OU.
                                        host.DelegateResource(rd1, resinfo.Reseller.OUID);
                                    }

                                }


                        }
                    }
                    // A reload resets the counters, the flags and the markers, so the object can
                    // be changed and saved again.
                    ReInitializeThisObject();
                }
                catch (Exception e)
                {
                    throw e;
                }

            }


            public void RemoveReseller()
            {
                // Only sets a flag. The delete happens on the next Save.
                this.removefalg = true;
            }

            /// <summary>
            /// Reloads everything from the backend and resets all change counters and flags.
            /// Statuses go back to "O".
            /// </summary>
            private void ReInitializeThisObject()
            {
                // The reseller is reloaded by ouid, the same key used to delete it.
                ResellerInfo informationreseller = host.GetResellerInfo(new OUKey(ouid));
                this.resinfo = new CreateResellerInfo();

                this.resinfo.Services = Util.ResellerServiceInfoToCreateResellerServiceInfo(informationreseller.Services);
                this.resinfo.Reseller = informationreseller.Reseller;
                this._sb = new ResellerServiceInfo[informationreseller.Services.Length];
                informationreseller.Services.CopyTo(this._sb, 0);
                resource_list = host.ListResources(new SearchObject(), false, false, false);
                Servers = new ArrayList();

                this._Servers = new ArrayList();

                for (int i = 0; i < resource_list.totalCount; i++)
                {
                    Server s;
                    s = new Server();
                    s.ServerId = (int)resource_list.items[i].Resource.id;
                    if (resource_list.items[i].Resource.childId != null)
                    {
                        s.Status = "Dedicated";
                        s.DedicatedToResourceID = (int)resource_list.items[i].Resource.childId;
                        s.DedicatedToResourcename = resource_list.items[i].Resource.childName;
                        s.Delegated = true;
                    }
                    if ((int)resource_list.items[i].Resource.numAllocations != 0)
                        s.Status = "Shared";
                    if (s.Status == "" || s.Status == null)
                        s.Status = "Free";
                    s.ServerName = resource_list.items[i].Resource.name;
                    s.ServiceName = resource_list.items[i].Service.Name;
                    s.ServiceVer = resource_list.items[i].Service.Version;
                    s.ServiceId = resource_list.items[i].Service.ServiceID.ID;
                    s.PoolId = (int)resource_list.items[i].Resource.poolId;
                    s.DedicatedToResourcename = resource_list.items[i].Resource.childName;
                    s.PoolName = resource_list.items[i].Resource.poolData.name;
                    this.Servers.Add(s);

                    Server ss = s; 

                    this._Servers.Add(ss);

                }


                // A new list is built before ReadCapacity, so old counters are dropped.
                capacitylist = new ArrayList();
                ReadCapacity();
                undel = false;
                del = false;
                this.flagResellerCreated = true;
                this.flagEnableReseller = !informationreseller.Reseller.IsSuspended;
                this.flagEnableResellerOrignal = !informationreseller.Reseller.IsSuspended;
                this.flagAdminAcess = informationreseller.Reseller.AdministrativeAccess;
                this.flagAdminAcessOrignal = informationreseller.Reseller.AdministrativeAccess;
                // resinfo already holds the reloaded reseller here, so both flags take the fresh
                // value.
                this.flagEnableSubResellerOrignal = resinfo.Reseller.EnableSubResellers;
                this.flagEnableSubReseller = resinfo.Reseller.EnableSubResellers;


                ServiceInfo[] sinfos = host.GetServiceInfoList();
                resellerservicesstatus = new ArrayList();

                // After a reload, the markers use the backend service name, not WhereClause.
                for (int i = 0; i < this.resinfo.Services.Length; i++)
                    resellerservicesstatus.Add(informationreseller.Services[i].Service.ServiceName + "O");
            }

            /// <summary>
            /// Used after a delete. The object is left empty, with no key or pools.
            /// </summary>
            private void NullifyThisObject()
            {
                this.resinfo = new CreateResellerInfo();
                this.userdata = new UserData();
                this.resellerdata = new ResellerData();
                this.ouid = "";
                flagResellerCreated = false;
                resellerservicesstatus = new ArrayList();
                this.sinfolist = new ServiceInfo[0];
                capacityList = new ResellerServiceInfo[0];
                capacitylist = new ArrayList();
                resource_list = new ResourceDetailsList();
                _sb = new ResellerServiceInfo[0];
                poollist = new PoolDataList();
                _Servers = new ArrayList();
                this.Servers = new ArrayList();
                this.del = false;
                this.undel = false;
                this.removefalg = false;
                this.resellerplaninfo = new ResellerPlanInfo();
                this.sinfolist = new ServiceInfo[0];
                this.flagEnableReseller = false;
                this.flagEnableResellerOrignal = false;
                this.flagAdminAcess = false;
                this.flagAdminAcessOrignal = false;
                this.flagEnableSubResellerOrignal = false;
                this.flagEnableSubReseller = false;

            }


            /// <summary>
            /// One quota of one service in one pool, with its loaded limit and the pending changes.
            /// </summary>
            private struct Capacity
            {
                public string ServiceName;
                public string ServiceVer;
                public PoolData pool;
                public string quota;
                public QuotaData quotadata;
                public QuotaGroupData quotagroupdata;
                /// <summary>
                /// initvalue is the limit loaded from the backend.
                /// </summary>
                public double initvalue;
                /// <summary>
                /// delegatevalue is the amount added since loading. Save sends it as the limit.
                /// </summary>
                public double delegatevalue;
                /// <summary>
                /// revokevalue is the amount removed since loading. Save sends it as the limit.
                /// </summary>
                public double revokevalue;
            }

            /// <summary>
            /// Server is a value type, so list entries must be read, changed and written back, as
            /// AddServer and RemoveServer do.
            /// </summary>
            public struct Server
            {
                public int ServerId;
                public string ServerName;
                /// <summary>
                /// Status is "Dedicated", "Shared" or "Free", set at load.
                /// </summary>
                public string Status;
                public string ServiceName;
                public string ServiceVer;
                public int ServiceId;
                /// <summary>
                /// DedicatedToResourceID is the child resource id. Save undelegates it when
                /// Delegated turns false.
                /// </summary>
                public int DedicatedToResourceID;
                public string DedicatedToResourcename;
                public int PoolId;
                public string PoolName;
                /// <summary>
                /// Delegated starts true only for a server with a child resource. Save compares it
                /// with the copy taken at load.
                /// </summary>
                public bool Delegated;
            }



        }
        #endregion
    }
}
