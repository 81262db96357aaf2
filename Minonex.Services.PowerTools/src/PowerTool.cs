using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using Minonex.WVH.ServicePlugin;

namespace Minonex.Services.PowerTools
{
	/// <summary>The powertools component's configuration: the kinds of power tool (PowerToolType IDs) the site may install.</summary>
	public interface PowerToolsVSCConfig : IPluginConfig
	{
		int[] PowerToolList { get; set; }
	}

	/// <summary>
	/// One power tool being installed, edited or removed on a site, as its actions see it: the
	/// site's IIS index and home folder, the folder the tool lives in, its package (the folder
	/// holding the archive, and the folder inside the archive that becomes the tool's folder), the
	/// tool's options (name -> attributes, e.g. options["archive_name"]["default"]) and the
	/// instance's settings.
	/// </summary>
	public class PowerTool
	{
		public int siteIndex;
		public string Homedir;
		public string toolPath;
		public string archiveSrcPath;
		public string archiveTarget;
		public Dictionary<string, Dictionary<string, string>> options = new Dictionary<string, Dictionary<string, string>>();
		public IDictionary InstanceData;
	}

	public interface IAction
	{
		void Execute(PowerTool pt);
	}

	/// <summary>A step of a tool's install, edit or uninstall. State is what Rollback needs to know of what Execute did.</summary>
	public abstract class BaseAction : IAction
	{
		public Hashtable State = new Hashtable();

		public abstract void Execute(PowerTool pt);

		/// <summary>Undoes what Execute did; by default nothing.</summary>
		public virtual void Rollback(PowerTool pt) {}

		/// <summary>path as is when rooted, else inside the tool's folder.</summary>
		protected string GetAbsolutePath(PowerTool pt, string path)
		{
			return Path.IsPathRooted(path) ? path : Path.Combine(pt.toolPath, path);
		}
	}

	/// <summary>Drops the instance's MSDE database (InstanceData "dbname"), the undo of a database made for the tool.</summary>
	public class RemoveMSDEDB : BaseAction
	{
		public override void Execute(PowerTool pt)
		{
			using (SqlConnection conn = new SqlConnection("Initial Catalog=master;Data Source=(local);Trusted_Connection=Yes;Pooling=false"))
			{
				conn.Open();
				SqlCommand cmd = new SqlCommand("EXEC sp_dbremove @dbname", conn);
				cmd.Parameters.AddWithValue("@dbname", pt.InstanceData["dbname"].ToString());
				cmd.ExecuteNonQuery();
			}
		}
	}
}
