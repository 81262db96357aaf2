using System;
using System.Collections;
using Minonex.WVH;
using Minonex.ResourceManager;
using Minonex.CP.ispadmin.rm;

namespace Minonex.CP.ispadmin.reseller
{
    /// <summary>
    /// Displays a table listing the service components and quotas.
    ///  This table faciliates capacity restrictions on these quotas.
    /// </summary>
    public class SpecialServiceInfo_QuotaTable : ServiceInfo_QuotaTable
    {
        /// <summary>
        /// Keeps track of the capacities.
        /// </summary>
        protected Hashtable _capacity;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sinfo">Service info.</param>
        /// <param name="rsinfo">Reseller service info.</param>
        public SpecialServiceInfo_QuotaTable(ServiceInfo sinfo,
                                              ResellerServiceInfo rsinfo)
            : base(sinfo)
        {
            // Keys are "GROUP;TYPE" upper-cased, so lookups ignore the case of the group and type
            // ids.
            _capacity = new Hashtable();
            DigestCapacity(rsinfo);
        }

        /// <summary>
        /// Constructor to be used by the wizard mode.
        /// </summary>
        /// <param name="sinfo">Service info.</param>
        /// <param name="Capacity">Reseller service info.</param>
        public SpecialServiceInfo_QuotaTable(ServiceInfo sinfo, ResellerServiceInfo[] Capacity)
            : base(sinfo)
        {
            _capacity = new Hashtable();
            foreach (ResellerServiceInfo rsinfo in Capacity)
            {                
                // Plans are digested in array order, so when two plans carry the same group and
                // type, the later plan's quota wins.
                DigestCapacity(rsinfo);
            }
        }

        /// <summary>
        /// Digests the capacity information.
        /// </summary>
        /// <param name="rsinfo">Capacity information.</param>
        protected virtual void DigestCapacity(ResellerServiceInfo rsinfo)
        {
            // A null plan contributes no capacities, and the base quotas are then shown unchanged.
            if (rsinfo == null)
            {
                return;
            }

            if (rsinfo.Quotas != null)
            {
                foreach (QuotaData qd in rsinfo.Quotas)
                {
                    _capacity[QGQT2String(qd)] = qd;
                }
            }

            // Component quotas are stored after the plan-level quotas, so a component entry with
            // the same group and type replaces the plan-level one.
            foreach (ResellerServiceComponentData scdata in rsinfo.ServiceComponents)
            {
                if (scdata.Quotas == null) continue;

                foreach (QuotaData qd in scdata.Quotas)
                {
                    _capacity[QGQT2String(qd)] = qd;
                }
            }
        }

        /// <summary>
        /// Maps the quota types to the quota data on a quota group in the 
        /// context of capacity restrictions, if any.
        /// </summary>
        /// <param name="quotaGroupID">Quota group id.</param>
        /// <param name="qtlist">Quota type list.</param>
        /// <returns>List of quota data.</returns>
        protected override QuotaData[] MapQuotaTypes2QuotaData(string quotaGroupID,
                                                               QuotaTypeData[] qtlist)
        { 
            // Get the quota data from the base class, but
            // with the real limits on the quotas, gathered from the
            //  reseller plan.
            QuotaData[] qdlist = base.MapQuotaTypes2QuotaData(quotaGroupID, qtlist);

            // Each base entry is replaced by the capacity entry with the same group and type.
            // Entries with no match keep the base data.
            for (int i = 0; i < qdlist.Length; ++i) 
            {
                QuotaData qd = _capacity[QGQT2String(qdlist[i])] as QuotaData;
                if (qd != null) 
                {
                    qdlist[i] = qd;
                }
            }

            return qdlist;
        }

        /// <summary>
        /// Converts quota data to a string.
        /// </summary>
        /// <param name="qd">Resource data.</param>
        /// <returns>String representing resource data.</returns>
        protected static string QGQT2String(QuotaData qd)
        {
            // For example, group "web" with type "disk" gives the key "WEB;DISK".
            return String.Format("{0};{1}", qd.quotaGroupId, qd.quotaTypeId).ToUpper();
        }
    }
}
