using System;
using Minonex.WVH;
using Minonex.WVH.ServicePlugin;

namespace Minonex.Services.MSSQL
{
	public class QuotaGroupID {

		/// <summary>
		/// Guid for Quota Group.
		/// </summary>
		public const string WebHosting = "A053B184-325C-4F0B-9F45-0A3E095667CE";
	}


	/// <summary>
	/// GUIDs for the MSSQL module.
	/// </summary>
	public struct GUIDs {

		/// <summary>
		/// Attribute arguments must be compile-time constants, so these identifiers stay const
		/// strings and not Guid values.
		/// </summary>
		public const string Instance = "F27A9671-3012-4F6B-92A2-F1B3665B0FAC";

		/// <summary>
		/// Each quota property takes its identifier from here through its Quota attribute, so the
		/// two values must stay distinct.
		/// </summary>
		public const string NumDatabases = "6C790BAB-3FD4-4028-83FD-B6F24EAFF854";
		public const string TotalDBSize = "09A6BB31-810A-4E5E-A7CC-53BAC8141F55";
	}

	#region PlugIn config interface
	/// <summary>
	/// Plugin config interface for the MSSQL PlugIn.
	/// </summary>

	[InstanceQuota(GUIDs.Instance)]
    [QuotaGroup(QuotaGroupID.WebHosting)]
	public interface MSSQLVSCConfig: Minonex.WVH.ServicePlugin.IPluginConfig {
		
		/// <summary>
		/// Maximum number of databases allowed for the VSC.
		/// </summary>
		[
        Quota(GUIDs.NumDatabases), 
        Default(1), MinLimit("CurrentDatabaseCount"),
        Export, ParentModifiable
        ]
		int TotalDatabaseCount {
			// MinLimit refers to CurrentDatabaseCount by a string literal, so renaming that
			// property means updating this string as well.
			get;
			set;
		}

        /// <summary>
		/// Maximum number of MB for the VSC.
		/// </summary>
        [
        Quota(GUIDs.TotalDBSize), 
        Default(1), MinLimit("CurrentDatabaseSize"),
        Export, ParentModifiable
        ]
		int TotalDatabaseSize {
			// MinLimit refers to CurrentDatabaseSize by a string literal in the same way, so a
			// rename must update both.
			get;
			set;
		}

		/// <summary>
		/// The number of databases the VSC currently has.
		/// </summary>
		[
		    Export, SystemGenerated
        ]		
		int CurrentDatabaseCount {
			get;
			set;
		}

		/// <summary>
		/// The size of the database(s) on the VSC.
		/// </summary>
		[
		    Export, SystemGenerated
        ]
		
		int CurrentDatabaseSize {
			get;
			set;
		}
		
		/// <summary>
		/// List of databases the VSC currently has.
		/// </summary>
		[
		    Export, SystemGenerated
        ]

		string DatabaseList {
			get;
			set;
		}

        /// <summary>
		/// Flag to see if the database management tools are generally enabled for the VSC.
		/// </summary>
        [
        Export, ParentModifiable, Default(false)
        ]
		bool EnableDBMgmt {
			get;
			set;
		}

        /// <summary>
		/// Tools that are enabled for the VSC.
		/// </summary>
        [
        Export, ParentModifiable, Default("")
        ]
		string DatabaseTools {
			// The default is an empty string rather than null.
			get;
			set;
		}
	}
	#endregion
}
