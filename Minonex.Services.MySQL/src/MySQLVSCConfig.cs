/*
 * Declares the MySQL plugin's settings as an interface whose property attributes give defaults,
 * quota GUIDs, export flags and who may modify each value.
 */
using System;
using Minonex.WVH;
using Minonex.WVH.ServicePlugin;

namespace Minonex.Services.MySQL
{
	[QuotaGroup(QuotaGroupID.WebHosting)]
	[InstanceQuota("2B424BEF-6189-4F0C-AF1D-134F6B89AA3C")]
	public interface MySQLVSCConfig : IPluginConfig
	{
		[Default(1)]
		[Quota("F5A42777-48CE-46ed-8274-1E7400B54BD1")]
		[MinLimit("CurrentDatabaseCount")]
		[Export]
		[ParentModifiable]
		Int32 TotalDatabaseCount { get; set; }

		[SystemGenerated]
		[Export]
		Int32 CurrentDatabaseCount { get; set; }

		[SystemGenerated]
		[Export]
		String DatabaseList { get; set; }

		[Description("Database password")]
		[Optional]
		[OUModifiable]
		String dbPassword { get; set; }
	}
}
