/*
 * Html that displays the current Settings.
 */

using System;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Management;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using System.Diagnostics;
using System.IO;

using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.Lib;

namespace Minonex.CP.ispadmin.resellersettings
{
	/// <summary>
	/// Summary description for OverviewSettings.
	/// </summary>

	public class OverviewSettings : ISPAdminPage
	{
		/// <summary>
		/// Created in RenderForm. Page_Load and the command handler both use it.
		/// </summary>
		private SettingsForm settings;
		/// <summary>
		/// The settings fetched in RenderForm. It is null when that fetch failed.
		/// </summary>
		private Minonex.Lib.WVH.EDictionary config;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				// EnsureChildControls comes first so that settings exists before it is filled.
				// With no stored config, the form loads its own defaults.
				EnsureChildControls();

				if (config != null)
				{
					settings.LoadForm(config); 
				}
				else
				{
					settings.LoadForm();
				}
			}
		}

		public override void RenderForm()
		{
			Html main = new Html ();

			settings = new SettingsForm();
			settings.Title = _("MSGID_57");
			
			HelpId = "settings";

			settings.Command +=new CommandEventHandler(this.Form_Action_Handler);

			// Not to show ip address details, only to show all details of user
			settings.Mode = FormTableMode.UserView;

			// A failed fetch has already set an error message and leaves config null.
			config = GetSettings();

			main += settings;
			
			SetHtml (main);
		}


		/// <summary>
		/// "save" requires valid page input. Forms that carry MoveDeleteFiles go through the
		/// log-archive check first. Any exception from saving is reported here, and
		/// ArgumentException gets its own message, for example from an unknown encoding name.
		/// </summary>
		private void Form_Action_Handler(object sender, CommandEventArgs e)
		{
			switch(e.CommandName) 
			{
				case "save":
					
					if (!Page.IsValid)
						return;

					try
					{
						// This copy is only used to pick the path. UpdateSettings reads the form
						// again itself.
						EDictionary formData = new EDictionary (settings.GetFormProperties());
						if(formData.ContainsKey ("MoveDeleteFiles"))
						{
							SaveISPAdminData(formData);
						}
						else
						{							
							UpdateSettings ();
							Response.Redirect(@"..\default.aspx");
						}
					}
					catch(ArgumentException aex)
					{
						SetErrorMessage(_("MSGID_150F6D27"), aex); // Unable to update server settings
					}
					catch(Exception ex)
					{
						SetErrorMessage(_("MSGID_546"), ex); // Internal error
					}

					break;
				
				case "cancel":
					Response.Redirect(@"..\default.aspx");
					break;

				default:
					break;
			}
		}
		
		/// <summary>
		/// Any failure here is passed on to the caller, which reports it; an invalid archive path
		/// only shows the message set by the validator, and the page stays open.
		/// </summary>
		private void SaveISPAdminData(EDictionary data)
		{
			// When this check fails the validator has already set a message. Nothing is saved, and
			// there is no redirect.
			if(IsValidLogArchiveData(data) && IsValidAutoDownloadData(data))
			{
				UpdateSettings ();
				Response.Redirect("..\\default.aspx");
			}
		}
		
		/// <summary>
		/// Merges the stored skin values into the form data, checks the encoding name, and
		/// normalizes the archive options. It then saves the result with SetOUConfig, and only
		/// after that creates or deletes the scheduled tasks. Every failure is passed on to the
		/// caller.
		/// </summary>
		private void UpdateSettings ()
		{
			try
			{
				EDictionary currentSettings = new EDictionary(GetSettings ());
				EDictionary newSettings = new EDictionary (settings.GetFormProperties());
				// The stored skin values are copied in so that saving the form does not drop them.
				if(currentSettings.ContainsKey ("CurrentSkin"))
				{
					newSettings.Add ("CurrentSkin", currentSettings ["CurrentSkin"]);
				}
				
				if(currentSettings.ContainsKey ("DefaultSkin"))
				{
					newSettings.Add ("DefaultSkin", currentSettings ["DefaultSkin"]);
				}

				IProvEngineConn conn = ConnectionManager.CurrentProvEngine ();

				
				if(newSettings.ContainsKey("encodingType"))
				{
					//	will be used by the import panels. It should not take a lot of time
					string encoding= (string)newSettings["encodingType"];
					// GetEncoding throws on an unknown name, so a bad encoding stops the save
					// before anything is stored.
					Encoding.GetEncoding(encoding); // Validates if encoding is valid
				}
				
				if(newSettings.ContainsKey("MoveDeleteFiles"))
				{
					// With archiving off the mode is forced to DeleteFiles. In that mode the path
					// is cleared, so EnableArchive=false with "MoveFiles" and a path is saved as
					// "DeleteFiles" with an empty path.
					if(!(bool)newSettings["EnableArchive"])
					{
						newSettings["MoveDeleteFiles"] = "DeleteFiles";
					}	
					if(newSettings["MoveDeleteFiles"].ToString() == "DeleteFiles")
					{
						newSettings["LogFilePath"]="";
					}				
				}

				conn.SetOUConfig("Settings", "None", newSettings );

				if(newSettings.ContainsKey("EnableArchive"))
				{					
					if((bool)newSettings["EnableArchive"])
					{
						// The task is only scheduled when a rotation interval is present.
						if(newSettings["LogRotate"] != DBNull.Value)
						{
							RunLogRotate(newSettings["LogRotate"].ToString());
						}
					}
					else
					{
						DeleteLogRotate();
					}
				}

				if(newSettings.ContainsKey("EnableAutoDownload"))
				{					
					if((bool)newSettings["EnableAutoDownload"])
					{
						CreateDownloadSchedule(newSettings["DownloadSchedule"].ToString());
					}
					else
					{
						DeleteDownloadSchedule();
					}
				}
			}
			catch(ArgumentException ex)
			{
				throw ex;
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}
		
		private EDictionary GetSettings ()
		{
			EDictionary settings = null;
			try
			{ 
				IProvEngineConn conn = ConnectionManager.CurrentProvEngine ();
				settings = (EDictionary)conn.GetOUConfig("Settings", "None");
			}
			catch(Exception ex)
			{
				SetErrorMessage(_("MSGID_360"), ex); //Unable to get settings
			}

			return settings;
		}
		private bool isValidPath (string sitedatapath)
		{
			// Match.ToString() is the matched text. The pattern can match an empty string at the
			// start, so the first match always begins at index 0. The input is valid only if that
			// match covers all of it: "D:\\Logs" passes, while "D:\\Logs*" matches only "D:\\Logs"
			// and fails.
			string pattern = @"([a-zA-Z0-9-._#:\\\s])*";
			Match testmatch	=	Regex.Match(sitedatapath, pattern);			
			if(testmatch.ToString()	!=	sitedatapath)
			{
				return false;
			}			
			return true;
		}
		
		private bool isValidDrive(string sitedatapath)
		{
			try
			{
				// Uses the first two characters as the WMI device ID, so "D:\\Logs" queries "D:".
				// It returns true only for NTFS, and false on any error.
				ManagementObject drive = new ManagementObject("win32_logicaldisk.deviceid=\""+sitedatapath.Substring(0,2)+"\"");
				drive.Get();				
				string format = drive["FileSystem"].ToString(); 
				if(format == "NTFS")
				{
					return true;
				}
				return false;
			}
			catch
			{
				return false;
			}
		}		

		private bool IsValidLogArchiveData(EDictionary data)
		{
			try
			{				
				// DeleteFiles needs no path. When archiving is enabled, the path must be present
				// and must pass isValidPath. Any exception, such as a missing key or a failed
				// cast, returns false with no message.
				if(data["MoveDeleteFiles"].ToString() == "DeleteFiles")
				{
					return true;
				}
					
				if((bool)data["EnableArchive"])
				{ 
					if(data["LogFilePath"].ToString()!=DBNull.Value.ToString())
					{
						if(isValidPath(data["LogFilePath"].ToString()))
						{
							return true;
						}
						else
						{
							SetErrorMessage(_("Log File archive path contains invalid characters"));
							return false;
						}
					}
					else
					{
						SetErrorMessage(_("Please provide location to move log files"));
						return false;
					}
				}
				else
				{
					return true;
				}
			}
			catch(Exception)
			{
				return false;
			}
		}

		private bool IsValidAutoDownloadData(EDictionary data)
		{
			try
			{
				return true;
			}
			catch(Exception)
			{
				return false;
			}
		}
		
		private void GrantPermission(string sitedatapath)
		{
			// A path containing a double quote is skipped, because it would break the quoted
			// argument.
			if (sitedatapath != null && sitedatapath.IndexOf('"') >= 0)
				return;
			
			string fargs = "\""+sitedatapath+"\"" + " WVH_ANON_USERS_GROUP -grant RX CN";
			ExecuteCommand("setacl.exe",fargs);			
		}

		/// <summary>
		/// dur "0" to "3" selects hourly, daily, weekly or monthly runs of the LogArchive task
		/// under SYSTEM. The install path read from the registry is joined to the tool path with no
		/// separator added.
		/// </summary>
		private void RunLogRotate(string dur)
		{			
			string arg = "";
			string param = "";
			
			switch(dur)
			{	
				case "0":
					arg = "/Create /RU SYSTEM /SC HOURLY /F /TN LogArchive  /TR "; // PARAM_LOG_ARCHIVE_RUN_EVERY_HOUR
					break;
				case "1":
					arg = "/Create /RU SYSTEM /SC DAILY /F /st 13:30:00  /TN LogArchive /TR "; // PARAM_LOG_ARCHIVE_RUN_EVERY_DAY
					break;
				case "2":
					arg = "/Create /RU SYSTEM /SC WEEKLY /F /d MON /st 13:30:00 /TN LogArchive /TR "; // PARAM_LOG_ARCHIVE_RUN_EVERY_WEEK
					break;
				case "3":
					arg = "/Create /RU SYSTEM /SC MONTHLY /F /mo 1 /d 1 /st 13:30:00 /TN LogArchive /TR "; // PARAM_LOG_ARCHIVE_RUN_EVERY_MONTH
					break;
				default:
					break;
			}
			
			
			param = Minonex.Lib.Backend.RegistryManager.GetValue (Microsoft.Win32.Registry.LocalMachine, "SOFTWARE\\Minonex\\WEBppliance", "InstallPath");
			try
			{
				// If creating the task throws, the existing LogArchive task is deleted and
				// creation is tried once more. A second failure propagates out.
				Minonex.Lib.Backend.Util.Run("SCHTASKS.exe", arg + "\"\\\"" + param + "cp\\admin\\bin\\LogArchiveUtility.exe\"");
			}
			catch(Exception)
			{
				Minonex.Lib.Backend.Util.Run("SCHTASKS.exe"," /delete /TN LogArchive /f ");
				Minonex.Lib.Backend.Util.Run("SCHTASKS.exe", arg + "\"\\\"" +param + "cp\\admin\\bin\\LogArchiveUtility.exe\"");
			}
		}
		
		private void DeleteLogRotate()
		{
			try
			{
				// An error is ignored, for example when no such task exists.
				Minonex.Lib.Backend.Util.Run("SCHTASKS.exe", " /delete /TN LogArchive /f ");
			}
			catch(Exception)
			{
			}
		}
		
		/// <summary>
		/// Runs the command, waits for it to exit, and ignores any failure.
		/// </summary>
		private void ExecuteCommand(string Command,string args)
		{
			try 
			{
				Process myProcess = new Process();
				myProcess.StartInfo.FileName = Command;
				myProcess.StartInfo.UseShellExecute = false;
				myProcess.StartInfo.RedirectStandardOutput = true;
				myProcess.StartInfo.Arguments = args;
				myProcess.Start();
				myProcess.WaitForExit();
				myProcess.Close();
			} 
			catch 
			{
			}
		}

		/// <summary>
		/// dur "0" to "2" selects daily, weekly or monthly runs of the AutoDownload task at 02:00.
		/// On failure it recreates the task after deleting it, in the same way as RunLogRotate.
		/// </summary>
		private void CreateDownloadSchedule(string dur)
		{			
			string arg = "";
			string param = "";
			
			switch(dur)
			{	
				case "0":
					arg = "/Create /RU SYSTEM /SC DAILY /F /st 02:00:00  /TN AutoDownload /TR "; // PARAM_LOG_ARCHIVE_RUN_EVERY_DAY
					break;
				case "1":
					arg = "/Create /RU SYSTEM /SC WEEKLY /F /d MON /st 02:00:00 /TN AutoDownload /TR "; // PARAM_LOG_ARCHIVE_RUN_EVERY_WEEK
					break;
				case "2":
					arg = "/Create /RU SYSTEM /SC MONTHLY /F /mo 1 /d 1 /st 02:00:00 /TN AutoDownload /TR "; // PARAM_LOG_ARCHIVE_RUN_EVERY_MONTH
					break;
				default:
					break;
			}
			
			param = Minonex.Lib.Backend.RegistryManager.GetValue (Microsoft.Win32.Registry.LocalMachine, "SOFTWARE\\Minonex\\WEBppliance", "InstallPath");
			try
			{
				Minonex.Lib.Backend.Util.Run("SCHTASKS.exe", arg + "\"\\\"" + param + "cp\\admin\\bin\\AutoDownloader.exe\"");
			}
			catch(Exception)
			{
				Minonex.Lib.Backend.Util.Run("SCHTASKS.exe"," /delete /TN AutoDownload /f ");
				Minonex.Lib.Backend.Util.Run("SCHTASKS.exe", arg + "\"\\\"" +param + "cp\\admin\\bin\\AutoDownloader.exe\"");
			}
		}
		
		private void DeleteDownloadSchedule()
		{
			try
			{
				Minonex.Lib.Backend.Util.Run("SCHTASKS.exe", " /delete /TN AutoDownload /f ");
			}
			catch(Exception)
			{
			}
		}

		override protected void OnInit(EventArgs e)
		{
			// Page_Load is hooked before the base OnInit runs.
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{
			Load += new System.EventHandler(this.Page_Load);
		}
	}
}
