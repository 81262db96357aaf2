/*
 * Stores and removes skin stylesheets under the application's common/css/styles folder, with one
 * subdirectory per skin. SaveFile reads an uploaded file into memory through WriteToFile and
 * WriteByteArrayToFile and writes it as that skin's styles.css. ExtractArchive runs the external
 * unzip tool into the skin folder, and DeleteDir removes the folder recursively. Each entry point
 * first passes the skin name to CheckSkinDirectory, which throws when the name resolves outside
 * the styles folder. Failures surface as exceptions carrying localized text.
 */
using System;
using System.IO;
using System.Web;

using Minonex.Lib;
using Minonex.Lib.WVH;
using Minonex.Lib.UI;
using Minonex.Lib.UI.I18N;
using Minonex.WVH;
using Minonex.CP;
using Minonex.CP.Lib;

using System.Drawing.Imaging;

namespace Minonex.CP.SkinUploadFiles
{
	public class UploadFiles
	{
		public UploadFiles()
		{
		}

		public void SaveFile(System.Web.HttpPostedFile filename, string directoryname)
		{
			string FileSave = null;
			string strErr = null;
			try
			{
				string FileExt = Path.GetExtension(filename.FileName);
				// The name is checked before the folder is created, so a rejected name never
				// creates a directory.
				CheckSkinDirectory(directoryname);
				if (! (Directory.Exists(Globals.ExactApplicationPath  + "/common/css/styles/" +directoryname)))
				{
					Directory.CreateDirectory(Globals.ExactApplicationPath  + "/common/css/styles/" +directoryname);
				}
				// The uploaded file's name plays no part in the target path: every upload replaces
				// the skin's styles.css.
				FileSave = Globals.ExactApplicationPath  + "/common/css/styles/"+directoryname+"/styles.css";
					
				try
				{
					int intRet;
					// WriteToFile returns -1 for an empty upload and 0 after a write; write errors
					// arrive as exceptions.
					intRet = WriteToFile(FileSave,filename );
					if (intRet == (-1))
					{
						strErr = _("MSGID_WVH_DC673F3");						
						throw new Exception(strErr);
					}
					else if (intRet == (-2))
					{
						strErr = String.Format(_("MSGID_WVH_3859B894"));						
						throw new Exception(strErr);
					}
				}
				catch (Exception ex)
				{
					// Every failure in the write, including the -1 error thrown just above, is
					// rethrown with this localized prefix, and the outer catch prepends it once
					// more to whatever message arrives.
					strErr = _("MSGID_WVH_31E9BEE");
					throw new Exception(strErr + ex.Message);
				}
							
			}
			catch (Exception ex)
			{
				strErr = _("MSGID_WVH_31E9BEE") + ex.Message ;
				throw new Exception(strErr);
			}
		}

		public void DeleteDir(string sdir)
		{
			try
			{
				CheckSkinDirectory(sdir);
				if (Directory.Exists(Globals.ExactApplicationPath  + "/common/css/styles/" + sdir))
				{
					// Passing true deletes the skin folder together with all its files and
					// subfolders.
					Directory.Delete(Globals.ExactApplicationPath  + "/common/css/styles/" + sdir , true);
				}
			}
			catch (Exception ex)
			{
				throw new Exception(ex.Message);
			}
		}
		
		public static string _(string str)
		{
			// Looks up the localized text for a message id through GlobalStrings.
			return GlobalStrings.GetString(str);
		}

		private static void CheckSkinDirectory(string name)
		{
			// baseDir keeps its trailing separator, so ../stylesX resolves to .../css/stylesX and
			// fails the prefix test, and ../x resolves to .../css/x and fails as well; case is
			// ignored in the comparison.
			string baseDir = Path.GetFullPath(Globals.ExactApplicationPath  + "/common/css/styles/");
			string dir = Path.GetFullPath(baseDir + name);
			if (!dir.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
			{
				throw new Exception("Invalid skin name.");
			}
		}

		private int WriteToFile(string fName,System.Web.HttpPostedFile postedFile)
		{
			byte [] file;
			try 
			{ 
				file = new byte[postedFile.ContentLength];
			} 
			catch (Exception) 
			{ 
				throw new Exception(_("MSGID_WVH_693D4CA"));
			}
			   
			// A zero-length upload returns -1 without writing, which leaves any existing
			// styles.css in place.
			if(postedFile.ContentLength <= 0) 
			{   
				return -1;
			}
			postedFile.InputStream.Read(file,0,postedFile.ContentLength);
			WriteByteArrayToFile(fName,file);
			
			return 0;
		}


		public void WriteByteArrayToFile(string filePath, byte[] content)
		{
			try
			{
				FileStream objFileStrm = null;
				 
				// An existing file is truncated and overwritten through Create; otherwise the code
				// uses CreateNew, which throws if the file has appeared in the meantime.
				if(File.Exists(filePath))
				{
					objFileStrm = new FileStream(filePath, System.IO.FileMode.Create);
				}
				else
				{
					objFileStrm = new FileStream(filePath, System.IO.FileMode.CreateNew ); 
				}
				BinaryWriter objBinWriter = new BinaryWriter(objFileStrm);
				objBinWriter.Seek(0,System.IO.SeekOrigin.Begin);

				objBinWriter.Write(content);

				// Closing the writer flushes the bytes and closes the underlying FileStream.
				objBinWriter.Close();
				
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		public void ExtractArchive(string filename, string strSkinName)
		{
			//   unzip -o -qq <path>/<filename>.zip -d <destination path>
			try
			{
				string FileExt = Path.GetExtension(filename);
				// The comparison is ordinal, so only a lowercase .zip extension passes and '.ZIP'
				// is rejected.
				if (FileExt.Equals(".zip") == false)
				{
					throw new Exception(String.Format(_("MSGID_1011"), filename, ".zip"));
				}

				// Both values are wrapped in double quotes on the unzip command line, so a quote
				// inside either one would change how the arguments are split.
				if (filename.IndexOf('"') >= 0 || (strSkinName != null && strSkinName.IndexOf('"') >= 0))
				{
					throw new Exception("Invalid archive or skin name.");
				}

				CheckSkinDirectory(strSkinName);

				string destinationpath = Globals.ExactApplicationPath  + "/common/css/styles/"+strSkinName;

				// -o overwrites existing files without prompting and -qq suppresses output; for
				// a.zip and skin blue the arguments read -o -qq "a.zip" -d
				// ".../common/css/styles/blue".
				string unzip_arguments = String.Format(" -o -qq \"{0}\" -d \"{1}\"", filename, destinationpath);
				Minonex.Lib.Backend.Util.Run("unzip", unzip_arguments, 0);
			}
			catch (Exception ex)
			{
				string msg = String.Format(
					"Failed to unpack archive: '{0}': {1}", 
					filename, 
					ex.Message
					);
				// The original exception is kept as InnerException, and the message names the
				// archive.
				throw new Exception (msg, ex);
			}
		}
	}

}
