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
	/// Summary description for UploadBanner.
	/// </summary>
	[SecRoleAccess((SecondaryLoginRole)2)]
	public class UploadBanner : BrandingPage
	{
		UploadBannerForm _BannerForm;
		protected override void RenderCanvas()
		{
			Html h =new Html();

			_BannerForm = new UploadBannerForm((Context.Items["EnableSubResellers"] != null));
			_BannerForm.Title = _("MSGID_254");
			_BannerForm.HasReset = false;
			_BannerForm.Submit += new EventHandler(DoUpload);

			h += _BannerForm;
			SetHtml(h);
		}


		private void DoUpload(object sender, System.EventArgs e)
		{
			bool err;
			string StatusMessage;
			BrandingInfo _branding;

			try
			{
				// Every call to UploadAllFiles inserts into vectors again, so it is called only once.
				StatusMessage = _BannerForm.UploadAllFiles();
				if(StatusMessage == "")
					Response.Redirect(System.Web.HttpUtility.UrlDecode(ReturnUrl.ToString()));

				err = _BannerForm.err;
				ArrayList _BannerFiles = _BannerForm.UploadBrandingFiles();

				_branding = new BrandingInfo();
				// Indexes 0, 1 and 2 are used as reseller, site and user; the form
				// shifts its rows down when the reseller row is hidden.
				bool hasResellerRow = Globals.IsISP ||
					(Globals.IsOperations && Context.Items["EnableSubResellers"] != null);
				int siteSlot = hasResellerRow ? 1 : 0;
				if(hasResellerRow && ((byte[]) _BannerFiles[0]).Length !=0 )
				{
					_branding.ResellerBannerFile = (byte[]) _BannerFiles[0];
				}
				if(((byte[]) _BannerFiles[siteSlot]).Length !=0)
				{
					_branding.SiteBannerFile = (byte[]) _BannerFiles[siteSlot];
				}
				if(((byte[]) _BannerFiles[siteSlot + 1]).Length !=0)
				{
					_branding.UserBannerFile = (byte[]) _BannerFiles[siteSlot + 1];
				}

				// The files are saved only when the upload call reported no error and the status
				// text is not empty.
				if((!err) && StatusMessage!="")
				{
					foreach (DictionaryEntry file in _branding.Files) ProvEngine.UploadBrandingBlob(file.Key + ".gif", 1, (string)file.Key, (byte[])file.Value);
					StatusMessage = "The following " + StatusMessage + " uploading completed Successfully" + PlatformSpecific.NewLine + " and the files are being used for branding. ";
				}
				SetStatusMessage(StatusMessage);

			}
			catch (Exception ex)
			{
				SetErrorMessage("File(s) uploading failed!", ex);
				// Rethrowing with "throw ex" resets the exception's stack trace.
				throw ex;
			}
		}
	}

	public class UploadBannerForm : BrandingForm
	{
		public UploadBannerForm(bool EnableSubResellers):
			base(EnableSubResellers)
		{
		}
		protected override void OnInit(EventArgs e)
		{
			/**
			 * WE ARE ONLY GETTING THE FILES IN .GIF IMAGE FORMAT
			 */
			int i = 0;
			// This replaces the base layout with three banner rows. Only the .gif extension is
			// accepted.
			vectors = new ArrayList(4);
			Rows.Add(new SubtitleRow(_("MSGID_1104")));

			if (Globals.IsISP ||
				(Globals.IsOperations && EnableSubResellers == true))
			{   
				RInputFileRow[i] = new InputFileRow("resellebannerfile",
					_("MSGID_732"),
					"Branding/ResellerBannerFile",
					new string[1] { ".gif"});
				Rows.Add(RInputFileRow[i++]);  
			}

			RInputFileRow[i] = new InputFileRow("sitebannerfile",
				_("MSGID_808"),
				"Branding/OrganizationBannerFile",
				new string[1] { ".gif"});
			Rows.Add(RInputFileRow[i++]);

			RInputFileRow[i] = new InputFileRow("userbannerfile",
				_("MSGID_260"),
				"Branding/UserBannerFile",
				new string[1] { ".gif"});
			Rows.Add(RInputFileRow[i++]);

			nFileRows = i;
		}
	}
}
