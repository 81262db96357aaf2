/*
 * Provides the steps that install, configure, move and remove a web tool on an IIS host: virtual
 * directories, archive unpacking, file edits, permissions, PHP install scripts, and MySQL or SQL
 * Server data copies. Each class derives from BaseAction and does its work in Execute(PowerTool
 * pt), reading paths, the site index, options and InstanceData values such as dbname and url_path
 * from the PowerTool it is given. Some actions set a flag in State when constructed and set it
 * true once their work is done. Their Rollback overrides read that flag, so only completed work is
 * undone. Most steps resolve paths under pt.toolPath, so they expect the tool files to be in place
 * first, for example after UnpackArchive has run.
 */
using System;
using System.Diagnostics;
using System.Security.Principal;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using Minonex;
using Minonex.Lib.Backend; // Minonex backend library
using MinonexBackendLib;
using System.Web;




namespace Minonex.Services.PowerTools {
	/// <summary>
	/// Creates a virtual directory under the site root named by pt.siteIndex, pointing at
	/// pt.toolPath, and can also make it an application.
	/// </summary>
	public class CreateWebDir : BaseAction {
		protected string _urlpath;
		/// <summary>
		/// When true, Execute also registers the new directory as an application after creating it.
		/// </summary>
		protected bool _bCreateApplication = false;

		public CreateWebDir(string urlpath) {
			_urlpath = urlpath;
			// Starts false so Rollback does nothing unless Execute got past CreateVirtualDir.
			State["WebDirCreated"] = false;
		}

		/// <summary>
		/// The object overloads convert with "as string", so any non-string argument leaves
		/// _urlpath null.
		/// </summary>
		public CreateWebDir(object urlpath, bool CreateApplication) : this(urlpath as string) {
			_bCreateApplication = CreateApplication;
		}

		public CreateWebDir(object urlpath) : this(urlpath as string) {
		}

	
		public override void Execute(PowerTool pt) {
			try {
				string vdir = string.Format("IIS://Localhost/w3svc/{0}/ROOT", pt.siteIndex);
				MetabaseManager.CreateVirtualDir(vdir, _urlpath, "IIsWebVirtualDir", pt.toolPath);
				// Set before the application step, so a failure in CreateApplication still leaves
				// the directory marked for removal by Rollback.
				State["WebDirCreated"] = true;
				
				if(_bCreateApplication==true)
				{
					MinonexServiceBackend minonexBackendObj = new MinonexServiceBackend();
					minonexBackendObj.CreateApplication(vdir+"/"+_urlpath, _urlpath);
				}
			}
			catch(Exception e) {
				// Every failure, including one from CreateApplication, is wrapped with the URL
				// path and rethrown with the original exception as its inner exception.
				string errorMsg = string.Format("Failed to create WebDir: '{0}'", _urlpath);
				throw new Exception(errorMsg, e);
			}
		}
		
		// Rollback code for CreateWebDir Action, called if it fails.
		public override void Rollback(PowerTool pt) {
			// Removes the directory only when this action created it, using the same site index
			// and URL path.
			if( (bool)State["WebDirCreated"] ) {
				IAction action = new RemoveWebDir(_urlpath);
				action.Execute(pt);
			}
		}
	}

	/// <summary>
	/// Deletes the virtual directory _urlpath from the root of the site that pt.siteIndex selects;
	/// errors are wrapped and rethrown.
	/// </summary>
	public class RemoveWebDir : BaseAction {
		protected string _urlpath;

		public RemoveWebDir(string urlpath) {
			_urlpath = urlpath;
		}

		public RemoveWebDir(object urlpath) : this(urlpath as string) {
		}

		public override void Execute(PowerTool pt) {
			try {
				string vdir = string.Format("IIS://Localhost/w3svc/{0}/ROOT", pt.siteIndex);
				MetabaseManager.RemoveVirtualDir(vdir, _urlpath, "IIsWebVirtualDir");
			}
			catch (Exception e) {
				string errorMsg = string.Format("Failed to remove WebDir: '{0}'", _urlpath);
				throw new Exception(errorMsg, e);
			}
		}
	}


	/// <summary>
	/// Unpacks the configured archive into pt.toolPath. It only acts when archive_type is zip; any
	/// other type does nothing and leaves the flag false.
	/// </summary>
	public class UnpackArchive : BaseAction {

		public UnpackArchive() {
			// Rollback deletes pt.toolPath only after this flag turns true, so it does not remove
			// a folder that was there before.
			State["ArchiveUnpacked"] = false;
		}

