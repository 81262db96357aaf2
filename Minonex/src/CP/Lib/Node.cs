using System;
using System.Collections;
using Minonex.WVH;
using Minonex.Lib.UI.I18N;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.CP.Lib
{
	/// <summary>
	/// Node kinds in order of nesting; FindParentOfType looks them up by walking upward.
	/// </summary>
	public enum NodeType
	{
		ROOT = 0,
		TOPNAV = 1, 
		PAGEGROUP = 2,
		PAGE = 3,
		ACTION = 4,
		SERVICECOMPONENT = 5
	}

	/// <summary>
	/// Summary description for MapNode.
	/// </summary>
	[Serializable()]
	public class Node : IGlobalization
	{
		private string _nodevalue;
		internal string _url;
		private string _id;

		private ArrayList _childNodes;
		private Node _parent;
		private ArrayList _siblings;

		private NodeType _nodetype;
		private bool _botnav = false;
		private bool _dynamictrail = false;

		public string ComponentName, ComponentVersion;

		public Node(string name, string url)
		{
			_nodevalue = name;
			_url = url;
		}

		/// <summary>
		/// A null child is ignored. Adding an existing child moves it to the end, and Parent is
		/// always set to this node.
		/// </summary>
		public void AddChild(Node node)
		{
			if (node == null)
			{
				return;
			}

			if (_childNodes == null)
			{
				_childNodes = new ArrayList();
			}

			// remove the node if it already exists in this array
			// this saves memory by keeping the latest node and
			// but still keeping the order!!!
			if (_childNodes.Contains(node))
			{
				_childNodes.Remove(node);
			}

			_childNodes.Add(node);

			// add Parent while we are at it
			node.Parent = this;
		}

		/// <summary>
		/// Gets and sets the Parent node.
		/// </summary>
		public Node Parent
		{
			get
			{
				return _parent;
			}
			set
			{
				_parent = value;
			}
		}

		public Node TopNavParent
		{
			get { return Node.FindParentOfType(this, NodeType.TOPNAV); }
		}

		public Node ServiceComponentRoot
		{
			get { return Node.FindParentOfType(this, NodeType.SERVICECOMPONENT); }
		}

		/// <summary>
		/// Includes the node itself, so a TOPNAV node is its own TopNavParent.
		/// </summary>
		private static Node FindParentOfType(Node node, NodeType nodeType)
		{
			if (node == null)
			{
				return null;
			}
			else if (node.NodeType == nodeType)
			{
				return node;
			}
			else
			{
				return FindParentOfType(node._parent, nodeType);
			}
		}

		/// <summary>
		/// Gets the node children.
		/// Read only.
		/// </summary>
		public ArrayList Children
		{
			get
			{
				return _childNodes;
			}
		}

		/// <summary>
		/// Computed once and cached, so children added to the parent later are not picked up.
		/// Siblings with no URL are left out, and the list includes this node.
		/// </summary>
		public ArrayList SiblingPages
		{
			get 
			{
				lock(this)
				{
					if (_siblings == null)
					{
						_siblings = new ArrayList();

						// Filter if the child does not have a url
						// We don't do this elsewhere because this matters
						// only when we try to get the siblings
						// If parent is null return empty ArrayList
						if (_parent == null)
							return _siblings;
				
						if (_parent.Children != null)
						{
							foreach(Node node in _parent.Children)
							{
								if (node.Url != null && node.Url != "")
								{
									_siblings.Add(node);
								}
							}
						}
					}
					else 
					{
						return _siblings;
					}
				}

				return _siblings;
			}
		}
		
		/// <summary>
		/// Returns True if the node is the root node.
		/// </summary>
		public bool IsRoot
		{
			get
			{
				if (_parent != null)
					return false;

				return true;
			}
		}

		/// <summary>
		/// Returns true if node has no children.
		/// </summary>
		public bool IsLeaf
		{
			get
			{
				// A node whose children list was created and then emptied by removal still counts
				// as not a leaf.
				if (Children != null)
					return false;
				
				return true;
			}
		}

		/// <summary>
		/// Returns the URL for this node
		/// </summary>
		public string Url
		{
			get
			{
				return _url;
			}
		}
		
		/// <summary>
		/// Name of the Site Map node
		/// </summary>
		public string Name
		{
			// The raw trail name is passed through translation on each read, so comparisons use
			// the translated text.
			get
			{
				string retVal = _(_nodevalue);
				return retVal;
			}
		}

		internal string Id
		{
			get { return _id;}
			set { _id = value;}
		}

		/// <summary>
		/// This will include the methods:
		/// 1. Root
		/// 2. TopNav
		/// 3. PageGroup
		/// 4. Page
		/// 5. Action
		/// 6. ServiceComponentConfig
		/// </summary>
		internal NodeType NodeType
		{
			get { return _nodetype;}
			set { _nodetype = value;}
		}

		/// <summary>
		/// This member determines whether child
		/// nodes will be considered for display
		/// on the bot nav bar.
		/// </summary>
		internal bool BotNav
		{
			get { return _botnav;}
			set { _botnav = value;}
		}

		/// <summary>
		/// This member determines whether the trailname
		/// will change as the user goes into child nodes.
		/// </summary>
		internal bool DynamicTrail
		{
			get { return _dynamictrail;}
			set { _dynamictrail = value;}
		}
		

		/// <summary>
		/// mapped to the GlobalString class
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public string _(string str)
		{
			return GlobalStrings.GetString(str);
		}



	}
}
