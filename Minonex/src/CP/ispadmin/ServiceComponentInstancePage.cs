/*
 * Serves as the admin page base for one service component instance. During OnInit it stores the
 * SelectedResourceID and SelectedServiceComponentID query values in Globals.LoginLevelData, and it
 * loads the matching instance data from the provisioning engine on first use.
 */
using System;
using System.Web;
using System.Web.UI;

using Minonex.CP.Lib;
using Minonex.ResourceManager;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.CP.ispadmin
{
	public class ServiceComponentInstancePage : ISPAdminPage
	{
		public int ResourceID
		{
			get
			{
				return SCIGlobals.ResourceID;
			}
		}
		public ServiceComponentKey ServiceComponentID
		{
			get
			{
				return SCIGlobals.ServiceComponentID;
			}
		}
		public ServiceComponentInstanceData ServiceComponentInstanceData
		{
			get
			{
				// Fetched once per page object; a null result is fetched again on the next read.
				if (this._scidata == null)
				{
					this._scidata = ((IProvEngine) this.ProvEngine).GetServiceComponentInstance(ResourceData.IDKey(ResourceID), this.ServiceComponentID);
				}
				return this._scidata;
			}
		}
		protected override void OnInit(EventArgs e)
		{
			// The query values are stored before base.OnInit, so they are already in
			// LoginLevelData while the base initializes.
			ReadQueryString();
			base.OnInit(e);
		}
		protected virtual void ReadQueryString()
		{
			string ridString = Request["SelectedResourceID"];
			// An absent parameter leaves any earlier stored value as it is; a value that is not an
			// integer throws InternalErrorException wrapping the parse error.
			if (ridString != null)
			{
				try
				{
					int rid = Int32.Parse(ridString);
					Globals.LoginLevelData["SelectedResourceID"] = rid;
				}
				catch(Exception ex)
				{
					throw new InternalErrorException(string.Format("Invalid argument for ResourceID: {0}", ridString), ex);
				}
			}
			string scidString = Request["SelectedServiceComponentID"];
			if (scidString != null)
			{
				try
				{
					int scid = Int32.Parse(scidString);
					Globals.LoginLevelData["SelectedServiceComponentID"] = new ServiceComponentKey(scid);
				}
				catch(Exception ex)
				{
					throw new InternalErrorException(string.Format("Invalid argument for ServiceComponentID: {0}", scidString), ex);
				}
			}
		}

		private ServiceComponentInstanceData _scidata = null;
	}
}
