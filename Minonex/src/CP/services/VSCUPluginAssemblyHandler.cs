/*
 * Assembly handler whose Path comes from the user-admin path and whose ParentPath comes from the
 * org-admin path, each passed through the inherited PreparePath.
 */
using System;
using System.Collections;
using Minonex.WVH.ServicePlugin;
using Minonex.CP.Lib;

namespace Minonex.CP.services
{
	public class VSCUPluginAssemblyHandler : PluginAssemblyHandler
	{
		public VSCUPluginAssemblyHandler(Type type, IDictionary config) : base(type, config)
		{
		}

		public override string Path 
		{
			get { return PreparePath(Globals.UserAdminPath); }
		}

		public override string ParentPath 
		{
			get { return PreparePath(Globals.OrgAdminPath); }
		}
	}
}
