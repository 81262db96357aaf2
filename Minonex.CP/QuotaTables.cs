// Missing Minonex.CP quota table of 002's usage and site pages (subclassed by rm/*_QuotaTable.cs).
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.I18N;
using Minonex.ResourceManager;

namespace Minonex.CP.ispadmin.rm
{
	/// <summary>
	/// The quotas of one service and of each of its components, one row each: the quota's name,
	/// its limit, then the columns asked for (usage, allocated, available, sold).
	/// </summary>
	public abstract class GenericServiceQuotaTable : WebControl, IGlobalization
	{
		/// <summary>
		/// Each flag adds one header cell and one cell per row, in the order usage, allocated,
		/// available, sold; with all four off, a row has only its name and limit.
		/// </summary>
		public bool ShowUsage;
		public bool ShowAllocated;
		public bool ShowAvailable;
		public bool ShowSold;

		/// <summary>
		/// A null array from either quota getter counts as no quotas, both in IsEmpty and in
		/// WriteRows.
		/// </summary>
		protected abstract string GetServiceName();
		protected abstract QuotaData[] GetServiceQuotaDatas();
		protected abstract object[] GetServiceComponentObjects();
		protected abstract string GetServiceComponentName(object svccomp);
		protected abstract QuotaData[] GetServiceComponentQuotaDatas(object svccomp);

		public string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		/// <summary>True when neither the service nor any component has a quota.</summary>
		public bool IsEmpty
		{
			get
			{
				// Stops at the first array that has an entry, checking the service before its
				// components.
				if (Count(GetServiceQuotaDatas()) > 0) return false;
				foreach (object c in GetServiceComponentObjects())
					if (Count(GetServiceComponentQuotaDatas(c)) > 0) return false;
				return true;
			}
		}

		private static int Count(QuotaData[] q)
		{
			return q == null ? 0 : q.Length;
		}

		protected override void Render(HtmlTextWriter w)
		{
			// The title spans six columns: the name and limit columns plus, at most, the four
			// optional ones.
			w.Write("<table class=\"quotatable\"><tr><th colspan=\"6\">" + HttpUtility.HtmlEncode(GetServiceName()) + "</th></tr><tr><th>"
				+ _("MSGID_QUOTA") + "</th><th>" + _("MSGID_LIMIT") + "</th>");
			if (ShowUsage) w.Write("<th>" + _("MSGID_USAGE") + "</th>");
			if (ShowAllocated) w.Write("<th>" + _("MSGID_ALLOCATED") + "</th>");
			if (ShowAvailable) w.Write("<th>" + _("MSGID_AVAILABLE") + "</th>");
			if (ShowSold) w.Write("<th>" + _("MSGID_SOLD") + "</th>");
			w.Write("</tr>");
			// The service's own quotas come first with no prefix; each component's quotas follow,
			// named "component: quota".
			WriteRows(w, null, GetServiceQuotaDatas());
			foreach (object c in GetServiceComponentObjects())
				WriteRows(w, GetServiceComponentName(c), GetServiceComponentQuotaDatas(c));
			w.Write("</table>");
		}

		private void WriteRows(HtmlTextWriter w, string component, QuotaData[] quotas)
		{
			if (quotas == null) return;
			foreach (QuotaData q in quotas)
			{
				// Falls back to the quota type id when the type data or its name is missing.
				string name = q.quotaTypeData != null && q.quotaTypeData.name != null ? q.quotaTypeData.name : q.quotaTypeId;
				if (component != null) name = component + ": " + name;
				w.Write("<tr><td>" + HttpUtility.HtmlEncode(_(name)) + "</td><td>" + Amount(q, q.limit) + "</td>");
				if (ShowUsage) w.Write("<td>" + q.usage + "</td>");
				if (ShowAllocated) w.Write("<td>" + q.allocated + "</td>");
				// Available is the limit minus the allocated amount: a limit of 10 with 4
				// allocated shows 6, and an unlimited quota shows the unlimited text instead.
				if (ShowAvailable) w.Write("<td>" + Amount(q, q.limit - q.allocated) + "</td>");
				if (ShowSold) w.Write("<td>" + q.subAllocated + "</td>");
				w.Write("</tr>");
			}
		}

		private string Amount(QuotaData q, double value)
		{
			// Only the limit and available cells go through this; usage, allocated and sold print
			// their raw numbers whatever isFinite is.
			return q.isFinite ? value.ToString() : _("MSGID_UNLIMITED");
		}
	}
}
