/*
 * Read-only license summary. OnInit decides which rows exist, and LoadData fills them from a
 * License object. Both consult LastCallHomeFailed, which reads the registry on each call. The
 * expiry rows and their values therefore only appear together as long as the registry value does
 * not change between the two calls.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.Win32;
using Minonex.Lib;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.CP.Lib;
using Minonex.CP;
using Minonex.Lib.UI.FormTable;

namespace Minonex.CP.ispadmin.appliance
{
	public class ViewLicenseForm : FormTable
	{


		protected override void OnInit (EventArgs e)
		{
			//Product Version
			TextBoxRow prodVersion = new TextBoxRow ("prodversion", _("MSGID_1803A90A")); // Product Version
			prodVersion.EditStyle = FormTableRowStyle.ReadOnly;
			Rows.Add(prodVersion);

			//Organization Allowance
			TextBoxRow orgAllowance = new TextBoxRow ("orgallowance", _("MSGID_355E0958")); // Organization Allowance
			orgAllowance.EditStyle = FormTableRowStyle.ReadOnly;
			Rows.Add(orgAllowance);

			//Status
			TextBoxRow status = new TextBoxRow ("status", _("MSGID_D99BFDB")); // License Status
			status.EditStyle = FormTableRowStyle.ReadOnly;
			Rows.Add(status);

			//Activation Date
			TextBoxRow actDate = new TextBoxRow ("activationdate", _("MSGID_307D993D")); // License Activation Date
			actDate.EditStyle = FormTableRowStyle.ReadOnly;
			Rows.Add(actDate);
			// The expiry date and days-remaining rows are added only while call-home is failing,
			// that is, during the grace period.
			if(LastCallHomeFailed())
			{
				//Expiry Date
				TextBoxRow expDate = new TextBoxRow ("expirydate", _("MSGID_227ECCF7")); // License Expiry Date
				expDate.EditStyle = FormTableRowStyle.ReadOnly;
				Rows.Add(expDate);

				TextBoxRow daysBeforeExp = new TextBoxRow ("daysbeforeexpiry", _("MSGID_17E38799")); // Number of days before the license expiry date
				daysBeforeExp.EditStyle = FormTableRowStyle.ReadOnly;
				Rows.Add(daysBeforeExp);
			}
		}

		public void LoadData (License license)
		{
			System.Collections.Hashtable hash  = new System.Collections.Hashtable ();
			hash.Add ("prodversion", license.ProductVersion);
			// A domain count of "0" is shown as unlimited. This writes back into the caller's
			// License object, so a caller reading DomainCount afterwards sees "unlimited" rather
			// than "0".
			if(license.DomainCount == "0")
			{
				license.DomainCount = "unlimited";
			}
			hash.Add ("orgallowance", license.DomainCount);
			if(LastCallHomeFailed())
			{
				hash.Add ("status", _("MSGID_1C339CD"));//Grace Period
			}
			else
			{
			hash.Add ("status", license.ProductStatus.ToLower());
			}
			hash.Add ("activationdate", license.LicenseActivationDate);
			// These keys match the rows added conditionally in OnInit, so the same check decides
			// both.
			if(LastCallHomeFailed())
			{
				hash.Add ("expirydate", license.LicenseExpiryDate);
				hash.Add ("daysbeforeexpiry", license.DaysRemaining);
			}

			SetFormProperties (hash);
			
		}

		/// <summary>
		/// Reports failure when the CallhomeSuccess value is absent under the product key. If the
		/// key itself is missing, the GetValue call on a null key throws; the exception is logged
		/// and false is returned, so a missing key counts as success.
		/// </summary>
		private bool LastCallHomeFailed()
		{
			try
			{
				RegistryKey localKey = null;
				localKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey ("SOFTWARE\\Minonex\\WEBppliance", true);

				if(localKey.GetValue("CallhomeSuccess") == null)
					return true;
				else
					return false;
			}
			catch(Exception e)
			{
				LocalLog.Log("Error while retrieving graceperiod time",e.Message);
				return false;
			}
		}
}
}
