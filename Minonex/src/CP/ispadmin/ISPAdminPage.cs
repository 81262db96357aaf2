/*
 * Provides the control-panel page base for admin and reseller logins. It rejects every other role
 * on Load and fills the two-column frame's sidebar and content panels. PrepareFrame hands the
 * frame's login, favorites, task-box and main panels to overridable Prepare methods. The task-box
 * menu is built from the ISP admin command bars, and per-service shortcut groups and service help
 * links are inserted when the help bar is reached. Help start URLs are read from per-service
 * HelpData.xml files and cached in Globals.ServiceHelpURLMap, with failures cached as empty
 * strings.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;

using Minonex;
using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.CP.Lib.Commands;
using Minonex.CP.Lib.Controls;
using Minonex.CP.Lib.Pages;
using Minonex.CP.services;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Navigation;
using Minonex.Lib.UI.Navigation.UltimatePanelBuilder;
using Minonex.Lib.WVH;
using Minonex.ResourceManager;
using Minonex.WVH;
using Minonex.Lib;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.CP.ispadmin
{
	public partial class ISPAdminPage : NavBaseForm
	{
		protected SearchControl searchControl;
		public ISPAdminPage() : base()
		{
			// VerifyLoginRole runs on every Load of this page and of its subclasses.
			this.Load += new System.EventHandler(VerifyLoginRole);
		}
		protected override IBasePageFrame CreateBasePageFrame()
		{
			return new TwoColumnPageFrame();
		}
		protected override void PrepareFrame(IBasePageFrame frame, Html html)
		{
			// The as cast gives null for any other frame type, so an override of
			// CreateBasePageFrame must still return a TwoColumnPageFrame or the next line throws.
			TwoColumnPageFrame tcframe = (frame as TwoColumnPageFrame);
			PrepareLoginInfo(tcframe.Login);
			PrepareFavorites(tcframe.Favorites);
			PrepareTaskboxes(tcframe.TaskBoxes);
			PrepareMainCanvas(tcframe.Main, html);
		}
		private void VerifyLoginRole(object sender, EventArgs e)
		{
			
			if(this.GoodRole)
				return;
			
			// When the connection stack is not empty, the current login is logged out and the same
			// URL is requested again so that the role check runs anew; otherwise the user is sent
			// to the logout path.
			if( !ConnectionManager.IsStackEmpty )
			{
				ConnectionManager.Logout();
				Response.Redirect(Request.RawUrl, true);
			}
			else
			{
				Response.Redirect(Globals.LogoutPath, true);
			}
			// Both redirects pass true so the response is ended and the page does not keep running
			// after them.
		}
		private bool GoodRole
		{
			get
			{
				// Only the Admin and Reseller roles pass; every other LoginRole value is rejected.
				LoginRole role = ((ILogin)this.ProvEngine).Login.role;
				if( role == LoginRole.Admin || role == LoginRole.Reseller )
					return true;
		
				return false;
			}
		}

		protected virtual void PrepareFavorites(Panel parent)
		{
			searchControl = new SearchControl();
			searchControl.Click += new EventHandler(SearchClick);
			searchControl.SearchTextChanged += new EventHandler(SearchTextChanged);
			searchControl.Width = Unit.Percentage(100);
			searchControl.Height= Unit.Percentage(50);
			parent.Controls.Add(searchControl);
		}

		protected virtual void PrepareTaskboxes(Panel parent)
		{
			string s = Globals.ApplicationPath + "/common/client_scripts/UltimatePanel";
			string s2 = Globals.ImagePath + "/UltimatePanel";
			UltimatePanelBuilder panelbuilder = new UltimatePanelBuilder("",s,s2);
			panelbuilder.ID = "ispadmin_menu";
			panelbuilder.BaseHyperlinkPath = Minonex.CP.Lib.Globals.CurrentRootPath;
			panelbuilder.Width = 120;
			
			PrepareNavigation(panelbuilder);
			parent.Controls.Add(panelbuilder.Panel);
		}
		protected void PrepareNavigation(UltimatePanelBuilder pb)
		{
		
			CommandBar menu = CommandGlobals.ISPAdminMenu;

			foreach( CommandBar bar in menu.CommandBars)
			{
				CommandMenu commandMenu = new CommandMenu(bar);
				// Service groups are added to the panel builder just before the help bar's own
				// group, so they render above it; the help bar also gains one item for each
				// service that has help.
				if(bar.ID == "help")
				{
					PrepareServiceGroups(pb);
					AddServiceHelpMenuItems(commandMenu);
				}
				// Bars that end up with no items are left out of the menu.
				if(commandMenu.Items.Count > 0)
					pb.AddGroup(commandMenu);
			}

		}
		protected void PrepareServiceGroups(UltimatePanelBuilder panelbuilder)
		{
			// Nothing is added unless Globals.IsSystems is true and a working reseller OU exists.
			if(!Globals.IsSystems)
				return;

			ResellerInfo reseller = ResellerAdminGlobals.WorkingOU();
			
			ResellerServiceInfo[] sInfo;          
			if(reseller == null)
				return;
			sInfo = reseller.Services;
			
			
			
			foreach( ResellerServiceInfo info in sInfo)
			{
				
				NavGroup group;
				// On an appliance every group gets the same MSGID_23 title instead of the
				// service's display name.
				if(Globals._IsAppliance())
					group = new NavGroup(_("MSGID_23"));
				else
					group = new NavGroup(_(info.Service.ServiceDisplayName));

				IPageNavigation plugin = ServiceManager.GetService(info.Service);
				// Service-level links pass -1 as the component ID; each component's links follow
				// in the same group.
				group = addLeftNavItem(plugin, group,info,-1);
				foreach( ResellerServiceComponentData childinfo in info.ServiceComponents)
				{
					plugin = ServiceManager.GetServiceComponent(childinfo);
					group = addLeftNavItem(plugin, group,info,((Key)childinfo.ComponentID).ID);
				}
				if(group.Items.Count > 0)
					panelbuilder.AddGroup(group);
			}
		}
		/// <summary>
		/// Appends one item per shortcut link of plugin to group and returns the same group; a null
		/// plugin or a null link array leaves the group unchanged.
		/// </summary>
		private NavGroup addLeftNavItem(IPageNavigation plugin, NavGroup group, ResellerServiceInfo sinfo,int scid)
		{
			if(plugin == null)
				return group;
			//get array of server nav links
			ShortcutLink[] links = plugin.ShortcutURLs;
			if(links == null)
				return group;
			
			//if we did have shortcut nav links walk them to add the side
			System.Uri uri;
			string q,url;
			foreach(ShortcutLink link in links)
			{
				// The link is resolved against the current request only to see whether it already
				// has a query string; the stored URL keeps link.Url as given. For example,
				// 'edit.aspx?x=1' with service 7 and component 3 becomes
				// 'edit.aspx?x=1&sid=7&SelectedServiceComponentID=3'.
				uri = new Uri(Request.Url, link.Url);
				q = uri.Query == "" ? "?" : "&";

				if(scid == -1)
				{
					url = string.Format("{0}{1}sid={2}",link.Url,q, ((Key)sinfo.ServiceID).ID);
				}
				else
				{
					url = string.Format("{0}{1}sid={2}&SelectedServiceComponentID={3}",link.Url,q, ((Key)sinfo.ServiceID).ID,scid);
				}
				group.AddItem(link.Text,url,link.Target);
			}
			
			return group;
		}

			
		private void AddServiceHelpMenuItems(CommandMenu commandMenu)
		{
			// Any exception stops adding help items for the remaining services and is written to
			// the trace; items already added stay in place.
			try
			{
				/*
				 * iterate over the array of services and see if they have help links then add them to help menu.
				 */
				ServiceInfo[] sInfoArr = Globals.ServiceInfoList;
				foreach(ServiceInfo sInfo in sInfoArr)
				{
					string serviceVersion = sInfo.Service.Version;
					string serviceName = sInfo.Service.Name;
					string serviceDisplayName = _(sInfo.Service.DisplayName);
					int serviceID = ((Key)sInfo.Service.ServiceID).ID;

					string linkText = serviceDisplayName;
					//check if service provides any service page object.
					IVirtualService vs = ServiceManager.GetVirtualService(sInfo);
					if( null != vs )
					{
						//the following code will find the url of the first help page,
						//which is published only for the services which have help.
				
						string url = getHelpURL(serviceName, serviceVersion, serviceID);
						// The third argument passed is the service's internal name, not its
						// display text.
						if( (null != url) && (String.Empty != url))
						{	
							//finally adding the menu item.
							commandMenu.AddItem(linkText, url, serviceName);
						}
					}
				}
			}
			catch(System.Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Error building Services Help Menu: " + ex.Message);
			}
		}

		private string getHelpURL(string serviceName, string serviceVersion, int serviceID)
		{
			// A cached empty string is not null, so a service whose help file failed once returns
			// an empty string without reading the file again.
			if(null != Globals.ServiceHelpURLMap[serviceID])
			{
				return (string)Globals.ServiceHelpURLMap[serviceID];
			}		
	
			string adminRoleString;
			if(Globals._IsReseller())
			{
				adminRoleString = "resadmin";
			}
			else
			{
				adminRoleString = "ispadmin";
			}
		
			// The path has the form ExactApplicationPath\help\<resadmin or
			// ispadmin>\Services\<name>\<version>\HelpData.xml.
			string s = Globals.ExactApplicationPath + "\\help\\" + adminRoleString + "\\Services\\" + serviceName + "\\" + serviceVersion + "\\HelpData.xml";
			string helpURL;
			XmlTextReader reader = null;
			try
			{
				reader = new XmlTextReader(s);
				// Setting XmlResolver to null on both the reader and the document stops resolution
				// of external DTDs and entities.
				reader.XmlResolver = null;
				XmlDataDocument doc = new XmlDataDocument();
				doc.XmlResolver = null;
				doc.Load(reader);

				XmlNode doc1 = doc.GetElementsByTagName("Pages").Item(0);
				// The URL uses the StartUrl attribute of the first Pages element; a missing
				// element or attribute throws and lands in the catch below.
				helpURL = Globals.ApplicationPath + "/help/" + adminRoleString + "/" + doc1.Attributes["StartUrl"].FirstChild.Value;
				Globals.ServiceHelpURLMap[serviceID] = helpURL;
				return (string)Globals.ServiceHelpURLMap[serviceID];
			}
			catch(System.Exception ex)
			{
				Globals.ServiceHelpURLMap[serviceID] = string.Empty;
				System.Diagnostics.Trace.WriteLine("Error getting Services Help Url: " + ex.Message);
				return string.Empty;
			}
			finally
			{
				try
				{
					// When the reader was never created, this call throws and the empty catch
					// absorbs it.
					reader.Close();
				}
				catch(Exception)
				{
				}
			}
		}
		protected virtual void SearchClick(object sender, EventArgs args)
		{
			SearchControl sc = (SearchControl)sender;
			if(sc.CurrentValue != null && sc.CurrentValue != "")
			{
				string query = HtmlUtil.UrlEncode(sc.CurrentValue);
				// Passing false keeps the response open, so the rest of the page lifecycle still
				// runs after the redirect is set.
				this.Context.Response.Redirect(Globals.ApplicationPath + "/ispadmin/search.aspx" + "?SearchValue=" + query,false);
			}
		}
		protected override bool DisplayAbout
		{
			get
			{
				return true;
			}
		}
		protected override HelpAnchor HelpAnchor
		{
			get
			{
				// A new HelpSystem is created on each read of this property.
				IContextHelp m_ctxHelpObj = new HelpSystem("online_help", Login.IsResAdmin);
				return m_ctxHelpObj.getAnchor();
			}
		}
		protected virtual void PrepareLoginInfo(Panel parent)
		{
			parent.Controls.Add(new LoginInfoBox());
		}
	}
}