		public override void Execute(PowerTool pt) {
			string type = pt.options["archive_type"]["default"].ToString();
			string archiveName = pt.options["archive_name"]["default"];
			try {
				if (type == "zip") {
					string args;
					string archive = Path.Combine(pt.archiveSrcPath, archiveName);

					string root = Path.Combine(pt.Homedir, "Inetpub", "wwwroot");
					// Extraction goes to a fresh folder under Homedir\Inetpub\wwwroot rather than
					// straight into toolPath. Only the pt.archiveTarget subfolder of the archive
					// is then moved into place.
					string tempDir = GenerateTempDirectoryPath(root);
					// -o overwrites without prompting and -qq silences unzip's output; both paths
					// are quoted so they may contain spaces.
					args = String.Format(" -o -qq \"{0}\" -d \"{1}\"", archive, tempDir);
					Util.Run("unzip", args, (int)Util.RunOptions.None);

					string extracted = Path.Combine(tempDir, pt.archiveTarget);
					try {
						// An existing toolPath counts as a failure, so an installed tool is never
						// merged with or overwritten by new files.
						if (Directory.Exists(pt.toolPath)) {
							throw new Exception("Directory with same name exists.");
						}
						Directory.Move(extracted, pt.toolPath);
					}
					finally {
						try {
							// The temp folder is always removed, whether or not the move worked.
							// Errors while deleting it are ignored so they cannot hide the real
							// outcome.
							Directory.Delete(tempDir, true);
						}
						catch {
						}
					}

					State["ArchiveUnpacked"] = true;
				}
			}
			catch (Exception e) {
				// The inner message is copied into the new message so the archive name and the
				// cause appear together in a single line.
				string errorMsg = string.Format("Failed to unpack archive: '{0}': {1}", archiveName, e.Message);
				throw new Exception(errorMsg, e);
			}
		}

		/// <summary>
		/// Builds a path of the form root\TempN, where N is a random number from 0 to 99999998. For
		/// example, root\Temp4821.
		/// </summary>
		private string GenerateTempDirectoryPath(string root) {
			Random rand = new Random();
			string name = "Temp" + rand.Next(99999999).ToString();
			return Path.Combine(root, name);
		}

		public override void Rollback(PowerTool pt) {
			if ((bool)State["ArchiveUnpacked"]) {
				IAction action = new RemoveToolFiles();
				action.Execute(pt);
			}
		}
	}


	/// <summary>
	/// Deletes pt.toolPath and everything under it; it is also what UnpackArchive.Rollback calls.
	/// </summary>
	public class RemoveToolFiles : BaseAction {
		public override void Execute(PowerTool pt) {
			Directory.Delete(pt.toolPath, true);
		}
	}
    
    /// <summary>
    /// This action runs the desired command
    /// </summary>
	public class RunCommand : BaseAction {
		protected string _cmd;
		protected string _args;

		public RunCommand(string cmd, string args) {
			_cmd = cmd;
			_args = args;
		}

		public override void Execute(PowerTool pt) {
			// The command path goes through GetAbsolutePath with pt; the arguments are passed as
			// given.
			Util.Run(GetAbsolutePath(pt, _cmd), _args, (int)Util.RunOptions.None);
		}
	}

	public class CreateFiles : BaseAction {
		protected string[] _files;

		public CreateFiles(string[] files) {
			_files = files;
		}

		public override void Execute(PowerTool pt) {
			foreach(string filePath in _files)
			{
				// File.Create truncates a file that already exists to zero length. The stream is
				// closed right away so no handle stays open on the new empty file.
				FileStream f = File.Create(GetAbsolutePath(pt, filePath));
				f.Close();
			}
		}
	}

	public class MoveFile : BaseAction {
		protected string _oldFile;
		protected string _newFile;

		public MoveFile(string oldFile, string newFile) {
			_oldFile = oldFile;
			_newFile = newFile;
		}

		public override void Execute(PowerTool pt) {
			File.Move(GetAbsolutePath(pt, _oldFile), GetAbsolutePath(pt, _newFile));
		}

	}
    
    /// <summary>
    /// Set the Permissions
    /// </summary>
	public class SetPermission : BaseAction {
		protected string _file;
		protected PermissionsInfo[] _perms;
		protected PermissionActionType _action;
		protected bool _recursive;

		public SetPermission(string file, PermissionsInfo[] perms, PermissionActionType action, bool recursive) 
		{
			_file = file;
			_perms = perms;
			_action = action;
			_recursive = recursive;
		}

