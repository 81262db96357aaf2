using System;
using Minonex.Lib.UI;
using Minonex.Lib.UI.I18N;
using Minonex.CP;
using CP = Minonex.CP.Lib;

namespace Minonex.WVH.ServiceFrontendPlugin
{
	/// <summary>
	/// Use this, if you implement the PageNavigation interface. This class
	/// provides the default methods to help you get started. We don't require
	/// that you implement all of the methods present in the IPageNavigation
	/// interface
	/// </summary>
	public abstract class PageNavigation : IPageNavigation, IGlobalization
	{
		// Translation method for IGlobalization
		#region  public string @_(string str)
		public string @_(string str)
		{
			return GlobalStrings.GetString(str);
		}
		#endregion

		// This is the Plugin provided stuff
		#region  Path
		private string _Path;

		/// <summary>
		/// The local path to the web root for the plugin. When you have url
		/// references, by default, you can use the names and this class makes
		/// sure that gets the full URL within the whole web server
		/// </summary>
		public virtual string Path
		{
			get { return _Path; }
			set { _Path = value; }
		}
		#endregion

		// This is the protected method to create the path reference if
		// necessary
		#region  GetPath(string localPath)
		protected string GetPath(string localPath)
		{
			// Null stays null, so optional icons and pages produce no URL at all.
			if (localPath == null)
			{
				return null;
			}

			// Classes that inherit this, have to use LocalPath instead
			// of the Path variable, so that stops from emitting strange
			// URLs
			string d = Path + "/" + localPath;
			return d.Replace('\\', '/');
		}
		#endregion
      
		
		#region  Shortcuts

		/// <summary>
		/// Override this variable, if you want to supply the Shortcuts that
		/// will appear in the left menu bar. Return null if you want it
		/// to be empty
		/// </summary>
		public virtual ShortcutLink[] Shortcuts
		{
			get
			{
				return null;
			}
		}
		#endregion
		
		#region  ShortcutURLs
		/// <summary>
		/// This class uses this variable, when you have returned a shortcut
		/// urls from Shortcuts property. It then computes the appropriate paths
		/// and makes the references fit in the page of this web service
		/// </summary>
		public virtual ShortcutLink[] ShortcutURLs
		{
			get
			{
				// Variable to return to the caller
				ShortcutLink[] rtn;

				try
				{
					// Get the "raw" shortcuts (before they are modified with this.Path)
					ShortcutLink[] rawLinks = Shortcuts;
					// No shortcuts gives null, not an empty array.
					if (rawLinks == null)
					{
						return null;
					}
					rtn = new ShortcutLink[rawLinks.Length];
					int i = 0;
					// Iterate through the "raw" links
					foreach (ShortcutLink sl in rawLinks)
					{
							// Text and Target are copied unchanged. Only Image and Url are rebased
							// onto Path.
							rtn[i++] = new ShortcutLink(
								sl.Text,
								GetPath(sl.Image),
								GetPath(sl.Url),
								sl.Target);
					}
				}
				catch (Exception e)
				{
					Minonex.Lib.LocalLog.Error("Failed to get Shortcuts", e);
					ShortcutLink[] errShortcuts = new ShortcutLink[1];
					errShortcuts[0] = new ShortcutLink(_("MSGID_116"), "");
					rtn = errShortcuts;
				}
				return rtn;
			} //  get
		} // ShortcutURLs
		#endregion
		
		#region  Icon
		/// <summary>
		/// Override and return the icon associated with this plugin's
		/// page navigation. Return null if you want no icon
		/// </summary>
		public virtual string Icon
		{
			get
			{
				return null;
			}
		}
		#endregion
		
		#region  IconURL

		/// <summary>
		/// Get the Icon's URL, that this plugin refers to, by using the
		/// Path and making the links readable
		/// </summary>
		public virtual string IconURL
		{
			get
			{
				return GetPath(Icon);
			}
		}
		#endregion

		#region  OverviewPage
		/// <summary>
		/// Override this variable, if you are using the default page for this
		/// file. It refers to a single page present in the plugin
		/// </summary>
		public virtual string OverviewPage
		{
			get
			{
				return null;
			}
		}
		#endregion

		#region  OverviewPageURL
		/// <summary>
		/// Gets the URL of the OverviewPage, built from the Path
		/// </summary>
		public virtual string OverviewPageURL
		{
			get
			{
				return GetPath(OverviewPage);
			}
		}
		#endregion
		
		#region  EditPage
		/// <summary>
		/// Override this variable, refer to a particular service component page
		/// that this service component refers to
		/// </summary>
		public virtual string EditPage
		{
			get
			{
				return null;
			}
		}
		#endregion
		
		#region  EditPageURL
		public virtual string EditPageURL
		{
			get
			{
				return GetPath(EditPage);
			}
		}
		#endregion

		#region  IsISP
		/// <summary>
		/// This property, tells us if the login is of ISP. This is determined
		/// by looking at the login level from the connection manager
		/// </summary>
		public bool IsISP
		{
			get
			{
				// The login is fetched on every read and not cached. This assumes the engine also
				// implements ILogin, otherwise the cast throws InvalidCastException.
				IProvEngine engine = Minonex.CP.ConnectionManager.CurrentProvEngine();
				return (((ILogin)engine).Login.role == LoginRole.ISPSuperUser);
			}
		}
		#endregion
	} // class PageNavigation
} // namespace Minonex.WVH.ServiceFrontendPlugin
