/*
 * Moves or deletes the log files of each hosted site in one run. Main first checks that no other
 * copy of the process is running, then ArchiveFiles reads one global settings record and a site
 * list from the local configuration database and walks each site's LogFiles folder. Depending on
 * the global settings, RemoveFiles deletes the files in place, or MoveFiles and CopyFile move them
 * into a timestamped folder per site, after which DeleteArchivedFolders prunes old folders.
 * FileCount and LogFileSize are instance fields set for each site before those helpers run and
 * reset after it. All progress and errors go through WriteToLogFile into one log file per run.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.IO;
using Minonex.Lib.WVH;
using System.Diagnostics;
using Minonex.Lib.Backend;
using Microsoft.Win32;
using System.Collections;


namespace LogArchiveUtility
{
    class LogArchive
    {
        /// <summary>
        /// Values for Action, chosen from the global MoveDeleteFiles setting; NO_ACTION makes the
        /// run skip every site.
        /// </summary>
        private const int DELETE_FILES = 1;
        private const int MOVE_FILES = 2;
        private const int NO_ACTION = 0;

        /// <summary>
        /// Appended to each site's homedir to form the folder that is cleaned or moved.
        /// </summary>
        private string LOGFILESDIR = @"\LogFiles";
        private int Action = NO_ACTION;
        /// <summary>
        /// Number of archive folders to keep per site; zero turns off pruning in
        /// DeleteArchivedFolders.
        /// </summary>
        private int FileCount = 0;
        private bool ISPEnableArchive = true;
        /// <summary>
        /// Minimum size in bytes a file must reach before it is deleted or moved; with 0 every file
        /// qualifies, since any length is at least 0.
        /// </summary>
        private long LogFileSize = 0;
        private SqlConnection dbConn;
        private string ErrorLogPath = "";
        /// <summary>
        /// Set once per run, so every entry of the run goes to the same Err file.
        /// </summary>
        private string ErrorLogTime = "";

        [STAThread]
        static void Main(string[] args)
        {
            // The check runs on a throwaway instance and the work runs on a fresh one; the
            // instances share no state.
            if (!(new LogArchive().IsProcessRunning()))
                (new LogArchive()).ArchiveFiles();
        }

        private void ArchiveFiles()
        {
            try
            {
                EDictionary ISPConfig = null;
                bool enableArchive = false;
                string archivePath = "";
                string sourcePath = "";


                // The error log's place and name come first, so that a failure to reach the
                // database is written under InstallPath too.
                ErrorLogPath = RegistryManager.GetValue(Registry.LocalMachine, "SOFTWARE\\Minonex\\WEBppliance", "InstallPath");
                // The pattern gives month abbreviation, day, year, hours, minutes and seconds
                // joined by dashes and an underscore, so the name has no colons and is usable as a
                // file name.
                ErrorLogTime = DateTime.Now.ToString("MMM-dd-yyyy_HH-mm-ss").Replace("/", "-").Replace(":", "-").Replace(" ", "_");

                // Integrated Windows authentication against the local server; with pooling off,
                // Close below really ends the connection.
                string connString = "Initial Catalog=Minonex_WVH_Configuration;Data Source=(local);Trusted_Connection=Yes;Pooling=false";
                Action = NO_ACTION;
                dbConn = new SqlConnection(connString);
                dbConn.Open();
                // The settings text is read into an EDictionary and queried by key below; both
                // queries need the connection open, so they come before Close.
                ISPConfig = new EDictionary((string)GetISPConfigData());
                DataSet siteinfo = GetSiteInfo();
                dbConn.Close();

                // A missing EnableArchive key counts as disabled.
                if (ISPConfig.ContainsKey("EnableArchive"))
                    if ((bool)ISPConfig["EnableArchive"])
                        ISPEnableArchive = true;
                    else
                        ISPEnableArchive = false;
                else
                    ISPEnableArchive = false;

                // Any value other than "DeleteFiles" selects moving, and only then is the
                // LogFilePath destination read.
                if (ISPConfig.ContainsKey("MoveDeleteFiles"))
                    if (ISPConfig["MoveDeleteFiles"].ToString() == "DeleteFiles")
                        Action = DELETE_FILES;
                    else
                    {
                        Action = MOVE_FILES;
                        archivePath = ISPConfig["LogFilePath"].ToString();
                    }
                else
                    Action = NO_ACTION;


                // With no action, archiving disabled globally, or no site rows, no site is
                // touched.
                if (Action != NO_ACTION && ISPEnableArchive && siteinfo.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in siteinfo.Tables[0].Rows) 
                    {
                        // The site's home directory comes from the VirtualService config column;
                        // the row's "Config" and "data" lookups match the selected columns
                        // regardless of case.
                        EDictionary siteConfig = new EDictionary(dr["Config"].ToString());                     
                        sourcePath = siteConfig["homedir"].ToString(); 
                        sourcePath += LOGFILESDIR;

                        // The same variable is reused for the site's own settings from
                        // OUConfig.Data.
                        siteConfig = new EDictionary(dr["data"].ToString());

                        if (siteConfig.ContainsKey("archiveLog"))
                            enableArchive = bool.Parse(siteConfig["archiveLog"].ToString());
                        // An empty FileCount means 0, which disables pruning for this site.
                        if (siteConfig.ContainsKey("FileCount"))
                            if (siteConfig["FileCount"].ToString() != "")
                                FileCount = int.Parse(siteConfig["FileCount"].ToString());
                            else
                                FileCount = 0;
                        // LogFileSize is stored in megabytes and converted to bytes; a missing or
                        // empty value means 0, so every file qualifies.
                        if (siteConfig.ContainsKey("LogFileSize"))
                            if (siteConfig["LogFileSize"].ToString() == "")
                                LogFileSize = 0;
                            else
                                LogFileSize = GetLogFileSizeInBytes(long.Parse(siteConfig["LogFileSize"].ToString()));
                        else
                            LogFileSize = 0;

                        string sitename = dr["Name"].ToString();

                        if (enableArchive && Directory.Exists(sourcePath)) 
                        {
                            if (Action == MOVE_FILES)
                            {
                                WriteToLogFile("Attempting move log files for the site " + sitename, "");
                                // Moving happens only when LogFiles has at least one subdirectory;
                                // with none, nothing is moved for this site.
                                if (Directory.GetDirectories(sourcePath).Length > 0)
                                {
                                    // A new folder name per site, taken at move time, so each run
                                    // makes a separate archive folder under archivePath\sitename.
                                    String archiveFolder = DateTime.Now.ToString("MMM-dd-yyyy_HH-mm-ss").Replace("/", "-").Replace(":", "-").Replace(" ", "_");

                                    // Avoids a doubled separator when LogFilePath already ends
                                    // with a backslash.
                                    if (archivePath.EndsWith("\\"))
                                        MoveFiles(sourcePath, archivePath + sitename + "\\" + archiveFolder);
                                    else
                                        MoveFiles(sourcePath, archivePath + "\\" + sitename + "\\" + archiveFolder);
                                }
                            }
                            else
                            {
                                WriteToLogFile("Attempting delete log files for the site " + sitename, "");
                                RemoveFiles(sourcePath);
                            }

                            // This runs after the move action only. It prunes only
                            // when FileCount is above zero.
                            if (Action == MOVE_FILES)
                                DeleteArchivedFolders(archivePath + "\\" + sitename);                           
                        }
                        // Reset so the next site, whose settings may lack these keys, does not
                        // inherit this site's values.
                        enableArchive = false;                                 
                        FileCount = 0;
                        LogFileSize = 0;
                    }
                }

            }
            catch (Exception e)
            {
                // Any exception here, for example from the database, ends the whole run after
                // being logged.
                WriteToLogFile("Archive Files :" , e.Message);
            }
        }

        /// <summary>
        /// Counts processes with the current process name; more than one means another copy is
        /// already running.
        /// </summary>
        private bool IsProcessRunning()
        {          
            try
            {               
                string pname = Process.GetCurrentProcess().ProcessName;                
                Process[] procList = Process.GetProcessesByName(pname);
                if (procList.Length > 1)
                    return true;

                return false;
            }
            catch (Exception)
            {
                // If the process list cannot be read, the run goes ahead as if no other copy were
                // running.
                return false;
            }
        }

        /// <summary>
        /// Converts megabytes to bytes, e.g. 5 becomes 5 * 1024 * 1024 = 5242880; zero or negative
        /// values come back unchanged.
        /// </summary>
        private long GetLogFileSizeInBytes(long size)
        {            
            try
            {
                if (size > 0)
                    return size * 1024 * 1024;
                else
                    return size;
            }
            catch (Exception)
            {
                return size;
            }            
        }

        /// <summary>
        /// Deletes files depth first through all subdirectories; the directories themselves are
        /// kept.
        /// </summary>
        private void RemoveFiles(string sourcePath)
        {
            try
            {
                string[] directories = Directory.GetDirectories(sourcePath); 
                foreach (string subdir in directories)
                    RemoveFiles(subdir);

                string[] files = Directory.GetFiles(sourcePath);
                foreach (string filename in files)
                {
                    try
                    {

                        // Files smaller than LogFileSize are left in place.
                        if ((new FileInfo(filename)).Length >= LogFileSize)
                        {
                            File.Delete(filename);
                            WriteToLogFile("Deleting File : " + filename, "");
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure on one file is logged and the loop goes on with the next file.
                        WriteToLogFile("RemoveFiles() " +filename, e.Message);
                    }
                }
            }
            catch (Exception e)
            {
                WriteToLogFile("RemoveFiles()", e.Message);
            }
        }

        /// <summary>
        /// Mirrors the source tree under destination; destination folders are created only when
        /// CopyFile moves a file into them, so empty source folders are not recreated.
        /// </summary>
        private void MoveFiles(string source, string destination)
        {
            try
            {             
                string[] directories = Directory.GetDirectories(source);                
                string childDirectory = "";
                int pos;               
                foreach (string subdir in directories)
                {
                    // The substring after the last separator is the child name, which mirrors
                    // the source subdirectory under the destination.
                    pos  = subdir.LastIndexOf(Path.DirectorySeparatorChar);
                    childDirectory = Path.Combine(destination, subdir.Substring(pos + 1));
                    MoveFiles(subdir, childDirectory);
                }

                string[] files = Directory.GetFiles(source);
                foreach (string filename in files)
                {
                    try
                    {
                        // Each file is handled separately, so one failure does not stop the rest.
                        CopyFile(filename, destination);                        
                    }
                    catch (Exception e)
                    {
                        WriteToLogFile("MoveFiles()" + filename, e.Message);
                    }                                                           
                }
            }
            catch (Exception e)
            {
                WriteToLogFile("MoveFiles()", e.Message);
            }
        }

        /// <summary>
        /// Moves one file by copying it and then deleting the source, so a failed copy leaves the
        /// original in place.
        /// </summary>
        private void CopyFile(string source, string destination)
        {
            try
            {
                // Skips files below LogFileSize and files another handle still holds open.
                if ((new FileInfo(source)).Length >= LogFileSize && !IsFileInUse(source))
                {
                    if (!Directory.Exists(destination))
                        Directory.CreateDirectory(destination);

                    // File.Copy does not overwrite, so a file of the same name already in
                    // destination throws; the error is logged and the source is kept.
                    File.Copy(source, destination + "\\" + Path.GetFileName(source));
                    WriteToLogFile("Moving Files : " + source + " To " + destination, "");
                    File.Delete(source);
                }
            }
            catch (Exception e)
            {
                WriteToLogFile("CopyFile() :", e.Message);
            } 
        }

        /// <summary>
        /// Tries to open the file with no sharing; an IOException means another handle has it open.
        /// </summary>
        private bool IsFileInUse(string filename)
        {
            try
            {
                // A missing file counts as not in use.
                if (!File.Exists(filename))
                    return false;

                using (FileStream stream = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    return false;
                }
              
            }
            catch (IOException)
            {             
                // Only IOException is caught here; other errors, such as denied access, go up to
                // CopyFile's handler.
                return true;
            }
        }

        /// <summary>
        /// Writes a timestamp line, then source, then ErrMsg, each on its own line, under
        /// InstallPath\Logs\LogArchiveErr.
        /// </summary>
        private void WriteToLogFile(string source, string ErrMsg)
        {
            try
            {

                StreamWriter streamW;
                // A null InstallPath becomes an empty string, giving a path relative to the
                // current directory.
                string errLogPath = Path.Combine(ErrorLogPath ?? "", "Logs", "LogArchiveErr");
                if(!Directory.Exists(errLogPath))
                    Directory.CreateDirectory(errLogPath);

                string ErrFile = Path.Combine(errLogPath, "Err" + ErrorLogTime);
                FileInfo fi1 = new FileInfo(ErrFile);
                if (fi1.Exists)
                {
                    // Appends when the run's file already exists, otherwise creates it.
                    streamW = fi1.AppendText();
                }
                else
                {
                    streamW = fi1.CreateText();
                }
                streamW.WriteLine(DateTime.Now.ToString() + streamW.NewLine + source + streamW.NewLine + ErrMsg);
                streamW.Close();
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Keeps only the newest FileCount archive folders of a site, e.g. FileCount 3 with 5
        /// folders deletes the 2 oldest.
        /// </summary>
        private void DeleteArchivedFolders(string dirPath)
        {
            try
            {
                // Does nothing when pruning is turned off or the site has no archive folder yet.
                if (Directory.Exists(dirPath) && FileCount > 0)
                {
                    DirectoryInfo di = new DirectoryInfo(dirPath);

                    DirectoryInfo[] dirInfo = di.GetDirectories();
                    if (dirInfo.Length > FileCount)
                    {
                        // Sorted by creation time, oldest first; two folders with the same
                        // creation time make Add throw, which is logged and stops the pruning for
                        // this site.
                        SortedList dirList = new SortedList();
                        foreach (DirectoryInfo dirinfo in dirInfo)
                        {
                            dirList.Add(dirinfo.CreationTime, dirinfo);
                        }

                        // Walks only the first Count minus FileCount entries, which are the
                        // oldest.
                        for (int i = 0; i < (dirList.Count - FileCount); i++)
                        {
                            DirectoryInfo deletedirinfo = (DirectoryInfo)dirList.GetByIndex(i);
                            WriteToLogFile("Deleting old Archive folders : " + deletedirinfo.ToString(), "");
                            // Deletes the folder with all its contents.
                            deletedirinfo.Delete(true);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WriteToLogFile("DeleteArchivedFolder () ", e.Message);
            }
        }

        /// <summary>
        /// Reads the single global settings record and returns its Data value, or the string "0"
        /// after logging a query error.
        /// </summary>
        public object GetISPConfigData()
        {
            EDictionary OUInfo = new EDictionary();
            try
            {
                string sql = "select Data from ouconfig where Name = 'Settings' and Category = 'None' and OUID = 1";
                SqlCommand cmd = new SqlCommand(sql, dbConn);
                return (object) cmd.ExecuteScalar();
            }
            catch (Exception e)
            {
                WriteToLogFile("GetISPConfigData()",e.Message);
                return "0";
            }
        }

        /// <summary>
        /// Returns one row per joined OU, OUConfig and VirtualService record, giving the site name,
        /// the site settings in Data and the home directory in config.
        /// </summary>
        public DataSet GetSiteInfo()
        {
            try
            {
                string sqlGetSites = "SELECT dbo.OU.OUID, dbo.OU.Type, dbo.OU.Name, dbo.OU.DisplayName, dbo.OUConfig.Data, dbo.VirtualService.config ";
                sqlGetSites += " FROM dbo.OU INNER JOIN dbo.OUConfig ON dbo.OU.OUID = dbo.OUConfig.OUID INNER JOIN ";
                sqlGetSites += " dbo.VirtualService ON dbo.OU.OUID = dbo.VirtualService.OUID ";
                SqlDataAdapter sqlAdap = new SqlDataAdapter(sqlGetSites, dbConn);
                DataSet datset = new DataSet();
                sqlAdap.Fill(datset);
                return datset;
            }
            catch (Exception e)
            {
                WriteToLogFile("GetSiteInfo()" , e.Message);
                // On failure the error is logged and a new, empty DataSet is returned.
                return new DataSet();
            }        
        }
    }
}