		public override void Execute(PowerTool pt) {
			string fqfile = GetAbsolutePath(pt, _file);
			FSPermissions fsp = new FSPermissions();
			// ADD and SET call the matching FSPermissions methods. Any other action type, not only
			// a remove value, falls through to RemoveFSPermissions.
			if (_action == PermissionActionType.ADD) {
				fsp.AddFSPermissions(fqfile, _recursive, _perms);
			}
			else if (_action == PermissionActionType.SET) {
				fsp.SetFSPermissions(fqfile, _recursive, _perms);
			}
			else {
				fsp.RemoveFSPermissions(fqfile, _recursive, _perms);
			}
		}
	}
    
    /// <summary>
    /// Remove the Files
    /// </summary>
	public class RemoveFiles : BaseAction {
		protected string[] _files;

		public RemoveFiles(params string[] files) {
			_files = files;
		}

		public override void Execute(PowerTool pt) {
			// Delete only ONE level directories.
			// Delete directory if path end with '\'
			foreach (string file in _files) {
				string absPath = GetAbsolutePath(pt, file);
				// The trailing backslash is checked on the entry as given, not on the resolved
				// path. "logs\" deletes the logs folder with its contents, while "logs" would be
				// treated as a file.
				if (file.EndsWith("\\")) {
					if (Directory.Exists(absPath)) {
						Directory.Delete(absPath, true);
					}
				}
				else {
					// Entries that do not exist are skipped silently, so running the action twice
					// does not fail.
					if(File.Exists(absPath))
						File.Delete(absPath);
				}
			}
		}
	}
    
    /// <summary>
    /// Update the Setting file for setting the username and password
    /// </summary>
	public class UpdateConfFile : BaseAction {
		protected string _file;
		protected string _lang;
		protected IDictionary _settings;

		public UpdateConfFile(string file, string lang, IDictionary settings) {
			_file = file;
			// Lower-cased here so "PHP" and "php" both select the PHP rules below; a null lang
			// throws in the constructor.
			_lang = lang.ToLower();
			_settings = settings;
		}

		public override void Execute(PowerTool pt) {
			string absPath = Path.Combine(pt.toolPath, _file);
			if (!File.Exists(absPath)) {
				// Only a warning is logged here. Opening the missing file then throws, and the
				// catch logs a second warning and returns.
				ActionLog.Warn("File not found: {0}", absPath);
			}

			try {
				TextReader reader = new StreamReader(absPath);
				MemoryStream tmp = new MemoryStream();
				TextWriter writer = new StreamWriter(tmp, Encoding.UTF8);

				// Assuming PHP config...
				Regex pattern = null;
				if (_lang == "php") {
					// Matches a whole line like $db_user = 'root'; which gives key db_user and
					// value 'root' with its quotes. Double-quoted values and lines with trailing
					// comments do not match.
					pattern = new Regex(@"^\s*\$(?<key>\S+)\s*=\s*(?<value>'.*')\s*;\s*$");
				}
				else {
					// Not support other language yet...
					pattern = new Regex(@"");
				}
				// The whole file is written into memory first and the original is overwritten only
				// after reading ends, because the same path cannot be read and recreated at once.
				while (reader.Peek() >= 0) {
					string line = reader.ReadLine();
					Match mat = pattern.Match(line);
					if (mat.Success) {
						string key = mat.Groups["key"].Value;
						string value = mat.Groups["value"].Value;
						if (_settings.Contains(mat.Groups["key"].Value)) {
							string newVal = _settings[mat.Groups["key"].Value].ToString();
							if (_lang == "php") {
								// With settings {db_user: "admin"}, the line $db_user = 'root';
								// becomes $db_user = 'admin';. Replace changes every copy of the
								// old quoted text in that line. For languages other than php no
								// line is changed, so the file is rewritten unchanged.
								line = line.Replace(value, "'" + newVal + "'");
							}
						}
					}
                    writer.WriteLine(line);
				}
				writer.Flush();
				reader.Close();

				// FileMode.Create truncates the original before the buffered text is written over
				// it.
				FileStream real = new FileStream(absPath, FileMode.Create);

				tmp.WriteTo(real);

				writer.Close();
				tmp.Close();
				real.Close();
			}
			catch (Exception) {
				ActionLog.Warn("Config file update failed for file: {0}", absPath);
				return;
			}
		}
	}

    /// <summary>
    /// Runs a PHP script from the tool folder through php.exe as if it had received a form POST,
    /// with Args as the form fields.
    /// </summary>
    public class ExecutePHP : BaseAction
    {
        public string Script;
        public IDictionary Args;

        /// <summary>
        /// Resolved once per process to System32\inetsrv\php\php.exe under the Windows system
        /// folder.
        /// </summary>
        static string
            php = System.Environment.GetFolderPath(System.Environment.SpecialFolder.System)
                    + @"\inetsrv\php\php.exe";

