/*
 * Form for a database tool's name, type, target and help target. OnInit defines four rows.
 * LoadData fills them from the stored tool, and GetData reads them back. All three use the same
 * four keys, so renaming a row key means changing it in each place.
 */
using System;
using System.Collections;
using System.Web.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.FormTable;
using System.Data;
using Minonex.WVH;
using Minonex.Lib.DataBase;
using Minonex.CP.Lib;
using Minonex.CP.ispadmin.rm;
using Minonex.CP;


namespace Minonex.CP.ispadmin.appliance
{
	public class AddDatabaseToolForm : FormTable
	{
		#region Overriden Methods
		protected override void OnInit(EventArgs e)
		{
			// Name and target are required. The help target may stay empty.
			TextBoxRow textRow = new TextBoxRow("toolname", @_("MSGID_73B00ED"), FormTableFlags.ValueRequired);
			Rows.Add(textRow);
			// Only these two type values can be chosen, and each item's text and value are the
			// same.
			DropDownListRow listRow = new DropDownListRow("tooltype", "Tool type");
			listRow.AddItem("Microsoft SQL Server 2005", "Microsoft SQL Server 2005");
			listRow.AddItem("MySQL", "MySQL");
			Rows.Add(listRow);
			textRow = new TextBoxRow("target", @_("MSGID_2F1B3AF8"), FormTableFlags.ValueRequired);
			Rows.Add(textRow);
			
			textRow = new TextBoxRow("helptarget", @_("MSGID_292DA3E5"));
			Rows.Add(textRow);
		}
		#endregion
		
		public void LoadData(string toolid)
		{
			IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
			
			// Searches the tool list by ID, using the toolid string as given.
			SearchObject srchObject = new SearchObject();
			srchObject.AddComparison ("ID", toolid);
			DataTable dt = conn.GetDBToolsList("", srchObject);
			
			Hashtable ht = new Hashtable();
			// Reads columns 1 to 4 of the first row, trimmed. An empty result makes Rows[0] throw.
			ht.Add("toolname", dt.Rows[0][1].ToString().Trim());
			ht.Add("tooltype", dt.Rows[0][2].ToString().Trim());
			ht.Add("target", dt.Rows[0][3].ToString().Trim());
			ht.Add("helptarget", dt.Rows[0][4].ToString().Trim());
			
			SetFormProperties(ht);
		}
		
		public DatabaseToolsData GetData()
		{
			DatabaseToolsData dbdata = new DatabaseToolsData();
			IDictionary props = GetFormProperties();
			dbdata.ToolName = (string)props["toolname"];
			dbdata.ToolType = (string)props["tooltype"];
			dbdata.Target= (string)props["target"];
			dbdata.Helptarget = (string)props["helptarget"];
			// Tools saved from this form are always marked as not system generated.
			dbdata.SystemGenerated = 0;
			return dbdata;
		}		
	}
}
