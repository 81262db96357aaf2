using System;
using System.Collections;
using System.Xml;
using System.Web;
using System.Reflection;
using System.Configuration;
using Minonex.WVH;
using Minonex.Lib.UI.I18N;

namespace Minonex.CP.Lib
{
	/// <summary>
	/// Data structure to hold the layout.
	/// </summary>
	[Serializable()]
	public class SiteMap : IGlobalization
	{
		/// <summary>
		/// Tree built from every parsed sitemap file; a later file replaces the root only if it has
		/// its own sitemap element.
		/// </summary>
		private Node root;
		/// <summary>
		/// Maps lowercase page and action URLs to their nodes; a later file with the same URL
		/// replaces the earlier entry.
		/// </summary>
		private Hashtable leafstable;
		/// <summary>
		/// Files already parsed, so each path is read at most once per SiteMap instance.
		/// </summary>
		private ArrayList pathlist;
		/// <summary>
		/// Cursor used while parsing; element handlers move it down and traverseTree moves it back
		/// up.
		/// </summary>
		private Node currParentNode;
		private String currBaseDir;

		public String _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		public SiteMap()
		{
			leafstable = new Hashtable();
			pathlist = new ArrayList();
		}

		/// <summary>
		/// This loads the map but mainly checks to see whether
		/// the map is loaded. This prevents attempts to
		/// load sitemap before the applicaton paths are initiated.
		/// </summary>
		public void LoadMap()
		{
			// Appliance installs read a different sitemap file name from the same role folder.
			String xmlFileName = Globals.IsAppliance ? "sitemap.wwp.xml" : "sitemap.xml";

			// let the user acquire permissions to load map initially
			switch (Globals.WorkingLoginLevel)
			{
				case Globals.LoginLevel.ISPAdmin:
				case Globals.LoginLevel.ResellerAdmin:
					EnsurePathIsParsed(Globals.ExactApplicationPath + "/ispadmin/common/" + xmlFileName);
					return;

				case Globals.LoginLevel.OrgAdmin:
					EnsurePathIsParsed(Globals.ExactApplicationPath + "/siteadmin/common/" + xmlFileName);
					return;

				case Globals.LoginLevel.UserAdmin:
					EnsurePathIsParsed(Globals.ExactApplicationPath + "/useradmin/common/" + xmlFileName);
					return;
			}
		}

		/// <summary>
		/// Returns the Root Node.
		/// </summary>
		public Node Root
		{
			get
			{
				return root;
			}
		}

		/// <summary>
		/// Lookup order matters: exact page or action URL first, then ancestors of any leaf below
		/// the top nav, then the top nav nodes themselves. An action resolves to its parent so the
		/// bottom nav shows the page it belongs to.
		/// </summary>
		public Node GetNode(string url)
		{
			Node mynode, node;

			// First check whether the URL matches a Page or an
			// Action.
			// Action will not have items in BotNav
			if (leafstable.ContainsKey(url))
			{
				mynode = (Node) leafstable[url];
				if (mynode.NodeType == NodeType.ACTION)
				{
					// if it's an action, we need its parent
					// to determine what's the node and therefore
					// information needed

					mynode = mynode.Parent;
				}
				return mynode;
			}

			// Then look through the hash table
			foreach(Node pnode in leafstable.Values)
			{
				// The walk stops at the TOPNAV level, so top nav URLs are only matched by the
				// final loop.
				for(node = pnode.Parent;
					node != null && node.NodeType != NodeType.TOPNAV;
					node = node.Parent)
				{
					if (node.Url == url)
					{
						return node;
					}
				}
			}

			// Beware:When the URL is included in the sitemap
			// but not on any of the links, it will be part
			// of the TopLevelNavigation.
			// we still have to compare to URL
			foreach (Node tnode in TopLevelNavNodes)
			{
				if (tnode.Url == url)
				{
					return tnode;
				}
			}

			return null;
		}