        public ExecutePHP() : this(null, new Hashtable()) { }
        public ExecutePHP(string script) : this(script, new Hashtable()) { }
        public ExecutePHP(string script, IDictionary args)
        {
            Script = script;
            Args = args;
        }

        public override void Execute(PowerTool pt)
        {
            //Set environment variables
            string[] args = new string[Args.Keys.Count];
            int i = 0;
            foreach (string key in Args.Keys)
            {
                // Keys are joined as given and values are URL-encoded. {user: "a b", lang: "en"}
                // gives user=a+b&lang=en. The pair order follows the dictionary's enumeration
                // order.
                args[i++] = key + "=" + HttpUtility.UrlEncode(Args[key].ToString());
            }
            string queryString = string.Join("&", args);

            // With url_path "blog" and Script "install\setup.php" this is /blog/install/setup.php.
            // installScript is toolPath\install\setup.php.
            string scriptName = "/" + pt.InstanceData["url_path"] + "/" + Script.Replace(@"\", "/");
            string installScript = pt.toolPath + @"\" + Script;
            IDictionary envVars = PrepareEnvironmentVariables(scriptName, installScript, queryString, pt.toolPath);
            // The variables are set through ServerManager.SetEnv. The Run call below is given null
            // for its environment argument, and it receives the query string separately.
            SetEnv(envVars);

            // Run the script
            envVars = null;
            string result = Util.Run(php, "", queryString, envVars, (int)Util.RunOptions.None);
            }

        /// <summary>
        /// Builds the CGI variables that make php.exe treat the run as a web request for scriptName
        /// rooted at documentRoot.
        /// </summary>
        private IDictionary PrepareEnvironmentVariables(string scriptName, string installScript, string queryString, string documentRoot)
        {
            IDictionary env = new Hashtable();

            // php-cgi's force-redirect check refuses to run a script unless REDIRECT_STATUS is
            // set.
            env["REDIRECT_STATUS"] = "200";

            env["SCRIPT_FILENAME"] = installScript;
            env["PATH_TRANSLATED"] = installScript;
            env["PATH_INFO"] = scriptName;
            env["SCRIPT_NAME"] = scriptName;
            env["REQUEST_URI"] = scriptName;
            env["REDIRECT_URL"] = scriptName;
            env["DOCUMENT_ROOT"] = documentRoot;

            env["REQUEST_METHOD"] = "POST";
            // The length of the encoded form body. It is in characters, which equals bytes only
            // while the string is ASCII, as URL encoding makes it.
            env["CONTENT_LENGTH"] = queryString.Length.ToString();
            env["QUERY_STRING"] = queryString;
            env["CONTENT_TYPE"] = "application/x-www-form-urlencoded";

            return env;
        }

        private void SetEnv(IDictionary env)
        {
            IDictionaryEnumerator i = env.GetEnumerator();
            while (i.MoveNext())
                ServerManager.SetEnv(i.Key as string, i.Value as string);
        }
    }

    
    /// <summary>
    /// Export the MySQL tables
    /// </summary>
    public class ExportTables : BaseAction
    {
        private string datafolderpath = "";
        public ExportTables(string datafolderpath)
        {
            this.datafolderpath = datafolderpath;
        }
        public override void Execute(PowerTool pt)
        {
            // Copies the MySQL data folder of database dbname, the folder named after it under the
            // MySQL installation's data folder, into datafolderpath.
            string MySQLInstallPath = Minonex.Services.MySQL.backend.MySQLBackendLib.GetInstallationPath();
            string MySQLTblFolder = pt.InstanceData["dbname"].ToString();

            try
            {
                string SrcPath = string.Format("{0}\\data\\{1}", MySQLInstallPath, MySQLTblFolder);
                string DestPath = string.Format("{0}\\{1}", datafolderpath, MySQLTblFolder);

                MinonexServiceBackend minonexBackendObj = new MinonexServiceBackend();
                minonexBackendObj.RecursiveDirectoryCopy(SrcPath, DestPath,null);
            }
            catch(Exception e)
            {
                ActionLog.Warn("Unable to export tables. Error: ", e.Message);
            }
            ActionLog.Info("End PowerTool export tables");
        }
    }

    public class ExportMSDEDB : BaseAction
    {
        private string dataFolderPath;
        public ExportMSDEDB(string dataFolderPath)
        {
            this.dataFolderPath = dataFolderPath;
        }

