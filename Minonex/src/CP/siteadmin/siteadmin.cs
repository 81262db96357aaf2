/*
 * Base pages for the site administration console and their subclasses. SiteAdminPage builds a
 * two-column frame whose task box holds an UltimatePanel menu. The menu is made from the org-admin
 * command bars, with per-service shortcut groups inserted when the reports bar is reached and
 * per-service help links appended to the help bar. Each of these pages runs a role check on Load
 * that lets only a siteadmin login through. The portal subclass swaps in a plain frame whose three
 * columns are filled by event handlers, while the virtual service pages copy sid, vsid, scid and
 * vscid query values into login-level data in OnInit, before base initialization runs.
 */
namespace Minonex.CP.siteadmin {
using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.WVH;
using Minonex.CP.Lib;
using Minonex.CP.Lib.Pages;
using Minonex.CP.Lib.Controls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Navigation;
using Minonex.Lib.UI.Navigation.UltimatePanelBuilder;
using Minonex.Lib.UI.Portal;
using System.Xml;
public class SiteAdminPage : NavBaseForm {
    protected override IBasePageFrame CreateBasePageFrame()
     {
		return new TwoColumnPageFrame();
	}
    protected override void PrepareFrame(IBasePageFrame frame,Html html)
     {
		// PrepareFrame relies on CreateBasePageFrame returning a TwoColumnPageFrame; a subclass
		// that changes the frame type, as SiteAdminPortal does, overrides both methods.
		TwoColumnPageFrame tcframe = frame as TwoColumnPageFrame;
		PrepareLoginInfo(tcframe.Login);
		tcframe.Favorites.Visible = false;
		PrepareTaskboxes(tcframe.TaskBoxes);
		PrepareMainCanvas(tcframe.Content,html);
	}
    /// <summary>
    /// Backing field for the SiteInfo property; filled on first read and kept for the life of this
    /// page object.
    /// </summary>
    private SiteInfo _SiteInfo = null;

    public SiteAdminPage() {
	    this.Load += new EventHandler(this.VerifyLoginRole);
    }

    /// <summary>
    /// A non-site-admin login is logged out if a connection stack exists, otherwise sent to the
    /// logout path; both redirects pass true, so the request ends at the first redirect that runs.
    /// </summary>
    private void VerifyLoginRole(object sender, EventArgs e) {
		// A siteadmin login returns at once; everything below runs only for other roles.
		if (this.GoodRole) return;
		if (!ConnectionManager.IsStackEmpty)
			ConnectionManager.Logout();
		else
			Response.Redirect(Globals.LogoutPath, true);
		Response.Redirect(Request.RawUrl, true);
	}

    /// <summary>
    /// True only when the login behind ProvEngine has the siteadmin role; the user pages use the
    /// same check with LoginRole.user.
    /// </summary>
    private bool GoodRole {
		get {
			LoginRole role = ((ILogin)ProvEngine).Login.role;
			return role == LoginRole.siteadmin;
		}
	}

    /// <summary>
    /// SiteInfo builds its OUKey from this name, so the working domain decides which site the page
    /// administers.
    /// </summary>
    public string SiteName {
	    get {
		    return Globals.WorkingDomain;
	    }
    }
    
    /// <summary>
    /// Double-checked lazy load: the unlocked test skips the lock once loaded, and the second test
    /// inside the lock keeps two callers from both fetching. Nothing here resets the field, so the
    /// value fetched first is used for the rest of the page's life.
    /// </summary>
    public SiteInfo SiteInfo {
	    get {
		    if (_SiteInfo != null)
			    return _SiteInfo;
		    lock (this) {
			    if (_SiteInfo == null)
				    _SiteInfo = ((IProvEngine) ProvEngine).GetSiteInfo(new OUKey(this.SiteName));
		    }
		    return _SiteInfo;
	    }
    }

