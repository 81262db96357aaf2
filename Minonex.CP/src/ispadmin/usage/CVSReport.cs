/*
 * Turns an array of quota records into one comma-separated line per record for a usage report. The
 * optional name and domain, the reseller flag and the appliance setting decide which columns each
 * line has.
 */
namespace Minonex.CP.ispadmin.usage
{
	using System.Collections;
	using System.Text;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls ;

	using Minonex.CP;
	using Minonex.CP.Lib;
	using Minonex.Lib;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.Fliplist;
	using Minonex.Lib.UI.FormTable;
	using Minonex.WVH;
	using Minonex.ResourceManager;

	/// <summary>
	/// Builds comma separated report lines from quota data.
	/// </summary>
	internal class CVSReport
	{
		public static string _(string str)
		{
			return Minonex.Lib.UI.I18N.GlobalStrings.GetString(str);
		}

		public static ArrayList RenderSingleComponentQuota(string service, string servicecomponent, QuotaData [] qlist, bool isReseller)
		{
			// Passes an empty name and domain, which the overload below leaves out of every line.
			return RenderSingleComponentQuota("","",service,servicecomponent,qlist,isReseller);
		}

		public static ArrayList RenderSingleComponentQuota(string name, string domain, string service, string servicecomponent, QuotaData [] qlist, bool isReseller)
		{
			ArrayList resultList = new ArrayList();

			// An empty or null quota list gives null, not an empty list.
			if( qlist == null || qlist.Length == 0 )
				return null;

			foreach( QuotaData qdata in qlist )
			{
				string resultStr = "";
				if(name != "")
					resultStr += name + ",";
				if(domain !="")
					resultStr += domain + ",";
				resultStr += service + "," + servicecomponent + ",";
				resultStr += qdata.quotaTypeData.description + ",";
				resultStr += qdata.quotaTypeData.units + ",";
				
				double limit; 
				// A missing limit counts as 0, both here and in the balance below.
				if(qdata.limit == null)
						limit = 0;
				else
						limit = (double)qdata.limit;

                string limitStr;				
				if((bool)qdata.isFinite)
				{
					limitStr = limit.ToString();
				}
				else
				{
					limitStr = _("MSGID_977");
				}
				resultStr += limitStr + ",";
				
				double allocated;
				// Resellers are reported by what they sub-allocated, others by their own
				// allocation; a missing value counts as 0.
				if(isReseller)
				{
					if(qdata.subAllocated == null)
						allocated = 0;
					else
						allocated = (double)qdata.subAllocated;
				}
				else					
				{
					if(qdata.allocated == null)
						allocated = 0;
					else
						allocated = (double)qdata.allocated;
				}
				if(!Globals.IsAppliance)
				{
					string balanceStr;
					if((bool)qdata.isFinite)
					{
						// For example, a limit of 100 with 40 allocated prints 60.
						double balance = limit - allocated;
						balanceStr = balance.ToString();
					}
					else
					{
						balanceStr = _("MSGID_977");
					}
					resultStr += balanceStr + ",";
				}
				
				string allocatedStr = _("MSGID_977");
				// A negative allocation prints the same localized text used for a non-finite
				// limit.
				if(allocated >= 0)
				{
					allocatedStr = allocated.ToString();
				}
				// On an appliance this column appears only for resellers, so the number of columns
				// depends on the setup.
				if(!Globals.IsAppliance || isReseller)					
					resultStr += allocatedStr + ",";

				double usage;
				if(qdata.usage == null)
				  usage = 0;
				else
				  usage = (double)qdata.usage;

				string usageStr = usage.ToString();
				resultStr += usageStr;
				// Usage is the last field, so it has no trailing comma; CRLF ends the line.
				resultStr += "\r\n";
				resultList.Add( resultStr );
			}
			return resultList;
		}
	}
}