        public override void Execute(PowerTool pt)
        {
            // Uses Windows authentication against the local server's msdb. Pooling is off so Close
            // really ends the session.
            SqlConnection ccon = new SqlConnection("Initial Catalog=msdb;Data Source=(local);Trusted_Connection=Yes;Pooling=false");
            
            try
            {
                string dbname = pt.InstanceData["dbname"].ToString();
                string destName = string.Format("{0}\\{1}.dat", dataFolderPath, dbname);

                // The backup goes first to %windir%\Temp\dbname.dat, a folder the server can write
                // to. It is then copied over any file of the same name in dataFolderPath.
                string tempFile = string.Format("{0}\\{1}.dat", System.Environment.GetEnvironmentVariable("windir") + "\\Temp", dbname);
                
                ccon.Open();

                // WITH FORMAT starts a new media set, so an old backup in the temp file is
                // replaced rather than appended to.
                SqlCommand cmd = new SqlCommand("BACKUP DATABASE @dbname TO DISK = @disk WITH FORMAT, NAME = @backupName", ccon);
                cmd.Parameters.AddWithValue("@dbname", dbname);
                cmd.Parameters.AddWithValue("@disk", tempFile);
                cmd.Parameters.AddWithValue("@backupName", "Full Backup of " + tempFile + " ");
                cmd.ExecuteNonQuery();

                File.Copy(tempFile, destName, true);
                // The temp file is removed only after the copy succeeds; a failure leaves it in
                // %windir%\Temp.
                File.Delete(tempFile);
            }
            finally
            {
                // Runs on both success and failure, so the connection is not left open when the
                // backup or the copy throws.
                ccon.Close();
            }
        }
    }
    
    
    /// <summary>
    /// Import Tables from MySQL
    /// </summary>
    public class ImportTables : BaseAction
    {
        private string datafolderpath = "";
        public ImportTables(string datafolderpath)
        {
            this.datafolderpath = datafolderpath;
        }

        public override void Execute(PowerTool pt)
        {
            string MySQLInstallPath = Minonex.Services.MySQL.backend.MySQLBackendLib.GetInstallationPath();
            string MySQLTblFolder = pt.InstanceData["dbname"].ToString();

            try
            {
                string SrcPath = string.Format("{0}\\{1}", datafolderpath, MySQLTblFolder);
                string DestPath = string.Format("{0}\\data\\{1}", MySQLInstallPath, MySQLTblFolder);

                MinonexServiceBackend minonexBackendObj = new MinonexServiceBackend();
                minonexBackendObj.RecursiveDirectoryCopy(SrcPath, DestPath,null);
            }
            catch (Exception e)
            {
                ActionLog.Warn("Unable to import tables. Error: ", e.Message);
            }
            ActionLog.Info("End PowerTool import tables");
        }
    }
    
    /// <summary>
    /// Restores dbname from dataFolderPath\dbname.dat, then hands ownership of the database to
    /// userName in place of the sqldbuser recorded in InstanceData.
    /// </summary>
    public class ImportMSDEDB : BaseAction
    {
        private string dataFolderPath;
        private string userName;
        public ImportMSDEDB(string dataFolderPath,string userName)
        {
            this.dataFolderPath = dataFolderPath;
            this.userName = userName;
            State["ImportDataBase"] = false;
        }

        public override void Execute(PowerTool pt)
        {
            // Opens in master because a database cannot be restored while this connection is using
            // it.
            SqlConnection ccon = new SqlConnection("Initial Catalog=master;Data Source=(local);Trusted_Connection=Yes;Pooling=false");
            try
            {
                string dbname = pt.InstanceData["dbname"].ToString();
                string srcName = string.Format("{0}\\{1}.dat", dataFolderPath, dbname);
                string tempFile = string.Format("{0}\\{1}.dat", System.Environment.GetEnvironmentVariable("windir") + "\\Temp", dbname);
                // Copy the datbase file to temp folder
                File.Copy(srcName, tempFile, true);
                ccon.Open();
                // RESTORE WITH REPLACE needs no other sessions in the database, so they are killed
                // first. This connection is still in master, so it is not among them.
                KillDBProcesses(ccon, dbname);
                SqlCommand cmd = new SqlCommand("RESTORE DATABASE @dbname FROM DISK = @disk WITH REPLACE", ccon);
                cmd.Parameters.AddWithValue("@dbname", dbname);
                cmd.Parameters.AddWithValue("@disk", tempFile);
                cmd.ExecuteNonQuery();

                // The user changes below are made per database, so the connection switches into
                // the restored one.
                ccon.ChangeDatabase(dbname);
                
                // Drops the database user carried over in the backup. The login named by userName
                // is then mapped under the same name and added to db_owner.
                cmd = new SqlCommand("EXEC sp_revokedbaccess @name", ccon);
                cmd.Parameters.AddWithValue("@name", pt.InstanceData["sqldbuser"].ToString());
                cmd.ExecuteNonQuery();
                cmd = new SqlCommand("EXEC  sp_grantdbaccess @loginame, @name_in_db", ccon);
                cmd.Parameters.AddWithValue("@loginame", userName);
                cmd.Parameters.AddWithValue("@name_in_db", userName);
                cmd.ExecuteNonQuery();
                cmd = new SqlCommand("EXEC sp_addrolemember 'db_owner', @membername", ccon);
                cmd.Parameters.AddWithValue("@membername", userName);
                cmd.ExecuteNonQuery();
                // Square brackets are doubled so the name stays a single identifier: a]b becomes
                // [a]]b]. A null userName gives [].
                cmd = new SqlCommand("GRANT ALL TO [" + (userName == null ? "" : userName.Replace("]", "]]")) + "]", ccon);
                cmd.ExecuteNonQuery();
                // Set once every grant has run. The temp copy is deleted after that, and only on
                // this success path.
                State["ImportDataBase"] = true;
                File.Delete(tempFile);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                ccon.Close();
            }
        }