    /// <summary>
    /// Reads the "Settings" OU configuration; on failure the page error message is set and null is
    /// returned, so callers must handle null.
    /// </summary>
    public Minonex.Lib.WVH.EDictionary Settings {
		get {
			Minonex.Lib.WVH.EDictionary setting = null;
			try {
				setting = ((IProvEngine) this.ProvEngine).GetOUConfig("Settings", "None");
			} 
			catch (Exception e) {
				SetErrorMessage(_("MSGID_360"), e);
			}
			return setting;
		}
	}
    /// <summary>
    /// Finds the virtual service whose service ID equals serviceid, then resumes it when status is
    /// true or suspends it when false. If several match, the last one's key is used; if none match,
    /// nothing is called. Any failure, including the SiteInfo lookup, becomes a session error
    /// message instead of propagating.
    /// </summary>
    protected void ChangeServiceStatus(bool status, int serviceid) {
		Minonex.Lib.LocalLog.Log("New status '" + status + "' serviceID=" + serviceid);
		try {
			VirtualServiceKey vskey = null;
			foreach (VirtualServiceInfo vsinfo in this.SiteInfo.Services)
				if (vsinfo.VirtualService.ServiceID.ID == serviceid)
					vskey = vsinfo.VirtualService.VirtualServiceID;
			if (vskey != null)
				if (status == true)
					((IProvEngine) ConnectionManager.CurrentProvEngine()).ResumeVirtualService(vskey);
				else
					((IProvEngine) ConnectionManager.CurrentProvEngine()).SuspendVirtualService(vskey);
		} catch (Exception e) {
			SetSessionErrorMessage(_("MSGID_420"), e);
		}
	}

