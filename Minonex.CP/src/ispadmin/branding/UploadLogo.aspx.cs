/*
 * Page for uploading reseller, site and user logos as .gif files. RenderCanvas builds an
 * UploadLogoForm and wires its submit to DoUpload. DoUpload validates and reads the files through
 * the form's inherited UploadAllFiles and maps the returned byte arrays to the logo slots of a
 * BrandingInfo. It then uploads each of those files as a branding blob named after its key.
 * UploadLogoForm changes only the rows and the allowed extension of the base branding form.
 */
using System;
using System.Collections;
using System.IO;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;

using Minonex;
using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.WVH;
using Minonex.Lib.UI;

using Minonex.Lib.UI.FormTable;

namespace Minonex.CP.ispadmin.branding
{
	/// <summary>
	/// Summary description for UploadLogo.
	/// </summary>
	[SecRoleAccess((SecondaryLoginRole)2)]
	public class UploadLogo : BrandingPage
	{
		UploadLogoForm _LogoForm;
		protected override void RenderCanvas()
		{
			Html h =new Html();

			// The presence of an EnableSubResellers item in the request context, not its value, is
			// passed on as the sub-reseller flag.
			_LogoForm = new UploadLogoForm((Context.Items["EnableSubResellers"] != null));
			_LogoForm.Title = _("MSGID_62");
			_LogoForm.HasReset = false;
			_LogoForm.Submit += new EventHandler(DoUpload);
			h += _LogoForm;
			SetHtml(h);
		}
		private void DoUpload(object sender, System.EventArgs e)
		{
			bool err;
			string StatusMessage;
			BrandingInfo _branding;

			try
			{
				// This call inserts into vectors once; its result is kept for the status text.
				StatusMessage = _LogoForm.UploadAllFiles();
				if(StatusMessage == "")
					Response.Redirect(System.Web.HttpUtility.UrlDecode(ReturnUrl.ToString()));

				err = _LogoForm.err;
				ArrayList _LogoFiles = _LogoForm.UploadBrandingFiles();
		
				_branding = new BrandingInfo();
				// Slot 0 is the reseller logo only when the reseller row is shown; otherwise
				// slot 0 holds the site file.
				bool hasResellerRow = Globals.IsISP ||
					(Globals.IsOperations && Context.Items["EnableSubResellers"] != null);
				// Example: for an operations user without sub-resellers, the form holds site then
				// user, so siteSlot is 0 and slots 0 and 1 are read.
				int siteSlot = hasResellerRow ? 1 : 0;
				if(hasResellerRow && ((byte[]) _LogoFiles[0]).Length !=0 )
				{
					_branding.ResellerLogoFile = (byte[]) _LogoFiles[0];
				}
				if(((byte[]) _LogoFiles[siteSlot]).Length !=0)
				{
					_branding.SiteLogoFile = (byte[]) _LogoFiles[siteSlot];
				}
				if(((byte[]) _LogoFiles[siteSlot + 1]).Length !=0)
				{
					_branding.UserLogoFile = (byte[]) _LogoFiles[siteSlot + 1];
				}
				
				// The engine is updated only when the upload reported no error and there is a
				// status text.
				if((!err) && StatusMessage!="")
				{
					// Each file is stored under its key plus ".gif", and the status text is then
					// reworded as a success message.
					foreach (DictionaryEntry file in _branding.Files) ProvEngine.UploadBrandingBlob(file.Key + ".gif", 1, (string)file.Key, (byte[])file.Value);
					StatusMessage = "The following " + StatusMessage + " uploading completed Successfully" + PlatformSpecific.NewLine + " and the files are being used for branding. ";
				}
				SetStatusMessage(StatusMessage);

			}
			catch (Exception ex)
			{
				SetErrorMessage("File(s) uploading failed!", ex);
				// The error is shown first and then rethrown.
				throw ex;
			}
		}


	}

	public class UploadLogoForm : BrandingForm
	{
		public UploadLogoForm(bool EnableSubResellers):
			base(EnableSubResellers)
		{
		}
		protected override void OnInit(EventArgs e)
		{
			/**
			 * WE ARE ONLY GETTING THE FILES IN .GIF IMAGE FORMAT
			 */
			int i = 0;
			// This OnInit does not call the base one, so it creates vectors itself; without this,
			// UploadAllFiles would insert into null.
			vectors = new ArrayList(4);
			Rows.Add(new SubtitleRow(_("MSGID_834")));

			if (Globals.IsISP ||
				(Globals.IsOperations && EnableSubResellers == true))
			{
				RInputFileRow[i] = new InputFileRow("resellerlogofile",
					_("MSGID_333"),
					"Branding/ResellerLogoFile",
					new string[1]{ ".gif"});
				Rows.Add(RInputFileRow[i++]);
			}

			RInputFileRow[i] = new InputFileRow("sitelogofile",
				_("MSGID_679"),
				"Branding/OrganizationLogoFile",
				new string[1] { ".gif" });
			Rows.Add(RInputFileRow[i++]);

			RInputFileRow[i] = new InputFileRow("userlogofile",
				_("MSGID_705"),
				"Branding/UserLogoFile",
				new string[1] { ".gif" });
			Rows.Add(RInputFileRow[i++]);

			// nFileRows is 2 or 3 and bounds the loop in UploadAllFiles.
			nFileRows = i;
		}
	}
}
