/*
 * Runs the admin page that adds or edits a skin. A query-string ID of "0" means add; any other
 * value names the skin to edit. RenderForm builds an AddSkinForm and subscribes OnClick to its
 * buttons. Page_Load then fills the form from the stored skin on first load, if the form exists.
 * On save, AddSkinForm.UploadFiles checks the stylesheet and zip, writes the skin record through
 * the provisioning engine and stores the files. The page then redirects to the skin list or shows
 * the error message.
 */
using System;
using System.Web.UI.WebControls;
using Minonex.WVH;
using Minonex.Lib.WVH;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.SkinUploadFiles;
using System.Collections;
using Minonex.CP.Lib;

namespace Minonex.CP.siteadmin.Skins
{
	/// <summary>
	/// Summary description for addskin.aspx.
	/// </summary>
	public class AddSkin : Minonex.CP.siteadmin.SiteAdminPage
	{
	
		/// <summary>
		/// Set by RenderForm and read by Page_Load and OnClick, so those only work after RenderForm
		/// has run; Page_Load checks it for null.
		/// </summary>
		AddSkinForm m_Addskin ;
		

		private void Page_Load(object sender, System.EventArgs e)
		{
			this.EnsureChildControls();	
			if(!IsPostBack)
			{
				
				// Only on the first request of an edit: the name row is filled from the stored
				// skin, and postbacks keep the user's input.
				if (m_Addskin!=null && Request.QueryString["ID"] != "0")
				{
					m_Addskin.LoadData(Request.QueryString["ID"].ToString());
				}								
			}
		}
	
		public override void RenderForm() 
		{	
			Minonex.Lib.UI.Html html = new Minonex.Lib.UI.Html();
			m_Addskin = new AddSkinForm();
			m_Addskin.Mode = Minonex.Lib.UI.FormTable.FormTableMode.EDIT;
			m_Addskin.Command += new CommandEventHandler(this.OnClick);
			
			// The same ID test picks the help topic and title here, the action in OnClick and the
			// error prefix in its catch-all.
			if(Request.QueryString["ID"] == "0")
			{
				this.HelpId = "appliance_add_skin";
				m_Addskin.Title = _("MSGID_1EACE97"); ;														
			}
			else
			{
				this.HelpId = "appliance_edit_skin";
				m_Addskin.Title = _("MSGID_2FF5A020"); ;														
			}	
			html += m_Addskin;
			this.SetHtml(html);			
		}