    private SiteInfo GetSite() {
		return SiteInfo;
	}
    /// <summary>
    /// Folder below ExactApplicationPath where getHelpURL expects
    /// ServiceName\ServiceVersion\HelpData.xml.
    /// </summary>
    private const string HELP_URL_PATH = "\\help\\siteadmin\\Services\\";
    /// <summary>
    /// Character limit for service group titles in the task panel; PrepareServiceGroups cuts longer
    /// names to fit.
    /// </summary>
    private const int MAX_GROUP_WIDTH = 13;
    virtual protected void PrepareLoginInfo(Panel parent)
     {
		parent.Controls.Add(new LoginInfoBox());
	}
    protected override bool DisplayAbout
     {
		get { return false; }
	}
    protected override HelpAnchor HelpAnchor
     {
		get { 
			IContextHelp help = new HelpSystem("online_help");
			return help.getAnchor();
		}
	}
    /// <summary>
    /// Sets up the navigation panel builder with its script and image folders, CurrentRootPath as
    /// the base for links and a width of 120, then lets PrepareNavigation fill it.
    /// </summary>
    virtual protected void PrepareTaskboxes(Panel parent)
     {
		String jsDir = Globals.ApplicationPath + "/common/client_scripts/UltimatePanel";
		String imgDir = Globals.ImagePath + "/UltimatePanel";
		
		UltimatePanelBuilder panelBuilder = 
			new UltimatePanelBuilder("", jsDir, imgDir);
		panelBuilder.ID = "orgadmin_menu";
		panelBuilder.BaseHyperlinkPath = Globals.CurrentRootPath;
		panelBuilder.Width = 120;
	 
		PrepareNavigation(panelBuilder);
		  
		// The panel is taken from the builder only after PrepareNavigation has added all groups.
		parent.Controls.Add(panelBuilder.Panel);
	}
    /// <summary>
    /// This null target is passed to every CommandMenu built in PrepareNavigation.
    /// </summary>
    override protected String DefaultTarget
     {
		get {
			return null;
		}
	}
    /// <summary>
    /// Walks the org-admin command bars in order, adding one group per bar that ends up with items.
    /// Service shortcut groups go into the builder when the "reports" bar is reached, so they
    /// appear before the reports group itself. The "help" bar gets per-service help entries
    /// appended before its item count is checked, so it can appear even with no static items.
    /// </summary>
    protected void PrepareNavigation(UltimatePanelBuilder pb)
     {
		Minonex.CP.Lib.Commands.CommandBar root = Minonex.CP.Lib.Commands.CommandGlobals.OrgAdminMenu;
 		 
		foreach (Minonex.CP.Lib.Commands.CommandBar cb in root.CommandBars) {
			Minonex.CP.Lib.Commands.CommandMenu cm = new Minonex.CP.Lib.Commands.CommandMenu(cb,DefaultTarget);
			if (cb.ID == "reports") {
				PrepareServiceGroups(pb);
			
			}
			if (cb.ID == "help") {
				AddServiceHelpMenuItems(cm);
            }
			    
            if (cm.Items.Count > 0)
				pb.AddGroup(cm);
		}
		  
	}
    /// <summary>
    /// Builds one navigation group per active virtual service that has components, using
    /// WorkingSiteInfo rather than the SiteInfo property. Each group lists the service's own
    /// shortcut links, then a header and the links for each active component plugin; groups left
    /// empty are dropped. An exception stops the loop and is only traced, so groups already added
    /// stay in the panel.
    /// </summary>
    private void PrepareServiceGroups(UltimatePanelBuilder panelbuilder)
    {
        try {
            SiteInfo siteinfo = Minonex.CP.Lib.Globals.WorkingSiteInfo();
            string groupName;
            NavGroup group;
            Minonex.WVH.ServiceFrontendPlugin.IVirtualService vs;
            Minonex.WVH.ServiceFrontendPlugin.ShortcutLink[] scLinks;
		    
            foreach (VirtualServiceInfo vsinfo in siteinfo.Services)
            {
                // Services with no components or with CurrentStatus false get no group at all.
                if (vsinfo.VirtualServiceComponents.Length == 0 || vsinfo.VirtualService.CurrentStatus == false) continue;
                    
                groupName = _(vsinfo.VirtualService.ServiceDisplayName);
                // On an appliance every group gets the same fixed title instead of the service
                // display name.
                if (Globals._IsAppliance()) {
                    groupName = _("MSGID_23");
                }
                // Example: a 20-character title becomes its first 11 characters plus "..", 13 in
                // all; a title of exactly 13 characters is kept whole.
                if (groupName.Length > MAX_GROUP_WIDTH) {
                    groupName = groupName.Substring(0, MAX_GROUP_WIDTH - 2) + ".." ;
                }
                group = new NavGroup(groupName);
                ServiceComponentID serviceComponentID = new ServiceComponentID(vsinfo.VirtualService.ServiceName, vsinfo.VirtualService.ServiceVersion);
                vs = Minonex.CP.services.ServiceManager.GetVirtualService(vsinfo);           
                // A service whose frontend plugin isn't found still gets its component links
                // below.
                if (vs != null)
                {
                    scLinks = vs.ShortcutURLs;
                    if (scLinks != null)
                    {
                        ServiceKey serviceID = ((ComponentBundle)vsinfo).ServiceID;
                        VirtualServiceKey virtualServiceID = vsinfo.VirtualService.VirtualServiceID;
                      
		                foreach(Minonex.WVH.ServiceFrontendPlugin.ShortcutLink scLink in scLinks)
		                {
                            // The link is resolved against the current request only to learn
                            // whether it already has a query; the emitted URL keeps scLink.Url as
                            // given. Example: "stats.aspx" with service 4 and virtual service 9
                            // becomes "stats.aspx?sid=4&vsid=9", while "stats.aspx?d=1" becomes
                            // "stats.aspx?d=1&sid=4&vsid=9".
                            Uri absoluteUri = new Uri(Request.Url, scLink.Url);
                            String sep = (absoluteUri.Query == String.Empty) ? "?" : "&" ;
                            String fixedURL = String.Format("{0}{1}sid={2}&vsid={3}",
                                scLink.Url, sep, serviceID.ID, virtualServiceID.ID);
                            group.AddItem(scLink.Text, fixedURL, scLink.Target);
				        }
                    }
                }

                foreach(VirtualServiceComponentData vscData in vsinfo.VirtualServiceComponents)
                {
                    serviceComponentID = new ServiceComponentID(vscData.Name, vscData.Version);
                    Minonex.WVH.ServiceFrontendPlugin.IVirtualServiceComponent vsc = Minonex.CP.services.ServiceManager.GetVirtualServiceComponent(vscData);
                    
                    // Components whose plugin isn't found or is inactive, and below, those without
                    // shortcut links, add no header to the group.
                    if (vsc == null || vsc.VirtualServiceComponentData.CurrentStatus == false) continue;
                    
                    scLinks = vsc.ShortcutURLs;
                    if (scLinks == null) continue;

                    ServiceKey serviceID = vscData.ServiceID;
                    VirtualServiceKey virtualServiceID = vscData.VirtualServiceID;
                    ServiceComponentKey serviceComponentKey = vscData.ServiceComponentID;
                    VirtualServiceComponentKey virtualServiceComponentKey = vscData.VirtualServiceComponentID;

                    group.AddHeaderItem(_(vscData.DisplayName));

		                foreach(Minonex.WVH.ServiceFrontendPlugin.ShortcutLink scLink in scLinks)
		                {
                            Uri absoluteUri = new Uri(Request.Url, scLink.Url);
                            String sep = (absoluteUri.Query == String.Empty) ? "?" : "&" ;
                            // Component links carry all four keys, which
                            // VirtualServiceComponentOrgAdminPage.ReadQueryString reads back into
                            // login-level data.
                            String fixedURL = String.Format("{0}{1}scid={2}&vscid={3}&sid={4}&vsid={5}",
                                scLink.Url, sep, serviceComponentKey.ID, virtualServiceComponentKey.ID, serviceID.ID, virtualServiceID.ID);
                            group.AddItem(scLink.Text, fixedURL, scLink.Target);
				        }
                }
                if (group.Items.Count > 0)
                    panelbuilder.AddGroup(group);
            }
        
        }
        catch (Exception ee) {
            System.Diagnostics.Trace.WriteLine("Error building Services Menu: " +
                ee.Message);
        }
	 

		
	}
    /// <summary>
    /// Appends one entry per active virtual service whose frontend plugin resolves and whose help
    /// start page is found, using the translated display name and the service name. Failures are
    /// only traced; entries already added stay in the menu.
    /// </summary>
    private void AddServiceHelpMenuItems(Minonex.CP.Lib.Commands.CommandMenu commandMenu)
    {
        try {
            SiteInfo siteinfo = Minonex.CP.Lib.Globals.WorkingSiteInfo();
            string serviceName;
            string serviceVersion;
            string serviceDisplayName;
            int serviceID;
            string groupName;
            Minonex.WVH.ServiceFrontendPlugin.IVirtualService vs;
            string helpURL;
            foreach (VirtualServiceInfo vsinfo in siteinfo.Services)
            {
                if (vsinfo.VirtualService.CurrentStatus == false) continue;

                serviceVersion = vsinfo.VirtualService.ServiceVersion;
                serviceDisplayName = _(vsinfo.VirtualService.ServiceDisplayName);
                serviceName = vsinfo.VirtualService.ServiceName;
                // getHelpURL caches by this numeric service ID alone, not by name and version.
                serviceID = ((ComponentBundle)vsinfo).ServiceID.ID;

                groupName = serviceDisplayName;
                vs = Minonex.CP.services.ServiceManager.GetVirtualService(vsinfo);
                if (vs != null)
                {
                    helpURL = getHelpURL(serviceName, serviceVersion, serviceID);
                    if (helpURL != null && helpURL != String.Empty)
                    {
                        commandMenu.AddItem(groupName, helpURL, serviceName);
                    }
                }
            }

        }
        catch (Exception ee)
        {
            System.Diagnostics.Trace.WriteLine("Error building Services Help Menu: " +
                ee.Message);
        }

    }
    /// <summary>
    /// Returns the help start URL for a service and stores it in Globals.ServiceHelpURLMap by
    /// service ID, so the file is not read again once an entry exists. A failed read stores
    /// String.Empty, which is not null, so later calls return the empty string without retrying,
    /// and AddServiceHelpMenuItems skips that service.
    /// </summary>
    private string getHelpURL(string serviceName, string serviceVersion, int serviceID) {
        if (Minonex.CP.Lib.Globals.ServiceHelpURLMap[serviceID] != null)
            return (string)Minonex.CP.Lib.Globals.ServiceHelpURLMap[serviceID];
		
        // Example: service "mail" version "2.0" reads ExactApplicationPath followed by
        // \help\siteadmin\Services\mail\2.0\HelpData.xml.
        String helpXML = Minonex.CP.Lib.Globals.ExactApplicationPath + HELP_URL_PATH + 
            serviceName + "\\" + serviceVersion + "\\HelpData.xml";
        String url;
        
        XmlTextReader reader = null;
            
        try
        {
            // Load the XmlTextReader from the file
            reader = new XmlTextReader(helpXML);
            // With no resolver, external DTDs or entities referenced by the file are not fetched.
            reader.XmlResolver = null;
            //This is where you create an instance of the XmlDataDocument class, 
            //which you will store variables of the "xmldoc" and "reader" construct. 
            XmlDataDocument xmldoc = new XmlDataDocument();
            //Loaded the data from the Stream to the XmlDataDocument memory.
            xmldoc.Load(reader);

            //Get an indexed item in the XML Document
            System.Xml.XmlNode node =  xmldoc.GetElementsByTagName("Pages").Item(0);
            //Get the start page URL from the help data xml document
            url = Minonex.CP.Lib.Globals.ApplicationPath + "/help/siteadmin/" + node.Attributes["StartUrl"].FirstChild.Value;
            //Save the URL in the ServiceHelpURLMap hashtable for future use
            Minonex.CP.Lib.Globals.ServiceHelpURLMap[serviceID] = url;
            //Return the URL
            return (string)Minonex.CP.Lib.Globals.ServiceHelpURLMap[serviceID];
            
        }
        catch (Exception e)
        {
            // A missing file, a missing Pages element or a missing StartUrl attribute all end up
            // here.
            Minonex.CP.Lib.Globals.ServiceHelpURLMap[serviceID] = String.Empty;
            System.Diagnostics.Trace.WriteLine("Error getting Services Help Url: " +
                e.Message);
            return String.Empty;
        }
        finally
        {
            // If the XmlTextReader constructor threw, reader is still null, and the exception from
            // Close is absorbed by the empty catch as well.
            try
            {
                reader.Close();
            }
            catch (Exception) //to squash the Exception that may be thrown by reader.Close() call
            {
                
            }
        }
    }
}

/// <summary>
/// Portal-style site admin page: a plain frame holding left, center and right columns plus a
/// clearing panel. RenderForm builds the fixed content, a title and login box on the left and the
/// backend message summary in the center. It then raises one prepare event per column so handlers
/// can add their own content.
/// </summary>
public class SiteAdminPortal : SiteAdminPage {
	private PortalColumn _left;
	private PortalColumn _center;
	private PortalColumn _right;
	private Panel _clear;

