/*
 * Declares two plugin configuration contracts as interfaces whose members are described only by
 * attributes. The web hosting contract groups its quota settings under the WebHosting identifier,
 * and links disk space, bandwidth and user count to their own identifiers within that group. It
 * also sets defaults and lower limits. A second contract carries only a system-generated home
 * directory.
 */
using Minonex.WVH;
using Minonex.WVH.ServicePlugin;

namespace Minonex.Services.WebHosting
{
	[QuotaGroup(GUIDs.WebHosting)]
    public interface WebHostingConfig : IPluginConfig
    {
        [Export]
        [SystemGenerated]
        string homedir { get; set; }

        [Export]
		[Optional]
		[ParentModifiable]
		string ip { get; set; }

        [Export]
        [Optional]
        [ParentModifiable]
		bool IsIpbased { get; set; }

        [Export]		
		[Optional]
		[ParentModifiable]
		string NAS { get; set; }

        [Export]
        [Optional]
        [ParentModifiable]
		bool IsNASbased { get; set; }

        [Export]
        [Optional]
        [ParentModifiable]
		bool IPSelection { get; set; }

		[Export]
		[Optional]
		[ParentModifiable]
		string currentIP { get; set; }

        [Export]
        [Default(false)]
        [ParentModifiable]
		bool ChangeIPNotification { get; set; }

		[Export]
		[Default(false)]
		[ParentModifiable]
		bool GlobalChangeIPNotification { get; set; }

		/// <summary>
		/// Unlike the other address fields above, netmask and scopeID carry no Export attribute.
		/// </summary>
		[Optional]
		[ParentModifiable]
		string netmask { get; set; }

		[Optional]
		[ParentModifiable]
		string scopeID { get; set; }

        [Export]
        [SystemGenerated]
        string Server { get; set; }

		/// <summary>
		/// Both the disk and bandwidth quotas pass WebHosting as the second identifier, the same
		/// group named on the interface.
		/// </summary>
		[Quota(GUIDs.DiskSpace, GUIDs.WebHosting)]
		[MinLimit(1)]
		[ParentModifiable]
		[Default(25)]
		int DiskQuota { get; set; }

		[SystemGenerated]
		int OldDiskQuota { get; set; }

		[Quota(GUIDs.Bandwidth, GUIDs.WebHosting)]
		[ParentModifiable]
		[Default(1024)]
		int BandwidthQuota { get; set; }

        /// <summary>
        /// The lower limit names CurrentUsersCount as a string instead of a number, so renaming
        /// that property means updating this text too.
        /// </summary>
        [Export]
        [Quota(GUIDs.NumUsers, GUIDs.WebHosting)]
        [MinLimit("CurrentUsersCount")]
        [ParentModifiable]
        [Default(2)]
        long MaxUsers { get; set; }

        [SystemGenerated]
        [Default(0)]
        long CurrentUsersCount { get; set; }

        [Default(1)]
        [ParentModifiable]
        int BillingCycleStartDay { get; set; }

        [ParentModifiable]
        [Default(true)]
        bool BandwidthActionSendMail { get; set; }

		[Default(false)]
		[ParentModifiable]
		bool BandwidthActionStopOrganization { get; set; }

		[ParentModifiable]
		[Default(false)]
		bool BandwidthCapped { get; set; }

		[ParentModifiable]
		[Default(false)]
		bool OldBandwidthCapped { get; set; }
    }

    /// <summary>
    /// A separate contract with no quota group that exposes only the generated home directory.
    /// </summary>
    public interface WebHosting_VSCU_Config : IPluginConfig
    {
        [SystemGenerated]
        string homedir { get; set; }
    }
}
