/*
 * Exports users of the provisioning engine to folders on disk and imports them back, and builds
 * site service objects from an exported service file. Export resolves each user, makes a
 * timestamped folder, writes the user's fields to info.xml, writes one info.xml per selected
 * service under a Services subfolder, records the export through ExportAddToDB, and then passes
 * the service list to ExportImport.ExportUser. Import reads that same layout with fixed XPath
 * queries, rebuilds a UserInfo with its services, adds the user, and then calls
 * ExportImport.ImportUser. Both loops log each user's failure, keep going with the next user, and
 * throw one exception at the end if any user failed.
 */
using System;
using System.Collections;
using System.IO;
using System.Resources;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

using Minonex.Lib.DataBase;
using Minonex.Lib.Backend;
using Minonex.Lib.WVH;
using Minonex.WVH;
using QuaviRa;

namespace Minonex.ProvEngine
{
    /// <summary> Used to invoke the provengine. </summary>
    public partial class MinonexProvengine : IProvEngine, IProvEngineInvoker, IDisposable
    {
        #region Spcific to Minonex Provide Engine user import/export
        /// <summary>
        /// Exports each non-null entry in turn. A failure for one user is logged and appended to
        /// exceptionstring, and the loop carries on. A non-empty TimeStamp is used as the last
        /// folder name for every user. An empty one is filled in on first use and then reused,
        /// because the parameter itself is reassigned.
        /// </summary>
        private void _ExportUsers(ExportImportOptionsUser[] exportimportoptions, OUKey ouid, string TimeStamp)
        {
            string exceptionstring = "";
            int totalCount = exportimportoptions.Length;
            int userNumber = 0;
            // userNumber counts only non-null entries, for progress text. For entries [A, null,
            // B]: A logs "1 of 3". The null makes total 2 and userNumber 0, then the loop raises
            // it to 1, so B logs "2 of 2".
            for (int i = 0; i < exportimportoptions.Length; i++, userNumber++)
            {
                // A null entry is skipped before BeginAction. That is why it also skips the
                // EndAction call at the bottom of the loop, which keeps the two calls balanced.
                if (exportimportoptions[i] == null)
                {
                    totalCount--;
                    userNumber--;
                    ActionLog.UpdateDescriptionOfParent("Exporting user {0} of {1}", (userNumber + 1).ToString(), totalCount.ToString());
                    continue;
                }
                ActionLog.UpdateDescriptionOfParent("Exporting user {0} of {1}", (userNumber + 1).ToString(), totalCount.ToString());
                ActionLog.BeginAction(LogLevel.Info, "Exporting User [{0}] to [{1}]", exportimportoptions[i].UserName, exportimportoptions[i].UserFolderLocation);
                try
                {
                    ValidateUserOptions(exportimportoptions[i]);
                    string UserName = exportimportoptions[i].UserName;
                    string folderloc = "";
                    StringBuilder info = new StringBuilder();

                    // A bare name is qualified with the login identity's domain, so "user1"
                    // becomes "user1@" plus that domain. The qualified form is used for the lookup
                    // and for the folder path.
                    if (UserName.IndexOf("@") < 0)
                    {
                        UserName = UserName + "@" + loginContext.Identity.domain;
                    }

                    UserInfo userInfo = null;
                    try
                    {
                        // With no OU the user is fetched site-wide by key. Otherwise a UserName
                        // search runs within ouid and the first match is taken. If nothing
                        // matches, userInfo stays null, and the later dereference throws inside
                        // the per-user try.
                        if (ouid == null)
                        {
                            SiteConfigManager scm = AsSiteConfigManager();
                            userInfo = scm.GetUser(new UserKey(UserName));
                        }
                        else
                        {
                            SearchObject so = new SearchObject();
                            so.AddComparison("UserName", UserName);
                            UserInfoList ulist = cm.ListUsers(so, false, ouid, true);
                            if (ulist.totalcount > 0)
                            {
                                userInfo = ulist.users[0];
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Any lookup failure is reported as a missing user. The original exception
                        // is kept as the inner exception, so the outer catch logs both messages.
                        throw new Exception(string.Format("User does not exist: {0}", UserName), e);
                    }

                    // With an explicit folder the result is
                    // <UserFolderLocation>\<UserName>\<TimeStamp>.
                    if (exportimportoptions[i].UserFolderLocation != "" && exportimportoptions[i].UserFolderLocation != null)
                    {
                        if (TimeStamp == "")
                        {
                            // The generated stamp is the current time in "MM-dd-yy HH-mm-ss" form,
                            // then a space and the index i of the entry that first needed it.
                            TimeStamp = DateTime.Now.ToString("MM-dd-yy HH-mm-ss") + " " + i;
                        }

                        folderloc = Path.Combine(exportimportoptions[i].UserFolderLocation, UserName, TimeStamp);
                        // Path.Combine drops earlier parts when a later one is rooted, and ".."
                        // segments can climb upward. This check rejects a UserName or TimeStamp
                        // that would put the folder outside the chosen base.
                        if (!IsWithinFolder(exportimportoptions[i].UserFolderLocation, folderloc))
                        {
                            throw new Exception(string.Format("Invalid export location: {0}", folderloc));
                        }
                        if (!Directory.Exists(folderloc))
                        {
                            Directory.CreateDirectory(folderloc);
                        }
                    } 
                    else
                    {
                        // Walks from the user's OU up through ParentOUID, putting each OU's
                        // Type\ShortName in front of the path. Take an "Org" OU named o1 whose
                        // parent is an "ISP" OU named i1: this gives "ISP\i1\Org\o1", and ist_ou
                        // ends as the top OU. If the user has no OU, the loop never runs and
                        // ist_ou stays null.
                        OUKey OUID = userInfo.User.OUID;
                        string relativePath = "";
                        OUData ist_ou = null;
                        while (OUID != null)
                        {
                            ist_ou = cm.GetOU(OUID);
                            relativePath = Path.Combine(ist_ou.Type, ist_ou.ShortName, relativePath);
                            OUID = ist_ou.ParentOUID;
                        }

                        // The export base is read only from the top OU's "Settings" config
                        // "Location" entry, and only when that OU's Type is "ISP". In every other
                        // case folderloc stays empty and the next check throws.
                        if (ist_ou.Type == "ISP")
                        {
                            EDictionary fconfig = cm._GetConfigData(ist_ou.OUID, "Settings", "None");
                            if (fconfig.ContainsKey("Location"))
                            {
                                folderloc = fconfig["Location"].ToString();
                            }
                        }


                        if (folderloc == "")
                        {
                            throw new Exception("Export location not specified. Contact your ISP");
                        }

                        if (TimeStamp == "")
                        {
                            TimeStamp = DateTime.Now.ToString("MM-dd-yy HH-mm-ss") + " " + i;
                        }

                        string exportBase = folderloc;
                        // Final layout is <Location>\<OU chain>\User\<UserName>\<TimeStamp>. The
                        // containment check below is made against the configured base.
                        folderloc = Path.Combine(exportBase, relativePath, "User", UserName, TimeStamp);
                        if (!IsWithinFolder(exportBase, folderloc))
                        {
                            throw new Exception(string.Format("Invalid export location: {0}", folderloc));
                        }

                        //check if this path exists
                        if (!Directory.Exists(folderloc))
                        {
                            Directory.CreateDirectory(folderloc);
                        }
                    }

                    //hack for import using info.xml
                    //the name of the info xml file
                    string infoname = "info.xml";

                    //name of the folder containing service files
                    string svcFolder = "Services";
                    // Service files go under <folderloc>\Services, and the user's own fields go in
                    // <folderloc>\info.xml. Import builds the same two paths from
                    // UserFolderLocation.
                    string svcloc = Path.Combine(folderloc, svcFolder);
                    //the full path to the info.xml
                    string iloc = Path.Combine(folderloc, infoname);

                    //variables used to store full paths to relevant directories/files.
                    string userSvcLoc = svcloc;

                    // The create, delete and create-again steps below leave the export folder
                    // existing and empty. Anything already at this timestamped path is removed
                    // recursively before files are written.
                    ActionLog.Info("Creating export folders for user {0}", UserName);
                    
                    //initialize data
                    if (!Directory.Exists(folderloc))
                    {
                        Directory.CreateDirectory(folderloc);
                    }

                    //have to check if the folder exists already
                    if (Directory.Exists(folderloc))
                    {
                        //too bad about permissions
                        Directory.Delete(folderloc, true);
                    }

                    //create new folders
                    Directory.CreateDirectory(folderloc);

                    //create service instance folders that does not already exist.
                    if (!Directory.Exists(svcloc))
                    {
                        Directory.CreateDirectory(svcloc);
                    }

                    //write user info into xml file
                    StreamWriter sw;
                    // A failure to open info.xml is wrapped with the target path, and the original
                    // is kept as the inner exception.
                    try
                    {
                        sw = new StreamWriter(iloc);
                    }
                    catch (Exception e)
                    {
                        throw new Exception(string.Format("can't open file : {0}", iloc), e);
                    }

                    ActionLog.Info("Writing export info of user {0}", UserName);
                    // Tag names and nesting must match the /User/UserData/... XPaths used by
                    // _ImportUsersFromBackup. Text fields go through SecurityElement.Escape.
                    // Enabled, Role, UserDetails and IsAdmin are written as they are. UserDetails
                    // is read back with InnerXml, so its markup survives the round trip.
                    info.Append("<User>\n <UserData>\n");
                    info.Append("<UserName>" + SecurityElement.Escape(userInfo.User.UserName) + "</UserName>\n");
                    info.Append("<City>" + SecurityElement.Escape(userInfo.User.City) + "</City>\n");
                    info.Append("<Company>" + SecurityElement.Escape(userInfo.User.Company) + "</Company>\n");
                    info.Append("<Country>" + SecurityElement.Escape(userInfo.User.Country) + "</Country>\n");
                    info.Append("<Department>" + SecurityElement.Escape(userInfo.User.Department) + "</Department>\n");
                    info.Append("<Description>" + SecurityElement.Escape(userInfo.User.Description) + "</Description>\n");
                    info.Append("<distinguishedName>" + SecurityElement.Escape(userInfo.User.distinguishedName) + "</distinguishedName>\n");
                    info.Append("<Email>" + SecurityElement.Escape(userInfo.User.Email) + "</Email>\n");
                    info.Append("<Enabled>" + userInfo.User.Enabled + "</Enabled>\n");
                    // Both EPassword and Password are written. On import, Password is replaced by
                    // decrypting EPassword, so only EPassword's value matters there.
                    info.Append("<EPassword>" + SecurityElement.Escape(userInfo.User.EPassword) + "</EPassword>\n");
                    info.Append("<FirstName>" + SecurityElement.Escape(userInfo.User.FirstName) + "</FirstName>\n");
                    info.Append("<FullName>" + SecurityElement.Escape(userInfo.User.FullName) + "</FullName>\n");
                    info.Append("<LastName>" + SecurityElement.Escape(userInfo.User.LastName) + "</LastName>\n");
                    info.Append("<MiddleName>" + SecurityElement.Escape(userInfo.User.MiddleName) + "</MiddleName>\n");
                    info.Append("<Office>" + SecurityElement.Escape(userInfo.User.Office) + "</Office>\n");
                    info.Append("<OUName>" + SecurityElement.Escape(Convert.ToString(userInfo.User.OUName)) + "</OUName>\n");
                    info.Append("<Password>" + SecurityElement.Escape(userInfo.User.Password) + "</Password>\n");
                    info.Append("<Phone>" + SecurityElement.Escape(userInfo.User.Phone) + "</Phone>\n");
                    info.Append("<POBox>" + SecurityElement.Escape(userInfo.User.POBox) + "</POBox>\n");
                    info.Append("<Role>" + userInfo.User.Role + "</Role>\n");
                    info.Append("<sAMAccountName>" + SecurityElement.Escape(userInfo.User.sAMAccountName) + "</sAMAccountName>\n");
                    info.Append("<State>" + SecurityElement.Escape(userInfo.User.State) + "</State>\n");
                    info.Append("<Street>" + SecurityElement.Escape(userInfo.User.Street) + "</Street>\n");
                    info.Append("<UserDetails>" + userInfo.User.UserDetails + "</UserDetails>\n");
                    info.Append("<Zip>" + SecurityElement.Escape(userInfo.User.Zip) + "</Zip>\n");
                    info.Append("<ADPath>" + SecurityElement.Escape(Convert.ToString(userInfo.User.ADPath)) + "</ADPath>\n");
                    info.Append("<IsAdmin>" + userInfo.User.IsAdmin + "</IsAdmin>\n");
                    info.Append("</UserData>\n\n");
                    info.Append("</User>\n\n");
                    sw.Write(info.ToString());
                    sw.Flush();
                    sw.Close();
                    // info is cleared because the same builder is reused for each service file
                    // below.
                    info.Clear();

                    // Export Service Information into file
                    UserServiceOptions[] usvcoptions = new UserServiceOptions[userInfo.Services.Length];
                    int vsicount = 0;

                    if (exportimportoptions[i].WithAllServices || exportimportoptions[i].SvcOptions != null)
                    {
                        foreach (VirtualServiceUserInfo vsiu in userInfo.Services)
                        {
                            // With WithAllServices the condition on j never ends the loop. The if
                            // below is then true on j = 0, and its break leaves after one pass.
                            // Without it, j walks SvcOptions looking for a matching name and
                            // version.
                            for (int j = 0; exportimportoptions[i].WithAllServices || j < exportimportoptions[i].SvcOptions.Length; j++)
                            {
                                if (exportimportoptions[i].WithAllServices ||
                                    (vsiu.User.ServiceName == exportimportoptions[i].SvcOptions[j].ServiceName &&
                                     vsiu.User.ServiceVersion == exportimportoptions[i].SvcOptions[j].ServiceVersion))
                                {
                                    // The folder is named <ServiceName>_<ServiceVersion>, taken
                                    // from the first component. Import with WithAllServices splits
                                    // this name at its last underscore, so "Mail_2.1" becomes name
                                    // "Mail" and version "2.1". A service with no components
                                    // throws here.
                                    svcloc = Path.Combine(userSvcLoc, vsiu.Components[0].ServiceName + "_" + vsiu.Components[0].ServiceVersion);
                                    string vsiloc = Path.Combine(svcloc, infoname);
                                    ActionLog.Info("Exporting service {0} of user {1}", vsiu.User.ServiceDisplayName, UserName);

                                    if (!Directory.Exists(svcloc))
                                    {
                                        Directory.CreateDirectory(svcloc);
                                    }

                                    //create new XmlDocument
                                    sw = new StreamWriter(vsiloc);
                                    // Each service gets its own info.xml with the user name, the
                                    // service fields and the raw config XML. After it comes one
                                    // element per component. Unlike the user file, these values
                                    // are not escaped.
                                    info.Append("<User>\n <UserData>\n");
                                    info.Append("<Name>" + SecurityElement.Escape(userInfo.User.UserName) + "</Name>\n</UserData>\n");
                                    info.Append("<Services>\n");
                                    info.Append("<VirtualServiceUserInfo>\n");
                                    info.Append("<ServiceName>" + vsiu.User.ServiceName + "</ServiceName>\n");
                                    info.Append("<ServiceVersion>" + vsiu.User.ServiceVersion + "</ServiceVersion>\n");
                                    info.Append("<ServiceDisplayName>" + vsiu.User.ServiceDisplayName + "</ServiceDisplayName>\n");
                                    info.Append("<ServiceDisplayVersion>" + vsiu.User.ServiceDisplayVersion + "</ServiceDisplayVersion>\n");
                                    info.Append("<config>\n");
                                    info.Append(vsiu.User.config.xml);
                                    info.Append("</config>\n");

                                    string serverName = "";
                                    foreach (VirtualServiceComponentUserData component in vsiu.Components)
                                    {
                                        // Every component also gets an empty <Name>_<Version>
                                        // subfolder under the service folder.
                                        string componentLoc = Path.Combine(svcloc, component.Name + "_" + component.Version);
                                        if (!Directory.Exists(componentLoc))
                                        {
                                            Directory.CreateDirectory(componentLoc);
                                        }
                                        info.Append("<VirtualServiceComponentUserData>\n");
                                        info.Append("<Name>" + component.Name + "</Name>\n");
                                        info.Append("<Version>" + component.Version + "</Version>\n");
                                        info.Append("<DisplayVersion>" + component.DisplayVersion + "</DisplayVersion>\n");
                                        info.Append("<DisplayName>" + component.DisplayName + "</DisplayName>\n");
                                        info.Append("<config>\n");
                                        info.Append(component.config.xml);
                                        info.Append("</config>\n");
                                        info.Append("</VirtualServiceComponentUserData>\n");
                                        // Each pass overwrites serverName, so the file records the
                                        // server of the last component listed.
                                        serverName = component.ServerName;
                                    }
                                    info.Append("<ServerName>" + serverName + "</ServerName>\n");

                                    info.Append("</VirtualServiceUserInfo>\n");
                                    info.Append("</Services>\n</User>\n ");

                                    sw.Write(info.ToString());
                                    sw.Flush();
                                    sw.Close();
                                    info.Clear();

                                    //add options to service options array
                                    usvcoptions[vsicount] = new UserServiceOptions();
                                    usvcoptions[vsicount].ServiceName = vsiu.User.ServiceName;
                                    usvcoptions[vsicount].ServiceVersion = vsiu.User.ServiceVersion;
                                    // ConfigOnly comes from the matched option at index j. Under
                                    // WithAllServices, j is always 0, so the first option's
                                    // ConfigOnly applies to every service. When there are no
                                    // options it is false.
                                    if ((exportimportoptions[i].SvcOptions != null) && (exportimportoptions[i].SvcOptions.Length > 0))
                                    {
                                        usvcoptions[vsicount].ConfigOnly = exportimportoptions[i].SvcOptions[j].ConfigOnly;
                                    }
                                    else
                                    {
                                        usvcoptions[vsicount].ConfigOnly = false;
                                    }
                                    vsicount++;

                                    // The break keeps one entry per service, even if several
                                    // options would match it.
                                    break;
                                }
                            }
                        }
                    }

                    // Records the export with the user name, kind "User", folder, description and
                    // the shared TimeStamp.
                    ExportAddToDB(userInfo.User.UserName, "User", folderloc, exportimportoptions[i].Description, TimeStamp);

                    //Export the Service
                    // If there is no VSI for user then dont call exportimport Export as informtion is already got by above code.
	                if (userInfo.Services.Length > 0)
					{
						ExportImport exportImport = new ExportImport(AsSiteConfigManager());
						exportImport.ExportUser(userInfo.User, userSvcLoc, usvcoptions);
					}
                }
                catch (Exception e)
                {
                    // Each failure adds its message, and its inner message when there is one, on
                    // new lines. The text is logged for each user, and here it is only tested for
                    // emptiness.
                    if (e.InnerException == null)
                    {
                        ActionLog.Err(e.Message);
                        exceptionstring = exceptionstring + Environment.NewLine + e.Message;
                    }
                    else
                    {
                        ActionLog.Err(e.Message, e.InnerException.Message);
                        exceptionstring = exceptionstring + Environment.NewLine + e.Message + Environment.NewLine + e.InnerException.Message;
                    }
                }
                ActionLog.EndAction();
            }
            if (exceptionstring != "")
            {
                // One exception is thrown with a fixed message id once all users have been tried.
                // The per-user details are in the log, not in this exception.
                throw new Exception(_("MSGID_177D8CC3"));
            }
        }

        /// <summary>
        /// Imports each entry from the folder layout written by _ExportUsers. UserFolderLocation
        /// must point at the timestamped folder that holds info.xml and Services. Every user is
        /// placed in ouid, whatever OU it was exported from. Failures are collected for each user,
        /// as in export.
        /// </summary>
        private void _ImportUsersFromBackup(ExportImportOptionsUser[] exportimportoptions, OUKey ouid)
        {
            string exceptionstring = "";

            for (int i = 0; i < exportimportoptions.Length; i++)
            {
            	try
            	{
					// Progress counts every slot, null ones included. The finally block makes sure
					// EndAction runs even when continue skips a null entry.
					ActionLog.UpdateDescriptionOfParent("Importing user {0} of {1}", (i + 1).ToString(), exportimportoptions.Length.ToString());
                    ActionLog.BeginAction(LogLevel.Info, "Importing user [{0}]", exportimportoptions[i] == null ? "" : exportimportoptions[i].UserName);
                    if (exportimportoptions[i] == null)
                        continue;
                    ValidateUserOptions(exportimportoptions[i]);
                    string Username = exportimportoptions[i].UserName;

                    string folderloc = exportimportoptions[i].UserFolderLocation;

                    //hack for import using info.xml
                    //the name of the info xml file
                    string infoname = "info.xml";

                    //the full path to the info.xml
                    string iloc = Path.Combine(folderloc, infoname);

                    //name of the folder containing service files
                    string svcFolder = "Services";

                    //variables used to store full paths to relevant directories/files.
                    string userSvcLoc = Path.Combine(folderloc, svcFolder);

                    ActionLog.Info("Loading import info of user {0}", Username);

                    XmlDocument xmlDoc = new XmlDocument();

                    //try loading file into XmlDocument
                    try
                    {
                        // A load or parse failure is wrapped with the file path, and the original
                        // is kept as the inner exception.
                        xmlDoc.Load(iloc);
                    }
                    catch (Exception e)
                    {
                        //Can not load XmlDocument
                        throw new Exception(string.Format("Cant load xml file {0}", iloc), e);
                    }

                    XmlNode USERINFO = xmlDoc.DocumentElement;

                    // Add User
                    {
                        // Fill User Data
                        UserData userData = new UserData();
                        // Each field takes the first node matching an absolute path. If any
                        // element is absent or its text cannot be parsed, this user's import
                        // throws and goes to the per-user catch.
                        userData.UserName = USERINFO.SelectNodes("/User/UserData/UserName")[0].InnerText;

                        userData.City = USERINFO.SelectNodes("/User/UserData/City")[0].InnerText;
                        userData.Company = USERINFO.SelectNodes("/User/UserData/Company")[0].InnerText;
                        userData.Country = USERINFO.SelectNodes("/User/UserData/Country")[0].InnerText;
                        userData.Department = USERINFO.SelectNodes("/User/UserData/Department")[0].InnerText;
                        userData.Description = USERINFO.SelectNodes("/User/UserData/Description")[0].InnerText;
                        userData.distinguishedName = USERINFO.SelectNodes("/User/UserData/distinguishedName")[0].InnerText;
                        userData.Email = USERINFO.SelectNodes("/User/UserData/Email")[0].InnerText;
                        // bool.Parse accepts the "True"/"False" text that the export wrote from
                        // the bool values.
                        userData.Enabled = bool.Parse(USERINFO.SelectNodes("/User/UserData/Enabled")[0].InnerText);
                        userData.EPassword = USERINFO.SelectNodes("/User/UserData/EPassword")[0].InnerText;
                        userData.FirstName = USERINFO.SelectNodes("/User/UserData/FirstName")[0].InnerText;
                        userData.FullName = USERINFO.SelectNodes("/User/UserData/FullName")[0].InnerText;
                        userData.LastName = USERINFO.SelectNodes("/User/UserData/LastName")[0].InnerText;
                        userData.MiddleName = USERINFO.SelectNodes("/User/UserData/MiddleName")[0].InnerText;
                        userData.Office = USERINFO.SelectNodes("/User/UserData/Office")[0].InnerText;
                        userData.Password = USERINFO.SelectNodes("/User/UserData/Password")[0].InnerText;
                        userData.Phone = USERINFO.SelectNodes("/User/UserData/Phone")[0].InnerText;
                        userData.POBox = USERINFO.SelectNodes("/User/UserData/POBox")[0].InnerText;
                        userData.Role = int.Parse(USERINFO.SelectNodes("/User/UserData/Role")[0].InnerText);
                        userData.sAMAccountName = USERINFO.SelectNodes("/User/UserData/sAMAccountName")[0].InnerText;
                        userData.State = USERINFO.SelectNodes("/User/UserData/State")[0].InnerText;
                        userData.Street = USERINFO.SelectNodes("/User/UserData/Street")[0].InnerText;
                        userData.UserDetails = USERINFO.SelectNodes("/User/UserData/UserDetails")[0].InnerXml;
                        userData.Zip = USERINFO.SelectNodes("/User/UserData/Zip")[0].InnerText;
                        userData.IsAdmin = bool.Parse(USERINFO.SelectNodes("/User/UserData/IsAdmin")[0].InnerText);
                        userData.OUID = ouid;
                        // The exported name carries "@domain", and only the part before it is
                        // kept, so "user1@d" becomes "user1". A name with no "@" gives -1 here and
                        // makes Substring throw.
                        int pos = userData.UserName.IndexOf("@");
                        userData.UserName = userData.UserName.Substring(0, pos);
                        // The plain Password read above is replaced by decrypting EPassword with
                        // Util.USERPWD_KEY.
                        userData.Password = Util.SimpleDecrypt(USERINFO.SelectNodes("/User/UserData/EPassword")[0].InnerText, Util.USERPWD_KEY);

                        UserInfo ui = new UserInfo();
                        ui.User = userData;

                        //fill service Data
                        UserServiceOptions[] usvcoptions;
                        if (exportimportoptions[i].WithAllServices)
                        {
                            //Useroption size get filled
                            string[] ss;
                            try
                            {
                                // With WithAllServices, the service list is taken from the names
                                // of the subfolders in Services, not from the options.
                                ss = Directory.GetDirectories(userSvcLoc);
                            }
                            catch (Exception e)
                            {
                                throw new Exception(string.Format("Invalid Path {0}", userSvcLoc), e);
                            }
                            usvcoptions = new UserServiceOptions[ss.Length];
                            for (int j = 0; j < ss.Length; j++)
                            {
                                try
                                {
                                    // A folder path ending "\Services\Mail_2.1" splits at its last
                                    // underscore into version "2.1", and the part before it is cut
                                    // at the last separator to give name "Mail". A folder with no
                                    // underscore throws at the Substring after the entry was
                                    // created, so it stays in the array with no name or version.
                                    int position = ss[j].LastIndexOf("_");
                                    usvcoptions[j] = new UserServiceOptions();
                                    usvcoptions[j].ConfigOnly = false;
                                    usvcoptions[j].ConfigOnly = false;
                                    if (exportimportoptions[i].SvcOptions != null && exportimportoptions[i].SvcOptions.Length > 0)
                                    {
                                        // Under WithAllServices the first option's ConfigOnly is
                                        // applied to every folder found.
                                        usvcoptions[j].ConfigOnly = exportimportoptions[i].SvcOptions[0].ConfigOnly;
                                    }
                                    string spath = ss[j].Substring(0, position);
                                    int position2 = spath.LastIndexOf(Path.DirectorySeparatorChar);
                                    usvcoptions[j].ServiceName = spath.Substring(position2 + 1);
                                    usvcoptions[j].ServiceVersion = ss[j].Substring(position + 1);
                                }
                                catch
                                {
                                    ActionLog.Err("Invalid Folder Name or Format: {0}", ss[j]);
                                }
                            }
                        }
                        else if (exportimportoptions[i].SvcOptions == null)
                        {
                            usvcoptions = new UserServiceOptions[0];
                        }
                        else
                        {
                            // Without WithAllServices, the given options are copied one for one.
                            usvcoptions = new UserServiceOptions[exportimportoptions[i].SvcOptions.Length];
                            for (int j = 0; j < exportimportoptions[i].SvcOptions.Length; j++)
                            {
                                usvcoptions[j] = new UserServiceOptions();
                                usvcoptions[j].ConfigOnly = exportimportoptions[i].SvcOptions[j].ConfigOnly;
                                usvcoptions[j].ServiceName = exportimportoptions[i].SvcOptions[j].ServiceName;
                                usvcoptions[j].ServiceVersion = exportimportoptions[i].SvcOptions[j].ServiceVersion;
                            }
                        }

                        //import services
                        VirtualServiceUserInfo[] vsui = new VirtualServiceUserInfo[usvcoptions.Length];
                        // k advances only on success, so the imported services are packed at the
                        // front of vsui. A service that fails is logged and skipped, and the user
                        // is still added.
                        for (int j = 0, k = 0; j < usvcoptions.Length; j++)
                        {
                            VirtualServiceUserInfo vusvcinfo;
                            try
                            {
                                vusvcinfo = ImportUserService(folderloc, usvcoptions[j].ServiceName, usvcoptions[j].ServiceVersion, ouid);
                            }
                            catch (Exception e)
                            {
                                ActionLog.Err("Importing service {0} {1} failed: {2}", usvcoptions[j] == null ? "" : usvcoptions[j].ServiceName, usvcoptions[j] == null ? "" : usvcoptions[j].ServiceVersion, e.Message);
                                continue;
                            }
                            vsui[k++] = vusvcinfo;
                        }

                        // The unused null slots are dropped, so Services holds only the services
                        // that were imported.
                        ui.Services = Array.FindAll(vsui, v => v != null);

                        try
                        {
                            // Add the user into the database.
                            _AddUser(ui, false, true);
                        }
                        catch (Exception e)
                        {
                            throw e;
                        }

                        //Import the user info
                        if (ui.Services.Length > 0)
                        {
                            ExportImport exportImport = new ExportImport(AsSiteConfigManager());
                            exportImport.ImportUser(ui.User, userSvcLoc, usvcoptions);
                        }
                    }
                }
                catch (Exception e)
                {
                    if (e.InnerException == null)
                    {
                        ActionLog.Err(e.Message);
                        exceptionstring = exceptionstring + Environment.NewLine + e.Message;
                    }
                    else
                    {
                        ActionLog.Err(e.Message, e.InnerException.Message);
                        exceptionstring = exceptionstring + Environment.NewLine + e.Message + Environment.NewLine + e.InnerException.Message;
                    }
                }
                finally
                {
                    ActionLog.EndAction();
                }
            }
            // As in export, one exception with a fixed message id reports that at least one user
            // failed, and the details are in the log.
            if (exceptionstring != "")
            {
                throw new Exception(_("MSGID_2F0F96B"));
            }
        }
        #endregion

        #region common

        #region ValidateImportUserOptions
        // validate import sub-site file options
        private void ValidateSiteOptions(ExportImportOptionsSite exportimportoption)
        {
            // Only SiteName is checked: a null or empty name throws, and nothing else in the
            // options is tested.
            if ((exportimportoption.SiteName == "") || (exportimportoption.SiteName == null))
            {
                throw new Exception(string.Format("Invalid SiteName :{0}", exportimportoption.SiteName));
            }
        }

        // checks that path resolves to a location below baseFolder
        private static bool IsWithinFolder(string baseFolder, string path)
        {
            // Both paths are made absolute, and the base gets exactly one trailing separator, so
            // "C:\exp" cannot match "C:\exp2\x". The comparison ignores case. For example,
            // "C:\exp\..\other" resolves to "C:\other" and returns false.
            string fullPath = Path.GetFullPath(path);
            string root = Path.GetFullPath(baseFolder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        // validate import user file options
        private void ValidateUserOptions(ExportImportOptionsUser exportimportoption)
        {
            // Only the user name is checked, and a null or empty value throws. Callers skip null
            // entries before calling this.
            if ((exportimportoption.UserName == "") || (exportimportoption.UserName == null))
            {
                throw new Exception(string.Format("Invalid UserName: {0}", exportimportoption.UserName));
            }
        }
        #endregion

        #region ImportService
        //imports a site service from given file -- private
        private VirtualServiceInfo ImportSiteService(string OrgPath, string SvcName, string SvcVersion, int PoolID, string Server)
        {
            //hack for import using info.xml
            //the name of the info xml file
            string infoname = "info.xml";

            //the name of the folder containing the service info files
            string svcFolder = "Services";

            // Reads <OrgPath>\Services\<SvcName>_<SvcVersion>\info.xml. Its root is /Site, not
            // /User, so this reads site exports, not the per-user service files.
            string iloc = Path.Combine(OrgPath, svcFolder, SvcName + "_" + SvcVersion, infoname);

            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.Load(iloc);
            }
            catch (Exception e)
            {
                ActionLog.Err("Cant load xml file {0}", iloc);
                ActionLog.Err("{0}", e.Message);
                // The failure is logged here and also rethrown with the path, with the original as
                // the inner exception.
                throw new Exception(string.Format("Cant load xml file {0}", iloc), e);
            }
            
            XmlNode USERINFO = xmlDoc.DocumentElement;

            //get info from xml file
            string ServiceName, ServiceVersion, ServiceDisplayName, ServiceDisplayVersion;
            ServiceName = USERINFO.SelectNodes("/Site/Services/VirtualService/ServiceName")[0].InnerText;
            ServiceVersion = USERINFO.SelectNodes("/Site/Services/VirtualService/ServiceVersion")[0].InnerText;
            ServiceDisplayName = USERINFO.SelectNodes("/Site/Services/VirtualService/ServiceDisplayName")[0].InnerText;
            ServiceDisplayVersion = USERINFO.SelectNodes("/Site/Services/VirtualService/ServiceDisplayVersion")[0].InnerText;
            // A PoolID below 1 or an empty Server means the value stored in the file is used.
            // Otherwise the caller's value overrides the file.
            if (PoolID < 1)
            {
                PoolID = int.Parse(USERINFO.SelectNodes("/Site/Services/VirtualService/PoolID")[0].InnerText);
            }
            if ((Server == "") || (Server == null))
            {
                Server = USERINFO.SelectNodes("/Site/Services/VirtualService/ServerName")[0].InnerText;
            }
            bool ServiceStatus = bool.Parse(USERINFO.SelectNodes("/Site/Services/VirtualService/Status")[0].InnerText);
            // The service config is rebuilt from the raw inner XML of the config element. Only the
            // first VirtualService element in the file is read.
            EDictionary ServiceConfig = new EDictionary(USERINFO.SelectNodes("/Site/Services/VirtualService/config")[0].InnerXml);
            XmlNodeList componentNames = USERINFO.SelectNodes("/Site/Services/VirtualService/VirtualServiceComponentData");
            VirtualServiceComponentData[] components = new VirtualServiceComponentData[componentNames.Count];

            int i = 0;
            foreach (System.Xml.XmlNode componentName in componentNames)
            {
                Hashtable compInfo = new Hashtable();
                // Each child element of a component becomes a Hashtable entry keyed by element
                // name. Names containing "config" or "Config" keep their inner XML, and all others
                // keep their text. A repeated element name makes Hashtable.Add throw.
                foreach (System.Xml.XmlNode node in componentName)
                {
                    if ((node.Name.IndexOf("config") > -1) || (node.Name.IndexOf("Config") > -1))
                    {
                        compInfo.Add(node.Name, node.InnerXml);
                    }
                    else
                    {
                        compInfo.Add(node.Name, node.InnerText);
                    }
                }
                String ComponentName, ComponentVersion, ComponentDisplayName, ComponentDisplayVersion;
                // If a required key such as Name, Status, config or ServiceComponentInstanceConfig
                // is absent, the lookup returns null and ToString throws.
                ComponentName = compInfo["Name"].ToString();
                ComponentVersion = compInfo["Version"].ToString();
                ComponentDisplayName = compInfo["DisplayName"].ToString();
                ComponentDisplayVersion = compInfo["DisplayVersion"].ToString();

                bool CompStatus = bool.Parse(compInfo["Status"].ToString());
                EDictionary ComponentConfig = new EDictionary(compInfo["config"].ToString());
                EDictionary ComponentInstanceConfig = new EDictionary(compInfo["ServiceComponentInstanceConfig"].ToString());
                // Every component is given the same Server, whether it came from the caller or
                // from the file.
                components[i++] = CreateVirtualServiceComponent(ServiceName,
                                                                ServiceVersion,
                                                                ComponentName,
                                                                ComponentVersion,
                                                                ComponentDisplayName,
                                                                ComponentDisplayVersion,
                                                                CompStatus,
                                                                ComponentConfig,
                                                                ComponentInstanceConfig,
                                                                Server);
            }

            // The components are passed in file order as the params array.
            VirtualServiceInfo serviceInfo = CreateVirtualServiceInfo(ServiceName,
                                                                        ServiceVersion,
                                                                        ServiceDisplayName,
                                                                        ServiceDisplayVersion,
                                                                        ServiceStatus,
                                                                        PoolID,
                                                                        ServiceConfig,
                                                                        components);

            return serviceInfo;
        }

        /// <summary >
        /// This method would generate the VirtualServiceInfo object
        /// </summary >
        /// <param name="ServiceName" >name of Virtual Service</param >
        /// <param name="ServiceVersion" >version of Virtual Service</param >
        /// <param name="ServiceDisplayName" >display name of Virtual Service</param >
        /// <param name="ServiceDisplayVersion" >display version of Virtual Service</param >
        /// <param name="ServiceStatus" >service status</param >
        /// <param name="PoolID" >Pool ID</param >
        /// <param name="ServiceConfig" >service configuration</param >
        /// <param name="Components" >Service component</param >
        /// <returns > Filled VirtualServiceInfo object</returns >
        private VirtualServiceInfo CreateVirtualServiceInfo(string ServiceName, string ServiceVersion, string ServiceDisplayName, string ServiceDisplayVersion, bool ServiceStatus, int PoolID, EDictionary ServiceConfig, params VirtualServiceComponentData[] Components)
        {
            VirtualServiceData serviceData = new VirtualServiceData();
            // The key is built from the name and version, and both are also stored as separate
            // fields, so they must stay in step.
            serviceData.ServiceID = new ServiceKey(ServiceName, ServiceVersion);
            serviceData.config = ServiceConfig;
            serviceData.PoolID = PoolID;
            serviceData.ServiceName = ServiceName;
            serviceData.ServiceVersion = ServiceVersion;
            serviceData.ServiceDisplayName = ServiceDisplayName;
            serviceData.ServiceDisplayVersion = ServiceDisplayVersion;
            serviceData.Status = ServiceStatus;
            return (new VirtualServiceInfo(serviceData, Components));
        }

        /// <summary >
        /// This method would generate the VirtualServiceComponentData object
        /// </summary >
        /// <param name="ServiceName" >name of Virtual Service</param >
        /// <param name="ServiceVersion" >version of Virtual Service</param >
        /// <param name="ComponentName" >Name of Component</param >
        /// <param name="ComponentVersion" >version of Component</param >
        /// <param name="ComponentDisplayName" >Display name of Component</param >
        /// <param name="ComponentDisplayVersion" >Display version of Componment</param >
        /// <param name="CompStatus" >Component status</param >
        /// <param name="ComponentConfig" >Component configuration</param >
        /// <param name="ComponentInstanceConfig" >Component Instance configuration</param >
        /// <param name="Server" >Name of the machine name</param >
        /// <returns > Filled VirtualServiceComponentData object</returns >
        private VirtualServiceComponentData CreateVirtualServiceComponent(string ServiceName, string ServiceVersion, string ComponentName, string ComponentVersion, string ComponentDisplayName, string ComponentDisplayVersion, bool CompStatus, EDictionary ComponentConfig, EDictionary ComponentInstanceConfig, string Server)
        {
            VirtualServiceComponentData componentData = new VirtualServiceComponentData();
            // The key arguments are in the order component name, component version, service name,
            // service version.
            componentData.ServiceComponentID = new ServiceComponentKey(ComponentName,
                                                                        ComponentVersion,
                                                                        ServiceName,
                                                                        ServiceVersion);
            componentData.config = ComponentConfig;
            componentData.Name = ComponentName;
            componentData.Version = ComponentVersion;
            componentData.DisplayName = ComponentDisplayName;
            componentData.DisplayVersion = ComponentDisplayVersion;
            componentData.Status = CompStatus;
            componentData.ServiceComponentInstanceConfig = ComponentInstanceConfig;
            componentData.ServerName = Server;
            return componentData;
        }
        #endregion
        #endregion
    }
}
