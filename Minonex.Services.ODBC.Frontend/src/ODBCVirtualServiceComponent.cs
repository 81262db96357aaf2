/*
 * Registers the ODBC component with the host. ODBCVirtualServiceComponent returns an
 * AdvancedODBCServiceComponent form for each of six entry points (add, edit and overview, each for
 * a site plan or a site), and it publishes the icon, pages, shortcuts and quota objects. The form
 * builds one FormTable of three per-driver DSN count rows and marks them required only outside
 * plan operations. GetData and SetData read that table as the first child control, so a Prepare
 * method must have added it first.
 */
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using System.Collections;

namespace Minonex.Services.ODBC
{
		/// <summary>
		/// The class handles creating within ServiceComponentManager, editing within ServiceComponentManager,
		/// creating within SiteManager, editing within SiteManager, and viewing within SiteManager
		/// </summary>
	public class ODBCVirtualServiceComponent : VirtualServiceComponent
	{
			private const string COMPONENT_NAME    = "odbc";
			private const string COMPONENT_VERSION = "2.0.0";
		/// <summary>
		/// Built from the same name and version as CommonDefinitions.m_ID but held separately, so
		/// keep the two equal.
		/// </summary>
		private static ServiceComponentID m_ID = new ServiceComponentID(COMPONENT_NAME, COMPONENT_VERSION);

		public ODBCVirtualServiceComponent()
		{}

		public override ServiceComponentID PluginID
		{
			get
			{
				return m_ID;
			}
		}

		/// <summary>
		/// Each factory pairs a form mode with an operation, and only the operation decides whether
		/// the form counts as a plan (see isPlan).
		/// </summary>
		public override ServiceComponentForm CreateSitePlan()
		{
			return new AdvancedODBCServiceComponent(ServiceComponentForm.Modes.Add, ContextObject.Operation.CreateSitePlan);
		}
		public override ServiceComponentForm EditSitePlan()
		{
			return new AdvancedODBCServiceComponent(ServiceComponentForm.Modes.Edit, ContextObject.Operation.EditSitePlan);
		}
		public override ServiceComponentForm OverviewSitePlan()
		{
			return new AdvancedODBCServiceComponent(ServiceComponentForm.Modes.Overview, ContextObject.Operation.OverviewSitePlan);
		}
		public override ServiceComponentForm CreateForm()
		{
			return new AdvancedODBCServiceComponent(ServiceComponentForm.Modes.Add, ContextObject.Operation.CreateSite);
		}
		public override ServiceComponentForm EditForm()
		{
			return new AdvancedODBCServiceComponent(ServiceComponentForm.Modes.Edit, ContextObject.Operation.EditSite);
		}
		public override ServiceComponentForm OverviewForm()
		{
			return new AdvancedODBCServiceComponent(ServiceComponentForm.Modes.Overview, ContextObject.Operation.OverviewSite);
		}
       
		public override string Icon
		{
			get
			{
				return "database.gif";
			}
		}
		
		// Left Navigation using two-level page
		public override string EditPage
		{
			get
			{
				return "list.aspx";
			}
		}

		public override string OverviewPage
		{
			get
			{
				return "ODBCOverview.aspx";
			}
		}

    
		public override ShortcutLink[] Shortcuts
		{
			get
			{
				// The array size must match the number of ret[i++] assignments below; adding a
				// shortcut without growing the array throws IndexOutOfRangeException.
				ShortcutLink[] ret = new ShortcutLink[5];
				
				int i = 0;
				ret[i++] = new ShortcutLink(_("MSGID_WVH_13E478CA"), "ODBCOverview.gif", "ODBCOverview.aspx", "_top");
				ret[i++] = new ShortcutLink(_("MSGID_WVH_7260C82"), "list.gif", "list.aspx", "_top");
				ret[i++] = new ShortcutLink(_("MSGID_WVH_D010336"), "add_sql.gif", "add_mssql_dsn.aspx", "_top");
				ret[i++] = new ShortcutLink(_("MSGID_WVH_3762EBA8"), "add_access.gif", "add_access_dsn.aspx", "_top");
				ret[i++] = new ShortcutLink(_("MSGID_WVH_2C2DFB3"), "add_myodbc.gif", "add_myodbc_dsn.aspx", "_top");
				return ret;
			}
		}

