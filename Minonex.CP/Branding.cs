// Missing Minonex.CP pieces of 002's branding pages (ispadmin/branding/*): their base page, the files
// they hand the engine, and the page at branding/branding.aspx (the menu's URL) that shows BrandingForm.
using System;
using System.Collections;
using Minonex.CP.Lib;
using Minonex.Lib.UI;

namespace Minonex.CP.ispadmin.branding
{
	/// <summary>A branding page: RenderCanvas draws it; an error while drawing becomes the page's message.</summary>
	public abstract class BrandingPage : ISPAdminPage
	{
		public override void RenderForm()
		{
			try
			{
				RenderCanvas();
			}
			catch (Exception ex)
			{
				SetErrorMessage(ex);
			}
		}

		protected abstract void RenderCanvas();
	}

	/// <summary>
	/// Branding files to hand the engine: Files maps each one set to the engine's file type (an OU's
	/// "Branding" setting of that name, which the OUs and users below it are shown).
	/// </summary>
	public class BrandingInfo
	{
		public readonly Hashtable Files = new Hashtable();

		public byte[] ResellerBannerFile { set { Files["ResellerBanner"] = value; } }
		public byte[] SiteBannerFile { set { Files["OrganizationBanner"] = value; } }
		public byte[] UserBannerFile { set { Files["UserBanner"] = value; } }
		public byte[] ResellerLogoFile { set { Files["ResellerLogo"] = value; } }
		public byte[] SiteLogoFile { set { Files["OrganizationLogo"] = value; } }
		public byte[] UserLogoFile { set { Files["UserLogo"] = value; } }
	}

	/// <summary>branding/branding.aspx: the style sheets (BrandingForm), with links to the banner and logo pages.</summary>
	public class branding : BrandingPage
	{
		private BrandingForm _form;

		protected override void RenderCanvas()
		{
			IEToolbar toolbar = new IEToolbar();
			toolbar.AddItem(_("MSGID_254"), "UploadBanner.aspx", "banner");
			toolbar.AddItem(_("MSGID_62"), "UploadLogo.aspx", "logo");
			_form = new BrandingForm(Context.Items["EnableSubResellers"] != null);
			_form.Title = _("MSGID_60");
			_form.HasReset = false;
			_form.Submit += new EventHandler(DoUpload);
			Html h = new Html();
			h += toolbar;
			h += _form;
			SetHtml(h);
		}

		/// <summary>The rows in the form's order (the reseller's only where the form shows it).</summary>
		private void DoUpload(object sender, EventArgs e)
		{
			string status = _form.UploadAllFiles();
			if (_form.err)
			{
				SetErrorMessage(status);
				return;
			}
			ArrayList files = _form.UploadBrandingFiles();
			string[] types = files.Count == 3 ? new string[] { "ResellerCss", "OrganizationCss", "UserCss" } : new string[] { "OrganizationCss", "UserCss" };
			for (int i = 0; i < types.Length; i++)
				if (((byte[])files[i]).Length != 0) ProvEngine.UploadBrandingBlob(types[i] + ".css", 1, types[i], (byte[])files[i]);
			SetStatusMessage(status);
		}
	}

	/// <summary>What differs between the platforms the pages run on.</summary>
	public class PlatformSpecific
	{
		public static readonly string NewLine = Environment.NewLine;
	}
}