	#region 핀EVENTS夷
	/// <summary>
	/// Each column event keeps its handlers in a private delegate field through explicit add and
	/// remove accessors; the OnPrepare methods below invoke them only when at least one is
	/// attached.
	/// </summary>
	private EventHandler PrepareLeftColumnHandler;
	public event EventHandler PrepareLeftColumn {
		add {
			PrepareLeftColumnHandler += value;
		}
		remove {
			PrepareLeftColumnHandler -= value;
		}
	}

	private EventHandler PrepareCenterColumnHandler;
	public event EventHandler PrepareCenterColumn {
		add {
			PrepareCenterColumnHandler += value;
		}
		remove {
			PrepareCenterColumnHandler -= value;
		}
	}

	private EventHandler PrepareRightColumnHandler;
	public event EventHandler PrepareRightColumn {
		add {
			PrepareRightColumnHandler += value;
		}
		remove {
			PrepareRightColumnHandler -= value;
		}
	}

	protected virtual void OnPrepareLeftColumn(EventArgs e) {
		if (PrepareLeftColumnHandler != null) {
			PrepareLeftColumnHandler(this, e);
		}
	}

	protected virtual void OnPrepareCenterColumn(EventArgs e) {
		if (PrepareCenterColumnHandler != null) {
			PrepareCenterColumnHandler(this, e);
		}
	}

