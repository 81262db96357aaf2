/*
 * Admin-only capacity page that lists allocations. Picking "overview" on a row saves the current
 * CapacityID and returnURL as backups in login-level data, points both at the chosen allocation
 * and this list, and then redirects to the overview page. When this page initializes again, OnInit
 * moves the backups back into place.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;

using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;

using Minonex.Lib;
using Minonex.Lib.DataBase;
using Minonex.CP.ispadmin.rm;
using Minonex.CP.Lib;
using Minonex.Lib.UI;
using Minonex.ResourceManager;

namespace Minonex.CP.ispadmin.rm.capacity
{
    [SecRoleAccess(Minonex.WVH.SecondaryLoginRole.admin)]
    public class allocation_list : CapacityPage
    {
        
        private Minonex.CP.ispadmin.rm.capacity.CapacityAllocationFliplist m_Fliplist;

        protected override void OnInit(EventArgs e)
        {
            // Restoring before base.OnInit means anything the base page reads during init already
            // sees the list's own capacity and return URL.
            if (Minonex.CP.Lib.Globals.LoginLevelData.Contains("BkpCapacityID"))
            {
                Minonex.CP.Lib.Globals.LoginLevelData["CapacityID"] = Minonex.CP.Lib.Globals.LoginLevelData["BkpCapacityID"];
                // Removing the backups means a later visit does not restore stale values.
                Minonex.CP.Lib.Globals.LoginLevelData.Remove("BkpCapacityID");
            }
            if (Minonex.CP.Lib.Globals.LoginLevelData.Contains("BkpReturnURL"))
            {
                Minonex.CP.Lib.Globals.LoginLevelData["returnURL"] = Minonex.CP.Lib.Globals.LoginLevelData["BkpReturnURL"];
                Minonex.CP.Lib.Globals.LoginLevelData.Remove("BkpReturnURL");
            }
            base.OnInit(e);
        }

        public override void RenderCanvas(ref Minonex.Lib.UI.Html html)
        {
            this.m_Fliplist = new CapacityAllocationFliplist();
            this.m_Fliplist.DataSource = new CapacityAllocationDataSource(base.CapacityID);
            this.m_Fliplist.Command += new CommandEventHandler(this.AllocationList_Action_Handler);
            html = html + this.m_Fliplist;
        }

        protected void AllocationList_Action_Handler(object sender, CommandEventArgs e)
        {
            // Runs for every command. A null argument gives 0, and a non-numeric one throws.
            int allocationID = Convert.ToInt32(e.CommandArgument);
            string str;
            // Any other command name is ignored.
            if (((str = e.CommandName) != null) && (str == "overview"))
            {
                // Example: viewing capacity 5 with return URL X, then opening allocation 12,
                // stores 5 and X as backups, sets CapacityID to 12 and the return URL to this
                // list. The next OnInit here puts 5 and X back.
                Minonex.CP.Lib.Globals.LoginLevelData["BkpCapacityID"] = Minonex.CP.Lib.Globals.LoginLevelData["CapacityID"];
                Minonex.CP.Lib.Globals.LoginLevelData["CapacityID"] = allocationID;
                Minonex.CP.Lib.Globals.LoginLevelData["BkpReturnURL"] = Minonex.CP.Lib.Globals.LoginLevelData["returnURL"];
                Minonex.CP.Lib.Globals.LoginLevelData["returnURL"] = "capacity/allocation_list.aspx";
                base.Response.Redirect("allocation_overview.aspx");
            }
        }
    }
}