		public override QuotaObject[] QuotaObjects
		{
			get
			{
				// All four entries share the same first identifier. The third argument is 5 for
				// each driver type and 20 for the total, and the per-driver 5s match the defaults
				// in LoadDefaultData.
				QuotaObject[] ret = new QuotaObject[4];
				ret[0] = new QuotaObject("A053B184-325C-4f0b-9F45-0A3E095667CE", "2D91BE29-CCCE-47CD-A620-09BDABCE8884", 5);		//SQL DSN count
				ret[1] = new QuotaObject("A053B184-325C-4f0b-9F45-0A3E095667CE", "382D5AB6-1B40-4BC4-9DB6-7426927BDA89", 5);		//Access DSN count
				ret[2] = new QuotaObject("A053B184-325C-4f0b-9F45-0A3E095667CE", "05246C74-44F5-4b19-AD21-6ED756E0B165", 5);		//MyODBC DSN count
				ret[3] = new QuotaObject("A053B184-325C-4f0b-9F45-0A3E095667CE", "D6AEAD90-4496-45cb-8063-3B132287C98F", 20);	//Total DSN count
				return ret;
			}
		}
	}

	public class AdvancedODBCServiceComponent : ServiceComponentForm
	{
		/// <summary>
		/// Set once by the constructor; isPlan reads it to tell plan operations from site
		/// operations.
		/// </summary>
		public ContextObject.Operation InvocationContext;
		/// <summary>
		/// True only for the three site plan operations; any other value counts as a site
		/// operation.
		/// </summary>
		private bool isPlan()
		{
			switch (InvocationContext)
			{
			
				case ContextObject.Operation.CreateSitePlan:
				case ContextObject.Operation.EditSitePlan:
				case ContextObject.Operation.OverviewSitePlan:
					return true;
				default:
					return false;
			}
		}

		public AdvancedODBCServiceComponent(Modes mode, ContextObject.Operation InvocationContext) : base(mode)
		{
			this.InvocationContext = InvocationContext;
		}
		
		public override string ServiceComponentName 
		{
			get
			{
				return _("MSGID_WVH_7C54E15");
			}
		}	
		public override ServiceComponentID ServiceComponentID
		{
			get
			{
				// Builds a new ID on every call from literals that must stay equal to
				// COMPONENT_NAME and COMPONENT_VERSION in ODBCVirtualServiceComponent.
				return new ServiceComponentID("odbc", "2.0.0");
			}
		}	
		

		/// <summary>
		/// The three Prepare methods share PrepareFormTable and differ only in table mode. Each
		/// adds the table as the form's only control, which GetData and SetData rely on.
		/// </summary>
		protected override void PrepareAddForm()
		{
			FormTable table = PrepareFormTable();
			table.Mode = FormTableMode.Add;

			Controls.Add(table);
		}

		protected override void PrepareEditForm()
		{
			FormTable table = PrepareFormTable();
			table.Mode = FormTableMode.Edit;
			
			Controls.Add(table);
		}
		protected override void PrepareOverviewForm()
		{
			FormTable table = PrepareFormTable();
			table.Mode = FormTableMode.Overview;
			Controls.Add(table);
		}

		/// <summary>
		/// The row keys must match the keys LoadDefaultData fills. Rows are required when editing a
		/// site but optional for a plan.
		/// </summary>
		private FormTable PrepareFormTable()
		{
			FormTable table = new FormTable();
			
			InfiniteNumericRow row1 = new InfiniteNumericRow("TotalSQLDSNCount", _("MSGID_WVH_313CFC42"));
			if (!isPlan())
				row1.Required = true;
			table.Rows.Add(row1);

			InfiniteNumericRow row2 = new InfiniteNumericRow("TotalAccessDSNCount", _("MSGID_WVH_1A7FC0EE"));
			if (!isPlan())
				row2.Required = true;

			table.Rows.Add(row2);			

			InfiniteNumericRow row3 = new InfiniteNumericRow("TotalMyODBCDSNCount", _("MSGID_WVH_29C2A6DE"));
			if (!isPlan())
				row3.Required = true;
			
			table.Rows.Add(row3);
			
			table.HasButtons = false;
			return table;
		}

		

		protected override IDictionary GetData()
		{
			// This works only if the FormTable is Controls[0]: the cast fails if a Prepare method
			// has not run or another control was added first.
			FormTable table = (FormTable)Controls[0];		
			return table.GetFormProperties();
		}

		protected override void SetData(IDictionary prop)
		{
			FormTable table = (FormTable)Controls[0];
			table.SetFormProperties(prop);
		}

		/// <summary>
		/// Returns new defaults of 5 for each per-driver count. No total is stored here, although
		/// QuotaObjects also defines a total of 20.
		/// </summary>
		public override IDictionary LoadDefaultData ()
		{
			IDictionary prop = new Hashtable();
			
			prop["TotalSQLDSNCount"] = 5;
			prop["TotalAccessDSNCount"] = 5;
			prop["TotalMyODBCDSNCount"] = 5;

			return prop;
		}
	}
}