	protected virtual void OnPrepareRightColumn(EventArgs e) {
		if (PrepareRightColumnHandler != null) {
			PrepareRightColumnHandler(this, e);
		}
	}

	#endregion

	/// <summary>
	/// With the plain frame, PrepareFrame below skips the login box and task box setup of the base
	/// class.
	/// </summary>
	protected override IBasePageFrame CreateBasePageFrame()
	{
		return new BasePageFrame();
	}
	
	protected override void PrepareFrame(IBasePageFrame frame, Html html)
	{
		// The Html set in RenderForm is turned into controls and appended to the frame content in
		// order.
		ICollection controls = html.RenderToControls();

		foreach (Control c in controls)
		{
			frame.Content.Controls.Add(c);
		}
	}
	/// <summary>
	/// The columns are created before SetHtml, and the events fire after it in the order left,
	/// center, right, so handlers find all three fields assigned.
	/// </summary>
	public override void RenderForm()
	{
		_left = CreatePortalColumn("left");
		_center = CreatePortalColumn("center");
		_right = CreatePortalColumn("right");
		_clear = new Panel();
		_clear.CssClass = "clear";
			
		_left.AddTitleRow(_("MSGID_137D1854"));
			
		_left.Controls.Add(new LoginInfoBox());
		BackendMsgSummary banner = new BackendMsgSummary();
		banner.ID = "backendMsgSummary";
		_center.Controls.Add(banner);
		
		Html html = new Html();
		html += _left;
		html += _center;
		html += _right;
		html += _clear;
		SetHtml(html);
		
		OnPrepareLeftColumn(new EventArgs());
		OnPrepareCenterColumn(new EventArgs());
		OnPrepareRightColumn(new EventArgs());
	}
	
