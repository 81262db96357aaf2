/*
 * Lets an administrator add or edit a skin, which is made of a name, a CSS stylesheet and a zip of
 * images. The ID query value picks the mode: "0" adds a new skin, and any other value edits that
 * skin, whose name LoadData fills in on the first request. RenderForm builds an AddSkinForm and
 * routes its button commands to OnClick. On "save", UploadFiles checks both uploads and parks the
 * zip in a skintemp folder to inspect its contents. It then writes the skin record through the
 * provisioning engine and stores the files under the skin's ID. Each known validation exception
 * becomes a page error, and success returns to list.aspx.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.IO;

using Minonex.WVH;
using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.CP.SkinUploadFiles;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.WVH;

namespace Minonex.CP.ispadmin.Skins
{
	/// <summary>
	/// Summary description for AddSkin.
	/// </summary>
	public class AddSkin : ISPAdminPage
	{
		/// <summary>
		/// Set in RenderForm, so it is null until the child controls have been built.
		/// </summary>
		private AddSkinForm m_Addskin;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Building the child controls first gives LoadData a form to fill. Loading only on the
			// first request keeps the values posted back by the user from being replaced by the
			// stored ones.
			EnsureChildControls();
			if (!Page.IsPostBack && m_Addskin != null  && Request.QueryString["ID"] != "0")
				m_Addskin.LoadData(Request.QueryString["ID"].ToString());

		}


		public override void RenderForm()
		{

			Html html = new Html();

			m_Addskin = new AddSkinForm();

			
			m_Addskin.Mode = FormTableMode.StandAlone;
			
			// The "save" and "cancel" buttons added in AddSkinForm.OnInit raise this event, and
			// OnClick tells them apart by command name.
			m_Addskin.Command += new CommandEventHandler(OnClick);
            

			if (Request.QueryString["ID"] == "0")
			{
				HelpId = "appliance_add_skin";
				m_Addskin.Title = _("MSGID_1EACE97"/*Add Skin*/);
			}
			else
			{
				HelpId = "appliance_edit_skin";
				m_Addskin.Title = _("MSGID_2FF5A020"/*Edit Skin*/);
			}

			html += m_Addskin;
			SetHtml(html);
		}


		private void OnClick(Object sender, CommandEventArgs e)
		{
			
			String strAction;
            
			switch (e.CommandName)
			{
				case "save":

					try
					{
						// When any validator fails, nothing is written and no redirect happens, so
						// the form is shown again.
						if (Page.IsValid == true)
						{

							strAction = "";
							m_Addskin.GetData();
							IProvEngineConn pec = Minonex.CP.ConnectionManager.CurrentProvEngine();
							if (Request.QueryString["ID"] == "0")
							{

								strAction = "add";
							
							}
							else
							{
								strAction = "edit";

							}
							// For an add the ID passed here is "0". UploadFiles replaces it with
							// the ID of the new record before it stores any file.
							m_Addskin.UploadFiles(strAction, Request.QueryString["ID"].ToString());
							
							// Reached only when UploadFiles returned without throwing, so the
							// record and its files are both in place.
							Response.Redirect("list.aspx");
						}

					}
					catch(StyleSheetNotSpecifiedException se)
					{
						// Each typed catch matches one distinct check inside UploadFiles, and each
						// shows that exception's own message as the page error.
						SetErrorMessage(se.Message);
					}
					catch(ZipNotSpecifiedException ze)
					{
						SetErrorMessage(ze.Message);
					}
					catch(SkinInvalidCSSFileException ie)
					{
						SetErrorMessage(ie.Message);
					}
					catch(SkinInvalidZipFileException iz)
					{
						SetErrorMessage(iz.Message);
					}
					catch(SkinInvalidZipContentsException ic)
					{
						SetErrorMessage(ic.Message);
					}
					catch(SkinWithSameNameException sse)
					{
						SetErrorMessage(sse.Message);
					}
					catch(SkinMissingImagesException sme)
					{
						SetErrorMessage(sme.Message);
					}
					catch(SkinMoreFilesException smfe)
					{
						SetErrorMessage(smfe.Message);
					}
					catch(SkinMissingIconsException smie)
					{
						SetErrorMessage(smie.Message);
					}
					catch(SkinMissingReqdFilesException smre)
					{
						SetErrorMessage(smre.Message);
					}
					catch(SkinAddnDirs sad)
					{
						SetErrorMessage(sad.Message);
					}
					catch(Exception ex)
					{
						// Any other failure gets a mode-specific lead sentence followed by the raw
						// exception text.
						if (Request.QueryString["ID"] == "0")
						{
							SetErrorMessage(_("MSGID_FAE0013"/*An error occured while uploading the files to the server.  */) + ex.Message);
						}
						else
						{
							SetErrorMessage(_("MSGID_2E3EF8F"/*An error occured while editing the skin.  */) + ex.Message);
						}
					}
								
					
					break;
				
				case "cancel":
					// Cancel leaves without reading or saving the form.
					Context.Response.Redirect("list.aspx");
					break;
			}
		}
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}

	/// <summary>
	/// Summary description for AddSkinForm.
	/// </summary>
	public class AddSkinForm : FormTable
	{

		/// <summary>
		/// Skin name field: required, with its length validated to between 1 and 256 characters.
		/// </summary>
		protected TextBoxRow txt;
		
		/// <summary>
		/// Index 0 is the stylesheet row and index 1 is the zip row. UploadFiles reads the posted
		/// files by these positions, so the order matters.
		/// </summary>
		protected InputFileRow[] RInputFileRow = new InputFileRow[2];

		protected override void OnInit(EventArgs e)
		{
			txt = new TextBoxRow("skinname", _("MSGID_175F4829"/*Skin Name*/), FormTableFlags.NotEmpty, true);
			txt.StringLenMax = 256;
			txt.StringLenMin = 1;
			txt.StringLenValidationRequired = true;
			Rows.Add(txt);

			// The row is given a ".css" filter, and UploadFiles also checks the file name's ending
			// itself before it accepts the file.
			RInputFileRow[0] = new InputFileRow("stylesheet", _("MSGID_233"/*Stylesheet*/), "",  new string[] {".css"});
			RInputFileRow[0].Required = true;
			Rows.Add(RInputFileRow[0]);
			
			RInputFileRow[1] = new InputFileRow("images",  _("MSGID_155E96BB"/*Images (Zip format)*/), "",  new string[] {".zip"});

			RInputFileRow[1].Required = true;
			Rows.Add(RInputFileRow[1]);
			
			AddButton("save", _("MSGID_284ADCF9"/*Save Changes*/), true);
			AddButton("cancel", _("MSGID_395"/*Cancel*/), false);
		}
		

		/// <summary>
		/// Looks the skin up by ID and fills in only its name. Both file fields are set empty, so
		/// an edit still needs both files again, because UploadFiles rejects an empty file name in
		/// either mode. If no skin matches, Rows[0] throws.
		/// </summary>
		public void LoadData(string pskinid)
		{
			IProvEngineConn pec = Minonex.CP.ConnectionManager.CurrentProvEngine();

            System.Collections.Hashtable dictHash = new System.Collections.Hashtable();
			DataTable dt = new DataTable();
			SearchObject so = new SearchObject();
			so.AddComparison("ID", pskinid);
			dt = pec.GetSkinsList(so);

			dictHash.Add("skinname", dt.Rows[0]["SkinName"].ToString());
			dictHash.Add("stylesheet", "");
			dictHash.Add("images","");
			SetFormProperties(dictHash);
		}

		/// <summary>
		/// The order of steps matters. Every check runs before anything is written, and the record
		/// is written before the files because the files are stored under the skin's ID. The
		/// finally block removes the temporary folder whatever the outcome.
		/// </summary>
		public void UploadFiles(String action,String pskinid)
		{
            try
            {
                IProvEngineConn pec = Minonex.CP.ConnectionManager.CurrentProvEngine();

                SkinsData sd = new SkinsData();
                DataTable dt = new DataTable();
                UploadFiles uf = new UploadFiles();

                System.Collections.IDictionary dict = GetData();
                SearchObject so = new SearchObject();

                // An edit keeps the stored OUID and SystemGenerated values of the existing row. An
                // add takes the OUID of the current login and sets SystemGenerated to 0.
                if (action == "edit")
                {
                    so.AddComparison("ID", pskinid);
                    dt = pec.GetSkinsList(so);
                    sd.ID = new SkinsKey(Int32.Parse(pskinid.ToString()));
                    sd.OUID = Int32.Parse(dt.Rows[0]["OUID"].ToString());
                    sd.SystemGenerated = Int32.Parse(dt.Rows[0]["SystemGenerated"].ToString());
                }
                else
                {
                    sd.OUID = pec.Login.OUID;
                    sd.SystemGenerated = 0;
                }
                sd.SkinName = dict["skinname"].ToString();

                InputFileRow irCSS = RInputFileRow[0];
                HttpPostedFile hpfCss = (HttpPostedFile)irCSS.DataItem;

                InputFileRow irZip = RInputFileRow[1];
                HttpPostedFile hpfZip = (HttpPostedFile)irZip.DataItem;

                // Empty names are checked before extensions. EndsWith is case-sensitive here, so a
                // stylesheet named "site.CSS" fails the next check and raises
                // SkinInvalidCSSFileException.
                if (hpfCss.FileName.Length == 0)
                {
                    throw new StyleSheetNotSpecifiedException("");
                }
                if (hpfZip.FileName.Length == 0)
                {
                    throw new ZipNotSpecifiedException("");
                }
                if (hpfCss.FileName.EndsWith(".css") == false)
                {
                    throw new SkinInvalidCSSFileException();
                }
                if (hpfZip.FileName.EndsWith(".zip") == false)
                {
                    throw new SkinInvalidZipFileException();
                }

                // The zip is written to a fixed path under the application folder so that its
                // contents can be inspected before any record exists.
                Directory.CreateDirectory(Minonex.CP.Lib.Globals.ExactApplicationPath + "/skintemp");

                hpfZip.SaveAs(Minonex.CP.Lib.Globals.ExactApplicationPath + "/skintemp/images.zip");

                SkinFilesValidator sv = new SkinFilesValidator();

                // A zip holding anything besides images stops the process here, before the skin
                // record is touched.
                if (sv.ZipContainsOnlyImages(Minonex.CP.Lib.Globals.ExactApplicationPath + "/skintemp/images.zip") == false)
                {
                    throw new SkinInvalidZipContentsException();
                }

                // When the name check fails, nothing is written and SkinWithSameNameException is
                // raised.
                if (pec.ValidateSkinName(sd))
                {
                    try
                    {
                        // The value returned by EditSkin becomes the folder key for the files; for
                        // an add, that is the only source of the new skin's ID.
                        pskinid = pec.EditSkin(sd, action).ToString();
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }

                    // For an edit the existing key is used instead, so the files replace those in
                    // the skin's current folder.
                    if (action == "edit")
                    {
                        pskinid = sd.ID.ID.ToString();
                    }
                    try
                    {
                        // The stylesheet is saved first and the image archive is extracted
                        // afterwards, both under the same skin ID.
                        uf.SaveFile(hpfCss, pskinid.ToString());
                        uf.ExtractArchive(Minonex.CP.Lib.Globals.ExactApplicationPath + "/skintemp/images.zip", pskinid.ToString());
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            // If the files fail to save on add, the new record and its folder are
                            // removed. On edit the record stays as updated. Either way the error
                            // is passed on.
                            if (action == "add")
                            {
                                pec.DeleteSkin(pskinid.ToString());
                                uf.DeleteDir(pskinid.ToString());
                            }
                            throw ex;
                        }
                        catch (Exception e)
                        {
                            throw e;
                        }

                    }
                }
                else
                {
                    throw new SkinWithSameNameException();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                try
                {
                    // Errors during cleanup are swallowed so that they cannot replace the result
                    // or exception of the upload itself.
                    Directory.Delete(Minonex.CP.Lib.Globals.ExactApplicationPath + "/skintemp", true);
                }
                catch (Exception)
                {
                }
            }
		}


		/// <summary>
		/// Returns the form values keyed by row name, such as "skinname".
		/// </summary>
		public System.Collections.IDictionary GetData()
		{
			System.Collections.IDictionary dict = GetFormProperties();
			return dict;
           
		}
		
	}
}
