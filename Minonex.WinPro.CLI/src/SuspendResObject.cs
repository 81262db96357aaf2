using System;

namespace Minonex.WinPro.CLI
{
	/// <summary>
	/// Handler for the "suspendreseller" object type: as SuspendOrgObject, for a reseller (property
	/// resellername) through the engine's SuspendResellerForCLI; the ISP administrator only.
	/// </summary>
	public class SuspendResObject : SuspendOrgObject
	{
		protected override string NameProperty
		{
			get { return "resellername"; }
		}
		protected override Minonex.WVH.LoginRole[] Roles
		{
			get { return new Minonex.WVH.LoginRole[] { Minonex.WVH.LoginRole.Admin }; }
		}
		protected override void Suspend(Minonex.WVH.OUKey key, int applysettingson, bool issuspended)
		{
			Minonex.Client.Backend.ProvEngine.SuspendResellerForCLI(key, applysettingson, issuspended);
		}
	}
}