	#region 핀AUXILIARY METHODS夷
	
	/// <summary>
	/// Creates an empty column whose CSS class names its position.
	/// </summary>
	private static PortalColumn CreatePortalColumn(string cssclass) {
		PortalColumn column = new PortalColumn();
		column.CssClass = cssclass;
		return column;
	}
	
	#endregion
	
	#region 핀PROPERTIES夷
	/// <summary>
	/// EnsureChildControls runs before returning; the field stays null until RenderForm has
	/// assigned it.
	/// </summary>
	public PortalColumn LeftColumn {
		get {
			EnsureChildControls();
			return _left;
		}
	}

	public PortalColumn CenterColumn {
		get {
			EnsureChildControls();
			return _center;
		}
	}

	public PortalColumn RightColumn {
		get {
			EnsureChildControls();
			return _right;
		}
	}

	#endregion
}

/// <summary>
/// Service-level page: OnInit first stores the sid and vsid query values as the selected service
/// and virtual service in LoginLevelData, then runs base initialization. The two properties read
/// their values from VSGlobals.
/// </summary>
public class VirtualServicePage : SiteAdminPage {
	protected override void OnInit(EventArgs e)
	{
		ReadQueryString();
		base.OnInit(e);
	}
	protected virtual void ReadQueryString()
	{
		String serviceIDStr	= Request["sid"];
		// A missing sid leaves the SelectedService entry untouched.
		if (serviceIDStr != null)
		{
			try
			{
				// Any parse error, such as "abc" or an overflowing "99999999999", is wrapped in
				// InternalErrorException.
				int serviceID = Int32.Parse(serviceIDStr);
				Globals.LoginLevelData["SelectedService"] = new ServiceKey(serviceID);				
			}
			catch(Exception e) 
			{
				throw new InternalErrorException(String.Format("Invalid argument for ServiceID: {0}", serviceIDStr), e);
			}
			
		}

		String vserviceIDStr	= Request["vsid"];
		if (vserviceIDStr != null)
		{
			try
			{
				// Only FormatException is wrapped here; an overflowing value such as "99999999999"
				// escapes as the OverflowException thrown by Int32.Parse.
				int vserviceID = Int32.Parse(vserviceIDStr);
				Globals.LoginLevelData["SelectedVirtualService"] = new VirtualServiceKey(vserviceID);
			}
			catch(FormatException e) 
			{
				throw new InternalErrorException(String.Format("Invalid argument for VirtualServiceID: {0}", vserviceIDStr), e);
			}
		}
	}

	
	public ServiceKey ServiceID
	{
		get {
			return VSGlobals.ServiceID;
		}
	}
	public VirtualServiceKey VirtualServiceID
	{
		get {
			return VSGlobals.VirtualServiceID;
		}
	}
}

/// <summary>
/// Component-level page: reads sid, vsid, scid and vscid in that order into LoginLevelData before
/// base OnInit. Each absent parameter leaves its entry untouched, and the first bad value stops the
/// method with InternalErrorException, so later parameters are not read.
/// </summary>
public class VirtualServiceComponentOrgAdminPage : SiteAdminPage {
	protected override void OnInit(EventArgs e)
	{
		ReadQueryString();
		base.OnInit(e);
	}
	protected virtual void ReadQueryString()
	{
		String serviceIDStr	= Request["sid"];
		if (serviceIDStr != null)
		{
			try
			{
				int serviceID = Int32.Parse(serviceIDStr);
				Globals.LoginLevelData["SelectedService"] = new ServiceKey(serviceID);
			
			}
			catch (Exception e) 
			{
				throw new InternalErrorException(String.Format("Invalid argument for ServiceID: {0}", serviceIDStr), e);
			}
		}
		String vserviceIDStr	= Request["vsid"];
		if (vserviceIDStr != null)
		{
			try
			{
				int vserviceID = Int32.Parse(vserviceIDStr);
				Globals.LoginLevelData["SelectedVirtualService"] = new VirtualServiceKey(vserviceID);

			}
			catch(Exception e)
			{
				throw new InternalErrorException(String.Format("Invalid argument for VirtualServiceID: {0}", vserviceIDStr), e);
			}
		}
		
		String scIDStr	= Request["scid"];
		if(scIDStr != null)
		{
			try
			{
				int scID = Int32.Parse(scIDStr);
				Globals.LoginLevelData["SelectedServiceComponent"] = new ServiceComponentKey(scID);

			}
			catch (Exception e) 
			{
				throw new InternalErrorException(String.Format("Invalid argument for ServiceComponentID: {0}", scIDStr), e);
			}
		}
		String vscIDStr	= Request["vscid"];
		if (vscIDStr != null)
		{
			try
			{
				// As with vsid in VirtualServicePage, only FormatException is wrapped, so an
				// overflowing vscid surfaces as OverflowException.
				int vscID = Int32.Parse(vscIDStr);
				Globals.LoginLevelData["SelectedVirtualServiceComponent"] = new VirtualServiceComponentKey(vscID);
			}
			catch(FormatException e) 
			{
				throw new InternalErrorException(String.Format("Invalid argument for VirtualServiceComponentID: {0}", vscIDStr), e);
			}
		}
	}

	/// <summary>
	/// Both component keys are read from VSCGlobals.
	/// </summary>
	public ServiceComponentKey ServiceComponentID
	{
		get {
			return VSCGlobals.ServiceComponentID;
		}
	}
	
	public VirtualServiceComponentKey VirtualServiceComponentID
	{
		get {
			return VSCGlobals.VirtualServiceComponentID;
		}
	}
	
}

/// <summary>
/// Exposes the selected component user and the current user through VSCUOrgAdminGlobals; unlike its
/// sibling pages it reads nothing from the query string. CurrentUserID is static.
/// </summary>
public class VirtualServiceComponentUserOrgAdminPage : SiteAdminPage
{
	public VirtualServiceComponentUserKey VirtualServiceComponentUserID
	{
		get {
			return VSCUOrgAdminGlobals.VirtualServiceComponentUserID;
		}
	}

	public static UserKey CurrentUserID
	{
		get {
			return VSCUOrgAdminGlobals.CurrentUserID;
		}
	}
}

}