        /// <summary>
        /// Finds each session whose database is dbname, using sysprocesses joined to sysdatabases,
        /// and ends it with KILL. An empty result kills nothing.
        /// </summary>
        private void KillDBProcesses(SqlConnection conn, string dbname)
        {
            DataSet dsWho = new DataSet();
            try
            {
                // Set the master database to use.
                SqlCommand cmd = new SqlCommand("use master ", conn);
                cmd.ExecuteNonQuery();

                // Populate a dataset with any processe that are connected to the table
                SqlDataAdapter apt = new SqlDataAdapter("select spid from sysprocesses sproc, sysdatabases sdb where  sproc.dbid = sdb.dbid and sdb.name = @dbname", conn);
                apt.SelectCommand.Parameters.AddWithValue("@dbname", dbname);
                apt.Fill(dsWho);

                foreach (DataRow drow in dsWho.Tables[0].Rows)
                {
                    int iSPID = System.Convert.ToInt32(drow["spid"]);
                    // The spid is converted to an int first, so only a number is added to the KILL
                    // text.
                    cmd = new SqlCommand("KILL " + iSPID, conn);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }
    }

        
    public class CopyToolFiles : BaseAction
    {
        private string datafolderpath = "";
        public CopyToolFiles(string datafolderpath)
        {
            this.datafolderpath = datafolderpath;
        }

        public override void Execute(PowerTool pt)
        {
            try
            {
                string SrcPath = string.Format("{0}\\{1}", datafolderpath, pt.InstanceData["url_path"]);
                string DestPath = pt.InstanceData["install_loc"].ToString();

                MinonexServiceBackend minonexBackendObj = new MinonexServiceBackend();
                minonexBackendObj.RecursiveDirectoryCopy(SrcPath, DestPath,null);
            }
            catch (Exception e)
            {
                ActionLog.Warn("Unable to import tables. Error: ", e.Message);
            }
        }
    }

    /// <summary>
    /// Create the DB Schema
    /// </summary>
    public class CreateDBSchema : BaseAction
    {
        /// <summary>
        /// Set from InstanceData at the start of Execute. Both SQL helpers read it to pick the
        /// catalog, so they work only after Execute has set it.
        /// </summary>
        string dbName;
        string[] inputArray = null;
        string sqlQuery = string.Empty;


        public CreateDBSchema(string[] sqlScriptArray)
        {
            inputArray = sqlScriptArray;
            State["SchemaCreated"] = false;
        }

        public CreateDBSchema(string sqlQuery)
        {
           
            this.sqlQuery = sqlQuery;
            State["SchemaCreated"] = false;
        }

        public override void Execute(PowerTool pt)
        {
            dbName = pt.InstanceData["dbname"].ToString();
            string root = pt.toolPath;

            // A script list takes priority over a single query; with neither, nothing runs and the
            // flag still becomes true.
            if (inputArray != null)
            {
                foreach (string s in inputArray)
                {
                    // Script names are relative to toolPath and run in order. The first one that
                    // reports failure stops the rest and throws.
                    if (!ExecuteSqlScript(root + "\\" + s))
                    {
                        throw new Exception(string.Format("Failed to execute SQL script: '{0}'", s));
                    }
                }
            }
            else if (sqlQuery != string.Empty)
            {
                // The bool this returns is not checked, so a query that affects no rows still
                // counts as done.
                ExecuteSqlQuery(sqlQuery);
            }
            State["SchemaCreated"] = true;
        }

        private bool ExecuteSqlQuery(string singleQuery)
        {

            SqlConnection conn = new SqlConnection("Initial Catalog=" + dbName + ";Data Source=(local);Trusted_Connection=Yes;Pooling=false");
            SqlCommand command = new SqlCommand();
            conn.Open();
            command.Connection = conn;
            command.CommandType = CommandType.Text;
            command.CommandText = singleQuery;
            int r = command.ExecuteNonQuery();
            // ExecuteNonQuery returns the number of rows changed, or -1 for statements such as
            // CREATE TABLE, so this result is only true when rows were changed.
            if (r > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        public bool ExecuteSqlScript(string pathToSqlScriptFile)
        {           
            string StringBuffer = "";
            if (File.Exists(pathToSqlScriptFile) == false)
            {
                // A missing file throws here, outside the try, so it leaves Execute as
                // FileNotFoundException rather than as false.
                throw new FileNotFoundException();
            }

            try
            {
                Stream fileStream = File.OpenRead(pathToSqlScriptFile);
                StreamReader sqlStreamReader = new StreamReader(fileStream);
                           
                SqlConnection conn = new SqlConnection("Initial Catalog=" + dbName + ";Data Source=(local);Trusted_Connection=Yes;Pooling=false");
                SqlCommand command = new SqlCommand();
                conn.Open();
              
                command.Connection = conn;
                command.CommandType = CommandType.Text;
             
                // Each batch between GO lines is run as its own command on the same connection, in
                // file order.
                while ((StringBuffer = ReadNextStatementFromStream(sqlStreamReader)) != null)
                {
                    command.CommandText = StringBuffer;
                    Console.WriteLine(StringBuffer);
                    command.ExecuteNonQuery();
                }
                sqlStreamReader.Close();
                return true;
            }
            catch
            {
                // Any error in opening, reading or running a batch becomes false. Execute turns
                // that into an exception that names the script.
                return false;
            }

        }

       /// <summary>
       /// Returns the next batch of lines up to a GO line, or the remaining text at end of file, or
       /// null once nothing is left. For "CREATE TABLE t (a int)", "GO", "INSERT ..." the calls
       /// return the CREATE text, then the INSERT text, then null.
       /// </summary>
       public string ReadNextStatementFromStream(StreamReader reader)
        {
            StringBuilder sb = new StringBuilder();

            try
            {
                while (true)
                {
                    string lineofsql = reader.ReadLine();
                    if (lineofsql == null)
                    {
                        if (sb.Length > 0)
                            return sb.ToString();
                        else
                            return null;
                    }

                    // The empty char array makes TrimEnd remove trailing whitespace only. "go  "
                    // ends a batch, while "  GO" is kept as SQL text.
                    if (lineofsql.TrimEnd(new char[] { }).ToUpper() == "GO")
                        break;
                    
                    // Lines keep their line breaks, so a batch stays as multi-line SQL text.
                    sb.Append(lineofsql + System.Environment.NewLine);
                    
                 
                }
                return sb.ToString();                
            }
            catch
            {
                return null;
            }
        }
        //Rollback code for CreateDBSchema Action called when it fails at an intermediate stage.
        public override void Rollback(PowerTool pt)
        {
            if ((bool)State["DataBaseCreated"])
            {
                IAction action = new RemoveMSDEDB();
                action.Execute(pt);
            }
        } 
    }


    /// <summary>
    /// Changes metabase properties on virtualDirectoryPath under the site root: appends to some
    /// values and overwrites others.
    /// </summary>
    public class SetDefaultProperties : BaseAction
    {
        private string virtualDirectoryPath;
        private Hashtable appendProperties;
        private Hashtable setProperties;
        public SetDefaultProperties(string virtualDirectoryPath, Hashtable appendProperties, Hashtable setProperties)
        {
            this.virtualDirectoryPath = virtualDirectoryPath;
            this.appendProperties = appendProperties;
            this.setProperties = setProperties;
        }

        public override void Execute(PowerTool pt)
        {
            try
            {
                MinonexServiceBackend minonexBackend = new MinonexServiceBackend();

                if (appendProperties != null && appendProperties.Count >= 1)
                {
                    IDictionaryEnumerator postheaderPropList = appendProperties.GetEnumerator();
                    // Each key is read, extended and written back on its own. A current value "a"
                    // with the append value ",b" becomes "a,b".
                    while (postheaderPropList.MoveNext())
                    {
                        string[] propertiesArray = new string[] { postheaderPropList.Key.ToString() };
                        Hashtable tempHashTable = minonexBackend.GetMetaProperties("IIS://Localhost/w3svc/" + pt.siteIndex + "/ROOT/" + virtualDirectoryPath, propertiesArray);
                        string s = tempHashTable[postheaderPropList.Key].ToString();
                        s += postheaderPropList.Value.ToString();
                        tempHashTable[postheaderPropList.Key] = s;
                        minonexBackend.SetMetaProperties("IIS://Localhost/w3svc/" + pt.siteIndex + "/ROOT/" + virtualDirectoryPath, tempHashTable);
                    }
                }
                // Runs after the appends, so a key present in both tables ends with the value from
                // setProperties.
                if (setProperties != null && setProperties.Count >= 1)
                {
                    minonexBackend.SetMetaProperties("IIS://Localhost/w3svc/" + pt.siteIndex + "/ROOT/" + virtualDirectoryPath, setProperties);
                }
            }
            catch (Exception exceptionGenerated)
            {
                throw exceptionGenerated;
            }
        }
    }

    /// <summary>
    /// Update the Xml file
    /// </summary>
    public class UpdateXMLFileContent : BaseAction
    {
        bool _Add;
        Hashtable _ht;
        string _FileName;

        public UpdateXMLFileContent(bool Add, string FileName, Hashtable ht)
        {
            _Add = Add;
            _ht = ht;
            _FileName = FileName;
        }

        public override void Execute(PowerTool pt)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while loading.
            doc.XmlResolver = null;
            // The file name is appended to toolPath with no separator, so _FileName must begin
            // with a backslash.
            doc.Load(pt.toolPath + _FileName);

            if (_Add)
            {
                string xpath = "";
                XmlAttribute attribute = null;
                XmlNode node = null;
                // One slot per entry. i only advances when a node is appended, so a skipped
                // entry's slot is reused by the next one.
                XmlNode[] areaNode = new XmlNode[_ht.Count];

                IDictionaryEnumerator e = _ht.GetEnumerator();
                int i = 0;
                while (e.MoveNext())
                {
                    // An entry value has the form path+name#value#name#value. For
                    // /config/items/item+id#5 a new item element with id="5" is added under
                    // /config/items.
                    string data = e.Value.ToString();
                    string[] arr = data.Split('+');
                    bool flag = false;
                    // The parent is the part of the path before the last slash; it must already
                    // exist in the document.
                    areaNode[i] = doc.SelectSingleNode(arr[0].Substring(0, arr[0].LastIndexOf("/")));
                    foreach (string s in arr)
                    {
                        if (!flag)
                        {
                            xpath = arr[0];
                            node = doc.CreateNode(XmlNodeType.Element, s.Substring(s.LastIndexOf("/") + 1), null);
                            flag = true;
                        }
                        else
                        {
                            string[] attributes = s.Split('#');
                            for (int count = 0; count < attributes.Length; count++)
                            {
                                // Even positions are attribute names and odd positions their
                                // values. The same pairs are added to the xpath used to check for
                                // a duplicate.
                                if (count % 2 == 0)
                                {
                                    attribute = doc.CreateAttribute(attributes[count]);
                                    if (xpath.IndexOf('[') < 0)
                                    {
                                        xpath += "[";
                                    }
                                    else
                                    {
                                        xpath += "and";
                                    }
                                    xpath += "@" + attributes[count];
                                }
                                else
                                {
                                    attribute.Value = attributes[count];
                                    node.Attributes.Append(attribute);
                                    // For the example the finished xpath is
                                    // /config/items/item[@id='5']; a second pair is joined with
                                    // and.
                                    xpath += "='" + attributes[count] + "'";
                                }
                            }
                        }
                    }
                    if (xpath.IndexOf("[") > 0)
                    {
                        xpath += "]";
                    }
                    // An element is appended only when none with the same path and attributes
                    // exists yet. Running the action again adds no duplicates.
                    if (doc.SelectSingleNode(xpath) == null)
                    {
                        areaNode[i].AppendChild(node);
                        i++;
                    }
                    xpath = "";
                }
            }
            // ************ REMOVE ARRAY ***********************
            else
            {
                IDictionaryEnumerator e = _ht.GetEnumerator();
                while (e.MoveNext())
                {
                    // Each value is an XPath; the first node it matches is removed, and values
                    // that match nothing are skipped.
                    XmlNode remove = doc.SelectSingleNode(e.Value.ToString());
                    if (remove != null)
                    {
                        remove.ParentNode.RemoveChild(remove);
                    }
                }
            }
            // Saved back to the same path in both modes, so even an action that changes nothing
            // rewrites the file.
            doc.Save(pt.toolPath + _FileName);
        }
    }

}