		public Node GetTopNavNode(string url)
		{
			Node node = GetNode(url);
			if (node != null)
				return node.TopNavParent;
			return null;
		}

		/// <summary>
		/// Gets all the visible Top Navigations.
		/// </summary>
		public ArrayList TopLevelNavNodes
		{
			get
			{
				// Parsing changes shared state, so the load and the read happen under one lock.
				lock(this)
				{
					// Check if sitemap is loaded for current scope
					// If not load it
					EnsurePathIsParsed(); 
					return TopNavList;
				}
			}
		}

		/// <summary>
		/// Gets all the node that will appear on the left hand nav bar
		/// </summary>
		public ArrayList SiblingTabs
		{
			get 
			{
				lock(this)
				{
					// Check if sitemap is loaded for current scope
					// If not load it
					EnsurePathIsParsed(); //definitely will be loaded by now
								 
					// Added for ServiceComponent preloading
					string url = HttpContext.Current.Request.FilePath.ToLower();
					Node currNode = GetNode(url);
					// A page with BotNav off, or one not in the map, shows no sibling tabs at all.
					if (currNode == null || !currNode.BotNav || currNode.SiblingPages == null )
						return new ArrayList();
					else
					{
						ArrayList filteredPages = new ArrayList();
						foreach (Node pageNode in currNode.SiblingPages)
						{
							if (pageNode.BotNav)
								filteredPages.Add(pageNode);
						}

						return filteredPages;
					}
				}
			}
		}

		// Retrieves the TopNav using the Root node
		// then the Children nodes as Top Nav.
		private ArrayList TopNavList
		{
			get
			{
				// Children stays null until the first AddChild, so an empty list stands in for it
				// here.
				if (Root.Children == null)
					return new ArrayList();
				else
					return Root.Children;
			}
		}

		/// <summary>
		/// Returns the node based on an ID attribute
		/// from the TopNavList.
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		private Node GetNodeFromTapNavList(string id)
		{
			foreach (Node node in TopNavList)
			{
				if (node.Id == id)
					return node;
			}
			return null;
		}
//--------------------
// File Loading
//--------------------

		/// <summary>
		/// Checks if sitemap is loaded for current scope
		/// </summary>
		/// <returns>
		/// true if has permissions
		/// </returns>
		private bool EnsurePathIsParsed()
		{
			return EnsurePathIsParsed(SiteMapPathForRequest);
		}

		/// <summary>
		/// Loads the sitemap in the "path" if it is not already loaded.
		/// </summary>
		/// <param name="path">
		/// complete physical path is required. It shouldn't be a relative path
		/// </param>
		/// <returns>
		/// true if has permissions
		/// </returns>
		private bool EnsurePathIsParsed(String path)
		{
			// A missing historyTrailPath gives a null path, and that is reported as no permission.
			if (path == null) 
			{
				return false;
			}

			if (!pathlist.Contains(path))
			{
				try
				{
					ParseXMLSchema(path);
				}
				// all ops forbidden exceptions will be thrown when:
				// 1. The file access in the User Admin IIS isolated process is denied.
				// 2. EnsurePathIsParsed called when ispadmin tries to access File Manager
				// 3. EnsurePathIsParsed called when siteadmin tries to access Log Manager
				catch (OperationForbiddenException) 
				{
					return true;
				}
			}

			return true;
		}

		/// <summary>
		/// This is generic function that gets the current workingname that the session is using
		/// and loads the sitemap XML File.
		/// </summary>
		private string SiteMapPathForRequest
		{
			get
			{
				// find out what the user is - his session name has the level prefix
				Hashtable pageFormatConfig = (Hashtable) ConfigurationSettings.GetConfig("minonex.wvh/pageFormat");

				string appPath = HttpContext.Current.Request.ApplicationPath;

				// Without a pageFormat section or a historyTrailPath entry there is no file to
				// load.
				if (pageFormatConfig == null || pageFormatConfig["historyTrailPath"] == null)
					return null;

				String path = appPath + '/' + (String) pageFormatConfig["historyTrailPath"];
				return HttpContext.Current.Request.MapPath(path);
			}
		}

