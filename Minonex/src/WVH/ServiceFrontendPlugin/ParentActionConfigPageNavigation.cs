using System;
using Minonex.Lib.UI;
using Minonex.CP;
using CL = Minonex.CP.Lib;

namespace Minonex.WVH.ServiceFrontendPlugin
{
	/// <summary>
	/// This class provides some of the methods that are common to plugins
	/// that implement both the IParentActions and IPageNavigation interfaces.
	/// I.E. everything except 'Service'
	/// </summary>
	public abstract class ParentActionConfigPageNavigation : ConfigPageNavigation
	{
		// This is the Plugin provided stuff
		#region  ParentPath
		private string _ParentPath;

		/// <summary>
		/// The local path to the web root for the plugin. When you have url
		/// references, by default, you can use the names and this class makes
		/// sure that gets the full URL within the whole web server
		/// </summary>
		public virtual string ParentPath
		{
			get { return _ParentPath; }
			set { _ParentPath = value; }
		}
		#endregion

		// This is the protected method to create the path reference if
		// necessary
		#region  GetParentPath(string localPath)
		protected string GetParentPath(string localPath)
		{
			// Null stays null, so optional images and URLs produce nothing.
			if (localPath == null)
			{
				return null;
			}

			// Classes that inherit this, have to use LocalPath instead
			// of the Path variable, so that stops from emitting strange
			// URLs
			string d = ParentPath + "/" + localPath;
			return d.Replace('\\', '/');
		}
		#endregion

		#region  ParentActions
		/// <summary>
		/// Override this property, if you want to supply the actions that
		/// will appear in the left menu bar
		/// </summary>
		public virtual ShortcutLink[] ParentActions
		{
			get
			{
				return null;
			}
		}
		#endregion

		#region  ParentActionURLs
		/// <summary>
		/// This property, when returned from the user's code is
		/// used by this class to perform the necessary operations
		/// to show up the shortcuts with the "App" path, so that there wouldn't
		/// be security problems, simply plugging it in without help of this
		/// class. This technique has to be used if your class uses a
		/// relative path for the URL reference
		/// </summary>
		public virtual ShortcutLink[] ParentActionURLs
		{
			get
			{
				// Variable to return to the caller
				ShortcutLink[] rtn;

				try
				{
					ShortcutLink[] sl = ParentActions;
					// No parent actions gives null rather than an empty array.
					if (sl == null)
					{
						return null;
					}
					rtn = new ShortcutLink[sl.Length];
					int i = 0;
					foreach (ShortcutLink l in sl)
					{
							// Only Image and Url are rebased onto ParentPath. Text and Target are
							// kept as they are.
							rtn[i++] = new ShortcutLink(
								l.Text,
								GetParentPath(l.Image),
								GetParentPath(l.Url),
								l.Target);
					} // foreach
				}
				catch (Exception e)
				{
					// Errors, including those thrown by an overridden ParentActions, are logged.
					// The caller gets a single "MSGID_116" entry instead of an exception.
					Minonex.Lib.LocalLog.Error(
						"Failed to get ParentActions", e);
					ShortcutLink[] errShortcuts = new ShortcutLink[1];
					errShortcuts[0] = new ShortcutLink(_("MSGID_116"),
						"");
					rtn = errShortcuts;
				}
				return rtn;
			} // get
		} // ParentActionURLs
		#endregion
	} // class ParentActionConfigPageNavigation
}