		private void OnClick(object sender, CommandEventArgs e)
		{
			switch(e.CommandName)
			{
				case "save":	
							try
							{								
								// When validators fail, nothing is saved and the page renders
								// again with its validation output.
								if(this.Page.IsValid)
									{											
										string action="";
										m_Addskin.GetData();
										IProvEngineConn c = Minonex.CP.ConnectionManager.CurrentProvEngine();
										if(Request.QueryString["ID"] == "0")
										{
											action = "add";
										}
										else
										{
											action = "edit";
										}

										// The action string ("add" or "edit") and the raw ID are
										// passed on; UploadFiles reads the posted files itself
										// from the form's rows.
										m_Addskin.UploadFiles(action,  Request.QueryString["ID"].ToString());							
										Response.Redirect("saskinlist.aspx");																		
									}	
																
							}
							catch(StyleSheetNotSpecifiedException ssne)
							{
								// Each skin-specific exception shows only its own message;
								// anything else falls through to the generic handler below.
								SetErrorMessage(ssne.Message);							
							}	
							catch(SkinInvalidCSSFileException sicsse )
							{
								SetErrorMessage(sicsse.Message);
							}
							catch(ZipNotSpecifiedException zne )
							{
								SetErrorMessage(zne.Message);
							}
							catch(SkinInvalidZipFileException sizfe)
							{
								SetErrorMessage(sizfe.Message);
							}
							catch(SkinInvalidZipContentsException sizce)
							{
								SetErrorMessage(sizce.Message);							
							}
							catch(SkinWithSameNameException swse)
							{
								SetErrorMessage(swse.Message);							
							}	
							catch(SkinMoreFilesException msfe)
							{
								SetErrorMessage(msfe.Message);							
							}
							catch(SkinMissingImagesException smie)
							{
								SetErrorMessage(smie.Message);							
							}
							catch(SkinMissingIconsException smie)
							{
								SetErrorMessage(smie.Message);							
							}
							catch(SkinMissingReqdFilesException smie)
							{
								SetErrorMessage(smie.Message);							
							}
							catch(SkinAddnDirs sad)
							{
								SetErrorMessage(sad.Message);							
							}
							catch(System.Exception ex)
							{																									
								// Unexpected errors get a prefix chosen by add or edit mode,
								// followed by the exception text.
								string str = "";
								if(Request.QueryString["ID"] == "0")
								{
									str = _("MSGID_FAE0013") + ex.Message ;
								}
								else
								{
									str = _("MSGID_2E3EF8F") + ex.Message ;
								}		
								SetErrorMessage(str);							
							}
							
							break;

				case "cancel":
							this.Context.Response.Redirect("saskinlist.aspx");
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}

	#region class AddSkinForm
	/// <summary>
	/// Form with a required skin name and two required file rows, a .css stylesheet and a .zip of
	/// images, plus save and cancel buttons.
	/// </summary>
	public class AddSkinForm : Minonex.Lib.UI.FormTable.FormTable
	{
		/// <summary>
		/// Index 0 holds the stylesheet row and index 1 the images row; UploadFiles reads the
		/// posted files by these positions.
		/// </summary>
		protected InputFileRow[] RInputFileRow = new InputFileRow[2];
		protected TextBoxRow txt;

		protected override void OnInit(EventArgs e) 
		{	
			txt = new TextBoxRow("skinname", _("MSGID_175F4829"), FormTableFlags.REQUIRED, true);			
			// Names must be 1 to 256 characters long.
			txt.StringLenMax = 256;
			txt.StringLenMin = 1;
			txt.StringLenValidationRequired = true;
			this.Rows.Add(txt);

			RInputFileRow[0] = new InputFileRow("stylesheet", _("MSGID_233"),"",new string[] {".css"});			
			RInputFileRow[0].Required = true;
			this.Rows.Add(RInputFileRow[0]);
			
			RInputFileRow[1] = new InputFileRow("images", _("MSGID_155E96BB"),"",new string[] {".zip"});						
			RInputFileRow[1].Required = true;
			this.Rows.Add(RInputFileRow[1]);
			
			// The command names "save" and "cancel" must match the cases in AddSkin.OnClick.
			this.AddButton("save", _("MSGID_284ADCF9"), true);
			this.AddButton("cancel", _("MSGID_395"), false);
		}	

		/// <summary>
		/// Looks up the skin by ID and fills only its name; both file rows are set blank, so an
		/// edit must upload both files again. If no row matches, Rows[0] throws.
		/// </summary>
		public void LoadData(string pskinid)
		{
			IProvEngineConn ipconn = Minonex.CP.ConnectionManager.CurrentProvEngine();
			System.Data.DataTable dt = new System.Data.DataTable();
			Hashtable data = new Hashtable();
			SearchObject so = new SearchObject();
			so.AddComparison("ID", pskinid);			
			dt = ((IProvEngine)ipconn).GetSkinsList(so);
			data.Add("skinname",dt.Rows[0]["SkinName"].ToString());
			data.Add("stylesheet","");
			data.Add("images","");
			this.SetFormProperties(data);					
		}

		/// <summary>
		/// Runs in this order: read the form, check the files, stage the zip in skintemp, check the
		/// zip holds only images, check the name, write the record, then save the files under the
		/// skin's ID.
		/// </summary>
		public void UploadFiles(string action,string pskinid)
		{
			try
			{				
				//Upload Files -  First extracts the images into temporary directory
				//after successful uploading of objects,it is moved to permanent directory.				
				
				//save data in the database
					IProvEngineConn ipconn = Minonex.CP.ConnectionManager.CurrentProvEngine();
					SkinsData skinsData = new SkinsData();
					System.Data.DataTable dtSkin = new System.Data.DataTable();
					Minonex.CP.SkinUploadFiles.UploadFiles obj = new Minonex.CP.SkinUploadFiles.UploadFiles();					
					IDictionary data = this.GetData();
					SearchObject so = new SearchObject();


					// An edit keeps the stored OUID and SystemGenerated values; an add takes the
					// OUID of the logged-in user and SystemGenerated 0.
					if(action == "edit")
					{
						so.AddComparison ("ID",pskinid);
						dtSkin = ((IProvEngine)ipconn).GetSkinsList(so);						
						skinsData.ID = new SkinsKey(int.Parse(pskinid.ToString()));						
						skinsData.OUID = int.Parse(dtSkin.Rows[0]["OUID"].ToString());
						skinsData.SystemGenerated = int.Parse(dtSkin.Rows[0]["SystemGenerated"].ToString());
					}
					else
					{
						skinsData.OUID = ((ILogin)ipconn).Login.OUID;
						skinsData.SystemGenerated = 0;
					}
					skinsData.SkinName = data["skinname"].ToString();
					
					InputFileRow upfile = RInputFileRow[0];
					System.Web.HttpPostedFile csstheme = (System.Web.HttpPostedFile)upfile.DataItem;
					
					upfile = RInputFileRow[1];
					System.Web.HttpPostedFile skinImages = (System.Web.HttpPostedFile)upfile.DataItem;
					
					//Checking files uploaded exists
					//an exception will be thrown if the stylesheet file wasn't found
					if(csstheme.FileName.Length == 0)
					{
						throw new StyleSheetNotSpecifiedException("");						
						}
					if(skinImages.FileName.Length == 0)
					{
						throw new ZipNotSpecifiedException("");						
					}			
					if(!csstheme.FileName.EndsWith(".css"))
					{
						throw new SkinInvalidCSSFileException();
					}
					if(!skinImages.FileName.EndsWith(".zip"))
					{
						throw new SkinInvalidZipFileException();
					}
					// The zip is staged at a fixed path, skintemp/images.zip under the application
					// path, which the finally block removes.
					System.IO.Directory.CreateDirectory(Minonex.CP.Lib.Globals.ExactApplicationPath + "/" + "skintemp");
					skinImages.SaveAs(Minonex.CP.Lib.Globals.ExactApplicationPath + "/" + "skintemp" + "/" + "images.zip");

					Minonex.Lib.WVH.SkinFilesValidator obj1 = new Minonex.Lib.WVH.SkinFilesValidator();
					// The zip is checked before any database write, so a bad archive leaves no
					// skin record behind.
					if (!obj1.ZipContainsOnlyImages(Minonex.CP.Lib.Globals.ExactApplicationPath + "/" + "skintemp" + "/" + "images.zip"))
					{
						throw new SkinInvalidZipContentsException();
					}
					// For an add, EditSkin's return value becomes the new skin ID used for the
					// file paths; for an edit, the ID is reset from skinsData.
					if( ((IProvEngine)ipconn).ValidateSkinName(skinsData))
					{
						 try
						 {
							pskinid = ((IProvEngine)ipconn).EditSkin(skinsData,action).ToString();
						 }
						 catch(System.Exception ex)
						{
							throw ex;
						}
						if(action=="edit")
							pskinid = skinsData.ID.ID.ToString();
					}
					else
					{
						throw new SkinWithSameNameException();
					}
					
					// If saving the stylesheet or extracting the archive fails during an add, the
					// new record and its directory are deleted before the error is rethrown. An
					// edit keeps its record.
					try
					{	
						obj.SaveFile(csstheme,pskinid.ToString());
						obj.ExtractArchive(Minonex.CP.Lib.Globals.ExactApplicationPath + "/" + "skintemp" + "/" + "images.zip",pskinid.ToString());		
					}
					catch(System.Exception ex1)
					{
						try 
						{
							if(action == "add")
							{
								((IProvEngine)ipconn).DeleteSkin(pskinid.ToString());
								obj.DeleteDir(pskinid.ToString());
							}
							throw ex1;
						}
						catch(System.Exception ex2)
						{
							throw ex2;
						}
					}
			}
			catch(System.Exception ex)
			{
				throw ex;
			}
			finally
			{
				// Runs on success and failure alike and deletes skintemp with everything in it;
				// any error from the delete is ignored.
				try
				{
					System.IO.Directory.Delete(Minonex.CP.Lib.Globals.ExactApplicationPath + "/" + "skintemp",true);
				}
				catch{}
			}

		}
		/// <summary>
		/// Returns the form's values keyed by row name, for example "skinname".
		/// </summary>
		public IDictionary GetData()
		{
			IDictionary data = this.GetFormProperties();
			return data;
		}
	}
	#endregion
}