		/// <summary>
		/// The base directory is reset first so a basedir from an earlier file does not carry into
		/// this one.
		/// </summary>
		private void ParseXMLSchema(String path) 
		{
			currBaseDir = "";
			XmlTextReader reader = new XmlTextReader(path);
			// A null resolver stops the reader from fetching external entities or DTDs named in
			// the file.
			reader.XmlResolver = null;
			XmlDataDocument doc = new XmlDataDocument();

			try 
			{
				doc.Load(reader);

				foreach (XmlNode node in doc.ChildNodes)
				{
					traverseTree(node);
				}
			}
			finally
			{
				reader.Close();
			}

			// The path is recorded only after a full parse, so a file that throws is tried again
			// later.
			pathlist.Add(path);

			// Leaves the cursor at the root so the next file's elements attach under it.
			currParentNode = root;
		}

		/// <summary>
		/// This is the function that starts at the Root node of the XML Schema
		/// and builds the tree.
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		private bool traverseTree(XmlNode node)
		{
			Node tempNode;
			bool removeTrail = false;

			if (!HasPermissions(node))
			{
				// if the node should not be visible because of the permissions
				// tell the caller to stop processing this node any further
				return false;
			}

			string tempBaseDir = "";
			// process the current node

			string url;
			switch(node.NodeType)
			{
				case XmlNodeType.Element:
					processElement(node);
					// Saves this level's base directory so it can be put back after each child
					// changes it.
					tempBaseDir = currBaseDir;
					break;

				default:
					return false;
			}

			if (node.HasChildNodes)
			{
				// traverse the child nodes
				foreach (XmlNode subNode in node.ChildNodes)
				{
					// Each accepted child moved the cursor down one level, so it is moved back up
					// one; the root has no parent and stays where it is.
					if (traverseTree(subNode))
					{
						// restore the parenting state. The child nodes would have changed
						// this while traversing themselves.
						currParentNode = (currParentNode.Parent == null) ? currParentNode: currParentNode.Parent;
						currBaseDir = tempBaseDir;
					}
					// check to see if the node being ignored in any case should be removed from the parent
					else if (subNode.NodeType == XmlNodeType.Element && subNode.Attributes["url"] != null)
					{
						// oops, actually we are supposed to remove the "link" to this node from this tree
						url = ((XmlNode)subNode.Attributes["url"]).Value.ToLower();
						if (url == currParentNode.Url)
							removeTrail = true;
					}
				}
			
				// now move back up the tree. 
				if (removeTrail)
				{
					// this is it! Go back to the parent level and
					// remove the child (us)
					if (currParentNode.Children == null)
					{
						tempNode = currParentNode.Parent;
						(tempNode.Children).Remove(currParentNode);	
						currParentNode = tempNode;

						return false;
					}
					else
					{
						// reset the url to whatever its first child's is.
						currParentNode._url = ((Node)(currParentNode.Children[0])).Url;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// This function gets called in the traversal of the sitemap.xml file
		/// with node being a Element.
		/// This calls a more specific function based on the Name of the Element.
		/// </summary>
		/// <param name="node"></param>
		private void processElement(XmlNode node)
		{
			switch (node.Name)
			{
				case "sitemap":
					processRoot(node);
					break;

				case "action":
					processAction(node);
					break;

				case "page":
					processPage(node);
					break;

				case "pagegroup":
					processPageGroup(node);
					break;

				case "topnav":
					processTopNav(node);
					break;

				case "servicecomponent":
					processServiceComponent(node);
					break;
			}
		}

		// Takes the sidebar permissions and match them up
		// with what the current user's Login Level has.
		// Returns True if the current user can see this node.
		private bool HasPermissions(XmlNode node)
		{
			// Rules are read left to right. OR keeps true once any value is true; AND stops at the
			// first false.
			bool combineRule = true;	// true == OR, false == AND
			bool nextPermVal = false;
			Type globalsObj = null;		// generic object class that contains permission values

			switch(node.Name)
			{
				case "sitemap" :
				case "action" :
				case "page" :
				case "pagegroup" :
				case "topnav" :
				case "servicecomponent" :
					break;
				default:
					return false;
			}

			string[] allowed = processPermissionsList(node);

			// no rule if null
			if (allowed == null || allowed.Length == 0)
				return true;

			switch (Globals.WorkingLoginLevel)
			{
				case Globals.LoginLevel.ISPAdmin:
				case Globals.LoginLevel.ResellerAdmin:
					globalsObj = typeof(ISPAdminGlobals);
					break;

				case Globals.LoginLevel.OrgAdmin:
					globalsObj = typeof(OrgAdminGlobals);
					break;

				case Globals.LoginLevel.UserAdmin:
					globalsObj = typeof(UserAdminGlobals);
					break;
			}

			// An "and" token sets the start value to true and an "or" token sets it to false. A
			// list with no such token starts at false and behaves as OR.
			foreach (string permission in allowed)
			{
				switch (permission.ToLower())
				{
					case "and" :
						combineRule = false;
						nextPermVal = true;
						break;
					case "or" :
						combineRule = true;
						nextPermVal = false;
						break;

					default :
						try 
						{
							string configName;
							bool val;
							configName = GetConfigName(permission);
							// A "config." prefix reads the flag from the enclosing service
							// component's site data; other names read static bool properties on
							// the role's globals class.
							if (configName != null)
							{
								// Look in the SiteInfo (uspace could also be looked for in the ServerConfig)
								val = GetPermValueFromConfig(configName);
							}
							else
							{
								// Look in specified globals object
								val = GetPermValueFromGlobals(permission, globalsObj);
							}

							if (combineRule)
								nextPermVal = nextPermVal ? true : val;
							else
							{
								nextPermVal = nextPermVal ? val : false;

								// If false found, we already know the result.
								if (nextPermVal == false)
									return nextPermVal;
							}
						}
					catch ( Exception e )
						{
							throw new SDPException(
								e, 
								_("MSGID_3B3FFC30"), // Page Access Denied (Caption)
								String.Format(_("MSGID_375A89E3"), permission )
								);
						}
						break;
				}
			}

			return nextPermVal;
		}

		/// <summary>
		/// Example: "config.quota" gives "quota"; a name without the prefix gives null.
		/// </summary>
		private string GetConfigName(string permission)
		{
			string cfg = "config.";
			if (permission.StartsWith(cfg))
			{
				return permission.Substring(cfg.Length);
			}
			return null;
		}

		/// <summary>
		/// The condition is evaluated before the element's node is created, so currParentNode is
		/// the enclosing node. The flag must be inside a servicecomponent element.
		/// </summary>
		private bool GetPermValueFromConfig(string configName)
		{
			Node servicecomponentnode = currParentNode.ServiceComponentRoot;
			if (servicecomponentnode == null)
			{
				// Check if this a referencing a serviceComponent config
				//. Strange there is a config parameter but not a component.
				throw new SDPException( 
					_("MSGID_3B3FFC30"),	// Page Access Denied (Caption)
					_("MSGID_2EDDC358")		// message
					);
			}

			// we look in the SiteInfo (uspace could also be looked for in the ServerConfig)
			SiteInfo mysite = Globals.WorkingSiteInfo();
			ComponentData component =
				FindComponentData(mysite, servicecomponentnode.ComponentName, servicecomponentnode.ComponentVersion);

			if (component == null)
			{
				// This is also a strange config parameter because there is
				// no component.

				throw new SDPException( 
					_("MSGID_3B3FFC30"), // Page Access Denied (Caption)
					_("MSGID_BD8DA1A")	// Message
					);
			}

			// A key missing from config, or a value that is not bool, throws here; HasPermissions
			// reports it as an access error.
			return (bool)component.config[configName];
		}

		// Search for service bundle.
		private static ComponentData FindComponentData(ServiceBundle serviceBundle, string name, string version)
		{
			foreach (ComponentBundle bundle in serviceBundle.ServiceList)
			{
				ComponentData rval = FindComponentData(bundle, name, version);
				if (rval != null)
					return rval;
			}
			return null;
		}

		// Search for component bundle
		static private ComponentData FindComponentData(ComponentBundle compBundle, string name, string version)
		{
			foreach (ComponentData data in compBundle.ComponentList)
			{
				if (data.ComponentName == name && data.ComponentVersion == version)
					return data;
			}
			return null;
		}

		/// <summary>
		/// Property names are matched case-sensitively and must be static; instance properties are
		/// never found.
		/// </summary>
		private bool GetPermValueFromGlobals(string permission, Type GlobalsObj)
		{
			PropertyInfo prop = null;
			try
			{
				prop = GlobalsObj.GetProperty(
					permission, 				// get corresponding boolean from Global Class
					BindingFlags.Static		// grab this data without instantiating the copy 
					| BindingFlags.Public	// grab this data as indicated by accessor level
					| BindingFlags.NonPublic// grab this data as indicated by accessor level
					);
			}
			catch (Exception e)
			{
				throw new SDPException(
					e, 
					_("MSGID_3B3FFC30"), // Page Access Denied (Caption)
					String.Format(_("MSGID_5E71225"), permission )
						// Could not find the property '{0}'. Property names are case-sensitive
					);
			}

			if (prop == null)
			{
				// don't hide all field to reveal uninstalled components (like parallels)
				throw new SDPException( 
					_("MSGID_3B3FFC30"), // Page Access Denied (Caption)
					String.Format(_("MSGID_2D6B18C0"), permission )
						// "No permission rule was defined for {0}"
					);
			}

			try
			{
				return (bool)prop.GetValue(null, null);
			}
			catch (Exception e)
			{
				throw new SDPException(
					e, 
					_("MSGID_3B3FFC30"), // Page Access Denied (Caption)
					String.Format(_("MSGID_375A89E3"), prop.Name ) // Permission error on '{0}'
					);
			}
		}

		/// <summary>
		/// Format: "and:a,b" splits into "and","a","b", so the keyword becomes a token. "or:a,b"
		/// drops the prefix, giving "a","b" with the OR default. Any other text is one name. A
		/// missing attribute gives an empty list.
		/// </summary>
		private string[] processPermissionsList(XmlNode node)
		{
			string[] list;
			try
			{
				string allowed = ((XmlNode) node.Attributes["conditions"]).Value;
			
				// The prefix test ignores case, so "AND:" works as well as "and:".
				if (allowed.ToLower().StartsWith( "and:" ))
				{
					list = allowed.Split( new char[2] { ',', ':' });
				}
				else if (allowed.ToLower().StartsWith("or:"))
				{
					allowed = allowed.Substring(3);
					list = allowed.Split(new char[1] { ',' } );
				}
				else
				{
					list = new string[1];
					list[0] = allowed;
				}
			}
			catch
			{
				list = new string[0];
			}

			return list;
		}

		/// <summary>
		/// Handles the Sitemap element. Doesn't currently require <sitemap> element in xml.
		/// </summary>
		/// <param name="node"></param>
		private void processRoot(XmlNode node)
		{
			// The root element must have trailname, url and id attributes, or a
			// NullReferenceException is thrown.
			string name = ((XmlNode) node.Attributes["trailname"]).Value;

			setBaseDir(node);

			string url = getCompleteUrl(((XmlNode) node.Attributes["url"]).Value);
			Node rootNode = new Node(name, url.ToLower());

			rootNode.Id = ((XmlNode) node.Attributes["id"]).Value;
			rootNode.NodeType = NodeType.ROOT;

			// set current parent to rootNode;
			currParentNode = rootNode;

			// chnage the Root
			root = rootNode;
		}

		/// <summary>
		/// this is the <servicecomponent> element handler
		/// </summary>
		/// <param name="node"></param>
		private void processServiceComponent(XmlNode node)
		{
			// Add ServiceComponent pages under '<topnav id="svcs" ..>'
			Node svcsNavNode = GetNodeFromTapNavList("svcs");
			setBaseDir(node);
			Node componentNode = new Node("", "");

			componentNode.NodeType = NodeType.SERVICECOMPONENT;

			componentNode.BotNav = false;

			componentNode.ComponentName = ((XmlNode) node.Attributes["name"]).Value;
			componentNode.ComponentVersion = ((XmlNode) node.Attributes["version"]).Value;

			// add it under the trailnav
			svcsNavNode.AddChild(componentNode);
			componentNode.Parent = svcsNavNode;

			// set component to be the lastnode
			currParentNode = componentNode;
		}

		/// <summary>
		/// This is the <topnav> element handler.
		/// </summary>
		/// <param name="node"></param>
		private void processTopNav(XmlNode node)
		{
			string name = null, url = null, id = null;
			Node trailNavNode = null;

			setBaseDir(node);

			try 
			{
				name = ((XmlNode) node.Attributes["trailname"]).Value;
				url = getCompleteUrl(((XmlNode) node.Attributes["url"]).Value);
				id = ((XmlNode) node.Attributes["id"]).Value.ToLower();
			}
			catch
			{
				id = "svcs";
				trailNavNode = GetNodeFromTapNavList(id);
				if (trailNavNode == null)
				{
					// The ServiceComponent element wouldn't have been
					// parsed so we skip this nav and any registered content.
					// Needs this because we don't want the ServiceComponents
					// to appear as TopNavs.
					throw new OperationForbiddenException();
				}
				currParentNode = trailNavNode;
				return;
			}

			// This is in case 2 <topnav> elements are defined
			// Then we skip and just continue the current TopNav
			trailNavNode = GetNodeFromTapNavList(id);

			if (trailNavNode == null)
			{
				// if not, create it
				trailNavNode = new Node(name, url);
				trailNavNode.Id = id;
				trailNavNode.NodeType = NodeType.TOPNAV;

				// add it to parent
				currParentNode.AddChild(trailNavNode);
				trailNavNode.Parent = currParentNode;
			}

			// change the parent node
			currParentNode = trailNavNode;

		}

		/// <summary>
		/// This handles the <pagegroup> element
		/// </summary>
		/// <param name="node"></param>
		private void processPageGroup(XmlNode node)
		{
			setBaseDir(node);

			string name;
			try 
			{
				name = ((XmlNode) node.Attributes["trailname"]).Value;
			} 
			catch
			{
				name = "";
			}
				
			string url;
			try
			{
				url = getCompleteUrl(((XmlNode) node.Attributes["url"]).Value);
			} 
			catch
			{
				url = "";
			}

			bool botnav = false;
			string nav;
 
			try 
			{
				nav = ((XmlNode) node.Attributes["botnav"]).Value.ToLower();
				if (nav == "true")
				{
					botnav = true;
				}
			} 
			catch 
			{
			}

			bool dynamictrail = false;
			string dyn;
			try 
			{
				dyn = ((XmlNode) node.Attributes["dynamictrail"]).Value.ToLower();
				if (dyn == "true")
				{
					dynamictrail = true;
				}
			} 
			catch 
			{
				// With no dynamictrail attribute, the value is inherited from the parent.
				dynamictrail = currParentNode.DynamicTrail;
			}

			// check if pagegroup is already made..
			// only valid for pagegroup
			bool bNew = true;
			// A page group with the same URL, translated name and type as an existing sibling is
			// merged into it instead of being duplicated.
			if (currParentNode.Children != null)
			{
				foreach(Node fnode in currParentNode.Children)
				{
					if (fnode.Url == url && fnode.Name == name
						&& (fnode.NodeType == NodeType.PAGEGROUP))
					{
						// later processing will be added under this node
						currParentNode = fnode;

						// we are not making a new one
						bNew = false;

						break;
					}
				}
			}
		
			if (bNew)
			{
				// this page does not exist
				Node pageGroupNode = new Node(name, url );
				pageGroupNode.NodeType = NodeType.PAGEGROUP;
				pageGroupNode.BotNav = botnav;
				pageGroupNode.DynamicTrail = dynamictrail;

				// add it to the parent
				currParentNode.AddChild(pageGroupNode);
				pageGroupNode.Parent = currParentNode;

				// change the parent node
				currParentNode = pageGroupNode;
			}
		
		}

		/// <summary>
		/// This handles the <page> element
		/// </summary>
		/// <param name="node"></param>
		private void processPage(XmlNode node)
		{
			setBaseDir(node);

			string name = ((XmlNode) node.Attributes["trailname"]).Value;
			string url = getCompleteUrl(((XmlNode) node.Attributes["url"]).Value);

			bool botnav = false;
			string nav;	// converted value

			try 
			{
				nav = ((XmlNode) node.Attributes["botnav"]).Value.ToLower();
				if (nav == "true")
				{
					botnav = true;
				}
			} 
			catch 
			{
			}

			bool dynamictrail = false;
			string dyn;	// converted value

			try 
			{
				dyn = ((XmlNode) node.Attributes["dynamictrail"]).Value.ToLower();
				if (dyn == "true")
				{
					dynamictrail = true;
				}
			} 
			catch 
			{
				dynamictrail = currParentNode.DynamicTrail;
			}
		
			// just append it
			Node pageNode = new Node(name, url.ToLower());

			pageNode.NodeType = NodeType.PAGE;
			pageNode.BotNav = botnav;
			pageNode.DynamicTrail = dynamictrail;
			currParentNode.AddChild(pageNode);
			pageNode.Parent = currParentNode;

			currParentNode = pageNode;

			// A repeated URL keeps the latest node in the lookup table, while the earlier node
			// stays in the tree.
			if (leafstable.ContainsKey(pageNode.Url))
				leafstable.Remove(pageNode.Url);
			leafstable.Add(pageNode.Url, pageNode);
		}

		private void processAction(XmlNode node)
		{
			// Actions have no name, never show in the bottom nav, and become the cursor so nested
			// elements attach under them.
			string url = getCompleteUrl(((XmlNode) node.Attributes["url"]).Value);

			Node pageNode = new Node("", url.ToLower());

			pageNode.NodeType = NodeType.ACTION;
			pageNode.BotNav = false;
			currParentNode.AddChild(pageNode);
			pageNode.Parent = currParentNode;

			currParentNode = pageNode;

			if (leafstable.ContainsKey(pageNode.Url))
				leafstable.Remove(pageNode.Url);
			leafstable.Add(pageNode.Url, pageNode);
		}

		/// <summary>
		/// This sets the current base directory for this file.
		/// This base directory needs to be set for all the nodes
		/// because it appends the base directory for all child nodes.
		/// </summary>
		/// <param name="node"></param>
		private void setBaseDir(XmlNode node)
		{
			try 
			{
				// A missing basedir attribute leaves the inherited value unchanged.
				currBaseDir = ((XmlNode) node.Attributes["basedir"]).Value;
			}
			catch 
			{
			}
		}

		/// <summary>
		/// Gets a completeUrl based on the Base directory of the
		/// current node.
		/// </summary>
		/// <param name="url"></param>
		/// <returns></returns>
		private string getCompleteUrl(string url)
		{
			if (url == null || url == "")
				return url;
			url = url.ToLower();

			if (url.StartsWith("/"))
			{
				return url;
			}
			else
			{
				if (!currBaseDir.StartsWith("/"))
				{
					// A relative base directory is made absolute once and written back, so later
					// relative URLs reuse it.
					currBaseDir = Globals.ApplicationPath + '/' + currBaseDir;
				}

				if (currBaseDir.EndsWith("/"))
					url = currBaseDir + url;
				else
					url = currBaseDir + '/' + url;

				return url;
			}
		}

	}
}
