/*
 * Quota table for editing a reseller's capacity. It adds one total-quota column to the base
 * columns and shares a control dictionary with it. Quotas walks every quota group and service
 * component, and for each quota type reads the matching box from that dictionary under a
 * "GROUP;TYPE" key. Each value becomes a QuotaData entry, with -1 meaning unlimited.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Minonex.Lib.WVH;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;
using Minonex.ResourceManager;

using Minonex.CP.ispadmin.rm;

namespace Minonex.CP.ispadmin.reseller
{
	/// <summary>
	/// Summary description for EditCapacityQuotaTable.
	/// </summary>
	public class EditCapacityQuotaTable : SpecialServiceInfo_QuotaTable, System.Web.UI.INamingContainer
	{
		/// <summary>
		/// Passed to the added column and read by GetQuotaValue. It is expected to hold
		/// FiniteInfiniteBox controls keyed by QGQT2String.
		/// </summary>
		protected System.Collections.IDictionary _QuotaFields;
		protected string _header;
		protected bool _isRevoke;

		public EditCapacityQuotaTable(ServiceInfo sinfo, string header, ResellerServiceInfo capacity) : base(sinfo, capacity)
		{
			_header = header;
		}
		
		public EditCapacityQuotaTable(ServiceInfo sinfo, string header, ResellerServiceInfo capacity, bool isRevoke) : this(sinfo, header, capacity)
		{ 
			_isRevoke = isRevoke;
		}
		
		/// <summary>
		/// A new dictionary is made each time the columns are initialized, and the same instance is
		/// handed to the column.
		/// </summary>
		protected override void InitializeQuotaColumns()
		{
			base.InitializeQuotaColumns ();

			_QuotaFields = new System.Collections.Hashtable();
			QuotaColumns.Add (new EditServiceTotalQuotaColumn (_header, _QuotaFields, _isRevoke));
		}	

		/// <summary>
		/// EnsureChildControls runs first so the columns and their boxes exist. Group quotas are
		/// read before component quotas, and the array keeps that order.
		/// </summary>
		public QuotaData[] Quotas
		{
			get
			{
				EnsureChildControls ();
				ArrayList resultList = new ArrayList ();

				foreach (QuotaGroupDetails qgd in _ServiceInfo.QuotaGroups )
				{
					ReadQuotasFromFields (qgd.quotaGroup.id, qgd.quotaTypes, resultList);
				}
				
				foreach ( ServiceComponentData scd in _ServiceInfo.ServiceComponents )
				{
					ReadQuotasFromFields (scd.QuotaGroupID, scd.QuotaTypes, resultList);
				}
				
				return ( QuotaData[] ) resultList.ToArray (typeof(QuotaData));
			}
		}

		private void ReadQuotasFromFields (string quotaGroupId, QuotaTypeData[] templates, ArrayList result )
		{
			foreach ( QuotaTypeData qtt in templates )
			{
				double limit = GetQuotaValue (quotaGroupId, qtt.id);
				QuotaData quotaData = new QuotaData ();
				quotaData.quotaTypeId = qtt.id;
				quotaData.quotaGroupId = quotaGroupId;
				// Text "-1" gives limit 0 with isFinite false. Text "250" gives limit 250 with
				// isFinite true.
				quotaData.limit = (limit!=-1)?(limit):(double)0;
				quotaData.isFinite =  (limit==-1)?false:true;
				result.Add (quotaData);
			}
		}

		/// <summary>
		/// Throws when no box exists for the key, and also when the text does not parse as a
		/// double. A box with null Text yields 0.
		/// </summary>
		protected double GetQuotaValue (string quotaGroupID, string quotaTypeID)
		{
			string quotaIndex = QGQT2String (quotaGroupID, quotaTypeID);
			FormTable.FiniteInfiniteBox ctrl = _QuotaFields [ quotaIndex ] as FormTable.FiniteInfiniteBox;
			if ( null == ctrl )
				throw new InternalErrorException(_("MSGID_1129")); // The fields are not instantiated

			double d;
			string s;
			if ((null != ctrl) && ( null != ctrl.Text ))
			{
				try
				{
					d = double.Parse (ctrl.Text);
				}
				catch ( System.FormatException e )
				{
					s = string.Format (_("MSGID_984"), ctrl.Text);
					throw new InternalErrorException (s, e);
				}
			}
			else
			{
				return (double) 0;
			}
			
			return d;
		}
		
		/// <summary>
		/// The pair is uppercased, so ("web", "disk") becomes "WEB;DISK". Lookups therefore ignore
		/// case.
		/// </summary>
		protected static string QGQT2String (string quotaGroupID, string quotaTypeID)
		{
			return (string.Format("{0};{1}", quotaGroupID, quotaTypeID)).ToUpper();
		}
	}
}
