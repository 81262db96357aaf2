/*
 * Builds the per-row links in a Fliplist of ODBC data sources. Each row's Driver column holds a
 * display name, which is mapped to a short internal name that picks the edit or overview page for
 * that driver type. ODBCActionLink sets NavigateUrl from the subclass's GetUrl before the base
 * link renders, and ODBCDriverNames holds the name pairs and both lookups.
 */
using System.Data;
using System.Web.UI;
using Minonex.Lib.UI.Fliplist;

namespace Minonex.Services.ODBC
{
	public class ODBCActionLink : 	ActionLink
	{
		

		public ODBCActionLink(ActionType actionType, string navigateUrl):
				base(actionType, navigateUrl)
			{}


		public override string RenderJavascriptValue(Control commandHandler, string val, DataRowView datarowview)
		{
			
			
			// NavigateUrl is set again on every render because each row may have a different
			// driver, and it must be assigned before the base call, which renders with it. The
			// Driver column must hold a string for the cast to succeed.
			NavigateUrl = GetUrl(ODBCDriverNames.MapDisplayNametoInternalName((string) datarowview["Driver"]));

			
			return base.RenderJavascriptValue(commandHandler, val, datarowview);
		}
		/// <summary>
		/// The base version yields an empty URL; EditActionLink and OverviewActionLink override it
		/// to map the internal driver name to a page.
		/// </summary>
		virtual protected string GetUrl(string driver)
		{
			return "";
		}
	}


	public class EditActionLink : ODBCActionLink	
	{
		public EditActionLink(ActionType actionType, string navigateUrl):
				base(actionType, navigateUrl)
			{}
		
		protected override string GetUrl(string driver)
		{
			
			// An unmatched display name maps to an empty string, so such rows fall back to the
			// Access page. Example: "SQL Server" maps to "sql" and gives edit_mssql_dsn.aspx,
			// while an unknown driver gives edit_access_dsn.aspx.
			if (driver == "")driver = ODBCDriverNames.AccessInternalName;
			System.Collections.Hashtable urlmapping = new System.Collections.Hashtable();
			urlmapping.Add(ODBCDriverNames.AccessInternalName, "edit_access_dsn.aspx?datasource_info={0}");
			urlmapping.Add(ODBCDriverNames.MSSQLInternalName, "edit_mssql_dsn.aspx?datasource_info={0}");			
			urlmapping.Add(ODBCDriverNames.MyODBCInternalName, "edit_myodbc_dsn.aspx?datasource_info={0}");
	
			// A Hashtable returns null for a key it doesn't hold, but these three keys cover every
			// non-empty value MapDisplayNametoInternalName returns.
			return (string) urlmapping[driver];			
		}
		
	}

	public class OverviewActionLink : ODBCActionLink	
	{
		public OverviewActionLink(ActionType actionType, string navigateUrl):
				base(actionType, navigateUrl)
			{}
		
		protected override string GetUrl(string driver)
		{
			
			// Same fallback and lookup table as EditActionLink.GetUrl, with overview pages in
			// place of edit pages.
			if (driver == "")driver = ODBCDriverNames.AccessInternalName;
			System.Collections.Hashtable urlmapping = new System.Collections.Hashtable();
			urlmapping.Add(ODBCDriverNames.AccessInternalName, "overview_access_dsn.aspx?datasource_info={0}");
			urlmapping.Add(ODBCDriverNames.MSSQLInternalName, "overview_mssql_dsn.aspx?datasource_info={0}");			
			urlmapping.Add(ODBCDriverNames.MyODBCInternalName, "overview_myodbc_dsn.aspx?datasource_info={0}");
	
			return (string) urlmapping[driver];			
		}
		
	}


	internal sealed class ODBCDriverNames
	{
		// driver internal names and displayed names
		public static string AccessInternalName 
		{
			get
			{
				return "access";
			}
		}
		public static string AccessDisplayName 
		{
			get
			{
				return "Microsoft Access Driver (*.mdb)";
			}
		}
		public static string MSSQLInternalName 
		{
			get
			{
				return "sql";
			}
		}
		public static string MSSQLDisplayName 
		{
			get
			{
				return "SQL Server";
			}
		}
		public static string MyODBCInternalName 
		{
			get
			{
				return "myodbc";
			}
		}
		public static string MyODBCDisplayName 
		{
			get
			{
				return "MySQL ODBC Driver DSN";
			}
		}
		// retrieves the displayname for a given internal driver name
		public static string MapInternalNametoDisplayName(string internalname)
		{
			string retVal = "";
			// Any unrecognized name, including null, leaves the empty string as the result.
			switch(internalname)
			{
				case "access":
					retVal = ODBCDriverNames.AccessDisplayName;
					break;	
						
				case "sql":
					retVal = ODBCDriverNames.MSSQLDisplayName;
					break;
					
				case "myodbc":
					retVal = ODBCDriverNames.MyODBCDisplayName;
					break;	
			}
			return retVal;
		}
		// retrieves the internal name for the given displayname (driver name)
		public static string MapDisplayNametoInternalName(string displayname)
		{
			string retVal = "";
			// The case labels repeat the property values as literals because C# case labels must
			// be constants, so a changed name must be edited in both places. Matching is exact and
			// case-sensitive.
			switch(displayname)
			{
				case "Microsoft Access Driver (*.mdb)":
					retVal = ODBCDriverNames.AccessInternalName;
					break;	
						
				case "SQL Server":
					retVal = ODBCDriverNames.MSSQLInternalName;
					break;
					
				case "MySQL ODBC Driver DSN":
					retVal = ODBCDriverNames.MyODBCInternalName;
					break;			
			}
			return retVal;
		}	
	}
}
