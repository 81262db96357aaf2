/*
 * Serves as the admin page base for one service component. OnInit stores the sid and
 * SelectedServiceComponentID query values in Globals.LoginLevelData, and the properties lazily
 * fetch the service's info and pick the matching component from it.
 */
using System;
using System.Web;
using System.Web.UI;

using Minonex.CP.Lib;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.CP.ispadmin
{
	public class ServiceComponentPage : ISPAdminPage
	{
		public ServiceKey ServiceID
		{
			get
			{
				return SCGlobals.ServiceID;
			}
		}
		public ServiceComponentKey ServiceComponentID
		{
			get
			{
				return SCGlobals.ServiceComponentID;
			}
		}
		public ServiceComponentData ServiceComponentData
		{
			get
			{
				if (this._scdata == null)
				{
					ServiceInfo sInfo = this.ServiceInfo;
					if (sInfo != null)
					{
						int scid = ((Key)this.ServiceComponentID).ID;
						// Matches by numeric ID. If the service info is unavailable or no
						// component matches, null is returned and the search repeats on the next
						// read.
						foreach (ServiceComponentData sc in sInfo.ServiceComponents)
						{
							if (((Key)sc.ServiceComponentID).ID == scid)
							{
								this._scdata = sc;
								break;
							}
						}
					}
				}
				return this._scdata;
			}
		}
		public ServiceInfo ServiceInfo
		{
			get
			{
				if (this._serviceInfo == null)
				{
					try
					{
						this._serviceInfo = ((IProvEngine) ConnectionManager.CurrentProvEngine()).GetServiceInfo(this.ServiceID);
					}
					catch (Exception ex)
					{
						// On failure the error goes to the session message and null is returned;
						// the fetch is tried again on the next read.
						SetSessionErrorMessage(_("MSGID_1164"), ex);
					}
				}

				return this._serviceInfo;
			}
		}
		protected override void OnInit(EventArgs e)
		{
			ReadQueryString();
			base.OnInit(e);
		}
		protected virtual void ReadQueryString()
		{
			// The service ID comes from the sid parameter, which addLeftNavItem in ISPAdminPage
			// appends to shortcut links; a value that is not an integer throws
			// InternalErrorException.
			string sidString = Request["sid"];
			if (sidString != null)
			{
				try
				{
					int sid = Int32.Parse(sidString);
					Globals.LoginLevelData["SelectedService"] = new Minonex.WVH.ServiceKey(sid);
				}
				catch(Exception ex)
				{
					throw new InternalErrorException(string.Format("Invalid argument for ServiceID: {0}", sidString), ex);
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

		private ServiceComponentData _scdata = null;
		private ServiceInfo _serviceInfo = null;
	}
}
