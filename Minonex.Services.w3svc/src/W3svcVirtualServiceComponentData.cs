/*
 * Sets the w3svc virtual component's name, version "5.0", and the startable, configurable and
 * remotely manageable flags in its constructor.
 */
using System;
using Minonex.WVH;

namespace Minonex.Services.w3svc
{
	/// <summary>
	/// Summary description for W3svcVirtualServiceComponentData.
	/// </summary>
	public class W3svcVirtualServiceComponentData : VirtualServiceComponentData
	{
		public W3svcVirtualServiceComponentData()
		{
            this.Name = "w3svc";
            this.Version = "5.0";
            this.IsStartable = true;
            this.IsConfigurable = true;
			this.IsRemotelyManagable = true;
		}
	}
}
