/*
 * Base form for branding uploads: OnInit adds one file row per branding level and counts the rows
 * in nFileRows. The reseller row appears only for ISP users, or for operations users when
 * sub-resellers are enabled. UploadAllFiles checks each posted file for size and extension, reads
 * the accepted ones into byte arrays stored in vectors by row index, and builds the status text.
 * UploadBrandingFiles then hands vectors to the page. Derived forms replace OnInit with their own
 * rows but reuse this upload logic.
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


using CP = Minonex.CP;


namespace Minonex.CP.ispadmin.branding
{
	/// <summary>
	/// Summary description for BrandingForm.
	/// </summary>
	
	public class BrandingForm : FormTable
	{
		protected int nFileRows;
		private bool fileuploaded = false;
		private String StatusMessage;
		/// <summary>
		/// Holds up to four rows; nFileRows tells how many of the leading slots are filled, which
		/// is two or three as built here.
		/// </summary>
		protected InputFileRow[] RInputFileRow = new InputFileRow[4];

		protected bool EnableSubResellers;

		protected ArrayList vectors = null;

		/// <summary>
		/// Set by UploadAllFiles when a file is rejected or none was read, and never cleared here;
		/// pages read it after that call.
		/// </summary>
		public bool err;

		public BrandingForm(bool EnableSubResellers)
		{
			this.EnableSubResellers = EnableSubResellers;
		}


		protected override void OnInit(EventArgs e)
		{
			int i = 0;
			vectors = new ArrayList(4);
			Rows.Add(new SubtitleRow(_("MSGID_954")));

			// When shown, the reseller row is added first, so every later row sits one index
			// higher; pages reading vectors must apply the same test.
			if (Globals.IsISP ||
				(Globals.IsOperations && EnableSubResellers == true))
			{
				RInputFileRow[i] = new InputFileRow("resellercssfile",
					_("MSGID_810"),
					"Branding/ResellerCssFile",
					new string[1] { ".css" });
				Rows.Add(RInputFileRow[i++]);
			}

			RInputFileRow[i] = new InputFileRow("sitecssfile",
				_("MSGID_155"),
				"Branding/SiteCssFile",
				new string[1] { ".css"});
			Rows.Add(RInputFileRow[i++]);

			RInputFileRow[i] = new InputFileRow("usercssfile",
				_("MSGID_707"),
				"Branding/UserCssFile",
				new string[1] { ".css"});
			Rows.Add(RInputFileRow[i++]);

			nFileRows = i;
		}


		public ArrayList UploadBrandingFiles()
		{
			return vectors;
		}

		public string UploadAllFiles()
		{
			string sizeflagmsg = "";
			string filetypeflagmsg = "";
			string nonfiletypeflagmsg = "File(s)";

			// Each row inserts its result at index i; with no errors, vectors ends with one byte
			// array per row in row order, and an empty array marks a row with no usable file.
			for (int i = 0; i < nFileRows; i++)
			{
				InputFileRow iFile = (InputFileRow) RInputFileRow[i];
				HttpPostedFile postedfile = (HttpPostedFile)iFile.DataItem;
				if (postedfile != null && !postedfile.FileName.Equals(""))
				{
					// A zero-length file and a file over 47104 bytes, which the status text
					// reports as 46 KB, are both rejected with an empty array and set err.
					if (postedfile.ContentLength == 0)
					{
						filetypeflagmsg += (postedfile.FileName +"( NonExistent or Zero Byte )" + ",");
						byte[] filebytes = new byte[0];
						vectors.Insert(i, filebytes);
						err = true;
					}
					else if(postedfile.ContentLength > 47104)
					{
						sizeflagmsg += (postedfile.FileName + ",");
						byte[] filebytes = new byte[0];
						vectors.Insert(i, filebytes);
						err = true;
					}
					else
					{
						string getextn = "";

						if(iFile.Extensions != null)
						{
							if(postedfile.FileName.LastIndexOf(".") == -1)
							{
								filetypeflagmsg += (postedfile.FileName + "," );
								err = true;
								
							}
							else
							{
								// The extension runs from the last dot and is compared without
								// regard to case: "Site.CSS" gives ".CSS", which matches ".css".
								getextn = postedfile.FileName.Substring(postedfile.FileName.LastIndexOf("."));
								int j;
								for(j = 0; j < iFile.Extensions.Length; j++ )
								{
									if(getextn.ToLower().Equals(iFile.Extensions[j].ToLower()))
									{
										break;
									}
								}
								if(iFile.Extensions.Length == 0 || j >= iFile.Extensions.Length)
								{
									filetypeflagmsg += (postedfile.FileName + "," );
									err = true;
								}
							}
						}

						if(err != true)
						{
							if(iFile.FileName.Equals(""))
							{
								// Client path prefixes are cut at the last slash or backslash:
								// "C:\dir\site.css" becomes "site.css" before the extension is
								// appended.
								String[] splitters = new String[2]{"/","\\"};
								String[] thefilename = splitters;
								String rawFileName = postedfile.FileName;
								for (int j = 0; j < thefilename.Length; j++)
								{
									if (rawFileName.LastIndexOf(thefilename[j]) != -1)
									{
										rawFileName = rawFileName.Substring(rawFileName.LastIndexOf(thefilename[j]) + 1);
									}
								}
								vectors.Insert(i, UploadFiles(postedfile, rawFileName + getextn));
							}
							else
							{
								vectors.Insert(i, UploadFiles(postedfile, (iFile.FileName + getextn)));
							}
						}
					}
				}
				else
				{
					byte[] filebytes = new byte[0];
			
					vectors.Insert(i, filebytes);
				}

				if (err && postedfile != null)
				{
					nonfiletypeflagmsg += (" " + postedfile.FileName + ","); 
					byte[] filebytes = new byte[0];
			
					vectors.Insert(i, filebytes);
				}
				else if(err && !iFile.FileName.Equals(""))
				{
					nonfiletypeflagmsg += (" " + iFile.FileName + ","); 
					byte[] filebytes = new byte[0];
			
					vectors.Insert(i, filebytes);
				}

			}
		
			if (nonfiletypeflagmsg.EndsWith(","))
				nonfiletypeflagmsg = nonfiletypeflagmsg.Substring(0, nonfiletypeflagmsg.Length - 1);
			// With no rejected name and at least one file read, the status is "File(s) Uploaded
			// Successfully". A size or type rejection replaces or extends that text, and when
			// nothing was read the text ends with the no-files notice and err is set.
			if (nonfiletypeflagmsg.Equals("File(s)") && fileuploaded == true)
			{
				nonfiletypeflagmsg += " Uploaded Successfully";
				StatusMessage = nonfiletypeflagmsg;
			}

			if (!sizeflagmsg.Equals(""))
				StatusMessage = "File size is higher than allowed size for File(s) - (Max size - 46 KB) " + sizeflagmsg.Substring(0, sizeflagmsg.Length - 1) + " ";

			if (!filetypeflagmsg.Equals(""))
				StatusMessage = StatusMessage + " File(s) " + filetypeflagmsg.Substring(0, filetypeflagmsg.Length - 1) + " Improper File(s) ";

			if (!sizeflagmsg.Equals("") || !filetypeflagmsg.Equals("") || fileuploaded == false)
			{
				StatusMessage+=" No File(s) to be\tUploaded";
				err = true;
			}

			return StatusMessage;
		}

		private byte[] UploadFiles(HttpPostedFile file, String filename)
		{

			try
			{
				byte[] filebytes;
				if (file.ContentLength == 0)
				{
					filebytes = new byte[0];
				}
				else
				{
					// The whole posted length is allocated and read in one call; fileuploaded
					// records that at least one file produced bytes, which UploadAllFiles uses for
					// its status.
					filebytes = new byte[file.ContentLength];
					file.InputStream.Read(filebytes, 0, file.ContentLength);
					fileuploaded = true;
				}
				return filebytes;
			}

			catch (Exception)
			{
				// Any read failure is replaced by an InternalErrorException carrying a localized
				// message.
				throw new InternalErrorException(_("MSGID_4C5E52"));
			}
		}
	}
}
