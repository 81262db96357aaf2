/*
 * Writes per-user branding files (logo, banner, style sheet) from the provisioning engine's stored
 * data into the brandingFiles folder, caches their web paths, and removes them again.
 * GetBrandingFile and getuploadedFileName mangle the working user and domain into a key and look
 * it up in one of two static Hashtables shared by every request in the process. Only on a miss do
 * they call ConnectionManager.CurrentProvEngine() to read the blob and its config. The locked
 * table helpers guard every read and write of those tables. deleteUserBrandingFile and
 * deleteBrandingFiles drop cache entries and files, so the next GetBrandingFile call writes them
 * again.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Threading;
using Minonex.WVH;
using Minonex.Lib.WVH;
using Minonex.CP;
using Minonex.CP.Lib;


public class BrandingHelper
{
    /// <summary>
    /// Maps a lookup key to the forward-slash web path of a file already written; an entry means
    /// the file on disk is reused instead of read again from the engine.
    /// </summary>
    private static Hashtable brandingFileTable = new Hashtable();
    /// <summary>
    /// Maps a lookup key built with a "FileName" suffix to the name the branding file was uploaded
    /// under, as read from the engine config's "value".
    /// </summary>
    private static Hashtable uploadFileNameTable = new Hashtable();

    /// <summary>
    /// Single instance handed out by getInstance; all state lives in the static tables, not in the
    /// instance.
    /// </summary>
    private static BrandingHelper _brandingHelperInstance;
    /// <summary>
    /// Looks up the localized text for a message id.
    /// </summary>
    public string _(string str)
    {
        return Minonex.Lib.UI.I18N.GlobalStrings.GetString(str);
    }

    private BrandingHelper() { }

    /// <summary>
    /// Creates the instance on first call and returns that same one afterwards.
    /// </summary>
    public static BrandingHelper getInstance()
    {


        if (_brandingHelperInstance == null)
        {
            _brandingHelperInstance = new BrandingHelper();
        }

        return _brandingHelperInstance;
    }


    public string GetBrandingFile(string[] filename, string filetype)
    {
        byte[] brandingData;
        string webpath, finalFilePath, fileName;
        string FilePath1 = Globals.ApplicationPath;
        string exactFilepath = Globals.ExactApplicationPath;
        string modifiedDomainName = Globals.WorkingUsername.Replace("@", "at").Replace(".", "dt");
        string modifiedDomain = Globals.WorkingDomain.Replace(".", "dt");
        string callFilePath = "";

        String domainfile = modifiedDomainName + modifiedDomain;


        // The same key names both the cache entry and the file on disk, so a cached path and its
        // written file belong to one user, domain and filetype.
        int lookupKey = getBrandingTableKey(domainfile, filetype);
        finalFilePath = getBrandingTableValue(brandingFileTable, lookupKey);

        // A cache hit returns without touching the engine or the disk.
        if (finalFilePath != null)
        {
            return finalFilePath;
        }

        string fileExtension;
        EDictionary domaincollection;
        int keyVal2, fileNameStart;


        try
        {

            // Exceptions from these engine reads reach the caller unchanged, and then nothing is
            // written to disk or to the path cache.
            brandingData = ConnectionManager.CurrentProvEngine().ReadBrandingBlob(filetype);
            domaincollection = ConnectionManager.CurrentProvEngine().ReadBrandingConfig(filetype);
            fileName = (string)domaincollection["value"];

            // try to both grab the uploaded filename and set it into the table
            int fileNameKey = getBrandingTableKey(modifiedDomainName + modifiedDomain + "FileName", filetype);
            // Caching the uploaded name here saves getuploadedFileName a second engine read for
            // the same filetype.
            setBrandingTableKey(uploadFileNameTable, fileNameKey, fileName);

            // The extension is everything after the last dot: "top.PNG" gives ".PNG"; with no dot
            // LastIndexOf returns -1, so the whole name follows the added dot.
            fileNameStart = fileName.LastIndexOf(".");
            fileExtension = "." + fileName.Substring(fileNameStart + 1);
        }

        catch
        {
            throw;
        }

        // The filetype is recognised by its suffix, as in "UserLogo", "OrganizationBanner" or
        // "ResellerCss"; a filetype shorter than the suffix being tested makes Substring throw
        // ArgumentOutOfRangeException.
        if (filetype.Substring(filetype.Length - 4, 4) == "Logo")
        {

            // The URL form, built from ApplicationPath, is returned and cached, while the physical
            // form, built from ExactApplicationPath, is where the bytes go.
            webpath = "\\brandingFiles\\logo" + lookupKey + fileExtension;
            finalFilePath = (FilePath1 + webpath).Replace("\\", "/");
            callFilePath = exactFilepath + webpath;
        }

        else if (filetype.Substring(filetype.Length - 6, 6) == "Banner")
        {

            webpath = "\\brandingFiles\\banner" + lookupKey + fileExtension;
            finalFilePath = (FilePath1 + webpath).Replace("\\", "/");
            callFilePath = exactFilepath + webpath;
        }

        else if (filetype.Substring(filetype.Length - 3, 3) == "Css")
        {
            // Style sheets always get ".css", whatever extension the uploaded name had.
            webpath = "\\brandingFiles\\styles" + lookupKey + ".css";
            finalFilePath = (FilePath1 + webpath).Replace("\\", "/");
            callFilePath = exactFilepath + webpath;
        }
        else
        {
            // Any other suffix ends the call with an error before a file is written.
            throw new InternalErrorException(_("MSGID_8940F02"));
        }

        int arrayNorms = 0;
        arrayNorms = brandingData.Length;

        // Backslashes become the platform's separator, so the path also works where that is '/'.
        callFilePath = callFilePath.Replace('\\', Path.DirectorySeparatorChar);
        // FileMode.Create replaces an existing file of the same name, so a rewrite after the cache
        // was cleared overwrites the old content.
        FileStream fileStream = new FileStream(callFilePath, FileMode.Create, FileAccess.Write);
        fileStream.Write(brandingData, 0, arrayNorms);
        fileStream.Close();

        // The path is cached only after the write finished; if writing throws, the next call tries
        // again.
        setBrandingTableKey(brandingFileTable, lookupKey, finalFilePath);

        return finalFilePath;
    }

    /// <summary>
    /// Returns "left" or "right" for the logo, decided by the uploaded file name of the given
    /// filetype.
    /// </summary>
    public string getLogoPosition(string filetype)
    {
        string filename = getuploadedFileName(filetype);

        return _logoPositionFromFileName(filename);
    }

    /// <summary>
    /// Returns the uploaded file name for the current user and filetype, from the cache or, on a
    /// miss, from the engine's branding config, which it then caches.
    /// </summary>
    public string getuploadedFileName(string filetype)
    {
        String uploadedFileName = null;
        String modifiedDomainName = Globals.WorkingUsername.Replace("@", "at").Replace(".", "dt");
        String modifiedDomain = Globals.WorkingDomain.Replace(".", "dt");
        // Same "FileName"-suffixed key that GetBrandingFile writes, so either method can fill the
        // entry for the other.
        string uploadfileNameTableKey = modifiedDomainName + modifiedDomain + "FileName";
        int fileNameKey = getBrandingTableKey(uploadfileNameTableKey, filetype);
        uploadedFileName = getBrandingTableValue(uploadFileNameTable, fileNameKey);
        if (uploadedFileName == null)
        {
            try
            {
                EDictionary domainfilenameCollection = ConnectionManager.CurrentProvEngine().ReadBrandingConfig(filetype);
                uploadedFileName = (string)domainfilenameCollection["value"];
                setBrandingTableKey(uploadFileNameTable, fileNameKey, uploadedFileName);
            }
            catch
            {
                throw;
            }
        }

        return uploadedFileName;
    }

    /// <summary>
    /// A name containing "RI0549" anywhere gives "right", every other name "left"; a null name
    /// throws NullReferenceException.
    /// </summary>
    private string _logoPositionFromFileName(string filename)
    {
        string logo_position = "left";
        if (filename.IndexOf("RI0549", 0) != -1)
        {
            logo_position = "right";

        }

        return logo_position;
    }

    /// <summary>
    /// Removes the current user's three branding files and their entries in both caches, so later
    /// calls read them from the engine again.
    /// </summary>
    public void deleteUserBrandingFile()
    {
        // Admin has no branding filetypes here; the type helpers return "" for that role.
        if (ConnectionManager.CurrentProvEngine().Login.role == LoginRole.Admin)
        {
            return;
        }

        string exactFilepath = Globals.ExactApplicationPath;
        string deleteFilePath = exactFilepath + "\\brandingFiles\\";
        string modifiedDomainName = Globals.WorkingUsername.Replace("@", "at").Replace(".", "dt");
        string modifiedDomain = Globals.WorkingDomain.Replace(".", "dt");
        string domainFile = modifiedDomainName + modifiedDomain;
        // Matches the three paths collected in filePaths below.
        int filesToDeleteCount = 3;
        int iter;

        string cssType = _getCssType();
        string bannerType = _getBannerType();
        string logoType = _getLogoType();
        string callUserLogoPath, callUserCssPath, callUserBannerPath;

        // Each key is derived as in GetBrandingFile from the role's filetype name, so it removes
        // the entry that method stored for this user and domain.
        int logoLookupKey = getBrandingTableKey(domainFile, logoType);
        callUserLogoPath = deleteFilePath + "logo" + logoLookupKey + ".gif";
        deleteBrandingTableEntry(brandingFileTable, logoLookupKey);

        //try to delete the logofilename too
        int logoFnameLookupKey = getBrandingTableKey(domainFile + "FileName", logoType);
        deleteBrandingTableEntry(uploadFileNameTable, logoFnameLookupKey);

        int cssLookupKey = getBrandingTableKey(domainFile, cssType);
        callUserCssPath = deleteFilePath + "styles" + cssLookupKey + ".css";
        deleteBrandingTableEntry(brandingFileTable, cssLookupKey);

        //try to delete the cssfilename table too
        int cssFnameLookupKey = getBrandingTableKey(domainFile + "FileName", cssType);
        deleteBrandingTableEntry(uploadFileNameTable, cssFnameLookupKey);

        int bannerLookupKey = getBrandingTableKey(domainFile, bannerType);
        callUserBannerPath = deleteFilePath + "banner" + bannerLookupKey + ".gif";
        deleteBrandingTableEntry(brandingFileTable, bannerLookupKey);

        //trying to delete the bannerfilename too.
        int bannerFNameLookupKey = getBrandingTableKey(domainFile + "FileName", bannerType);
        deleteBrandingTableEntry(uploadFileNameTable, bannerFNameLookupKey);

        // Files not present are skipped, so a call when nothing was written leaves the disk
        // untouched.
        string[] filePaths = { callUserLogoPath, callUserCssPath, callUserBannerPath };

        for (iter = 0; iter < filesToDeleteCount; iter++)
        {
            if (File.Exists(filePaths[iter]))
            {
                File.Delete(filePaths[iter]);
            }

        }

    }

    /// <summary>
    /// Removes every file in the branding folder for all users and clears the cached file paths;
    /// the cached uploaded file names stay as they are.
    /// </summary>
    public void deleteBrandingFiles()
    {
        string exactFilepath = Globals.ExactApplicationPath;

        if (!Directory.Exists(exactFilepath + "\\brandingFiles"))
        {
            return;
        }

        string deleteFilePath = exactFilepath + "\\brandingFiles";
        // Only files directly in the folder are listed; subfolders stay.
        string[] filePaths = Directory.GetFiles(deleteFilePath);
        int filesCount = filePaths.Length;
        // Clearing the path cache means a later GetBrandingFile call writes a fresh file rather
        // than returning a path whose file is gone.
        cleanBrandingTable(brandingFileTable);
        int iter;

        for (iter = 0; iter < filesCount; iter++)
        {
            if (File.Exists(filePaths[iter]))
            {
                File.Delete(filePaths[iter]);
            }
        }
    }


    /// <summary>
    /// The key is the string hash of name plus filetype, used both as Hashtable key and inside the
    /// file name, such as "logo" + key + ".png"; a negative hash puts a minus sign in that name.
    /// </summary>
    private int getBrandingTableKey(string modifiedDomainName, string fileType)
    {
        string concatString = modifiedDomainName + fileType;

        return concatString.GetHashCode();
    }

    /// <summary>
    /// Maps the current login role to its style-sheet filetype: "" for Admin, null for any role not
    /// listed.
    /// </summary>
    private string _getCssType()
    {
        IProvEngineConn ProvEng = ConnectionManager.CurrentProvEngine();
        switch (ProvEng.Login.role)
        {
            case LoginRole.Admin:
                return "";

            case LoginRole.Reseller:
                return "ResellerCss";

            case LoginRole.Domain:
                return "OrganizationCss";

            case LoginRole.User:
                return "UserCss";
            default:
                return null;
        }
    }

    /// <summary>
    /// Same role mapping, for banner filetypes.
    /// </summary>
    private string _getBannerType()
    {
        IProvEngineConn ProvEng = ConnectionManager.CurrentProvEngine();
        switch (ProvEng.Login.role)
        {
            case LoginRole.Admin:
                return "";

            case LoginRole.Reseller:
                return "ResellerBanner";

            case LoginRole.Domain:
                return "OrganizationBanner";

            case LoginRole.User:
                return "UserBanner";
            default:
                return null;
        }
    }

    /// <summary>
    /// Same role mapping, for logo filetypes.
    /// </summary>
    private string _getLogoType()
    {
        IProvEngineConn ProvEng = ConnectionManager.CurrentProvEngine();
        switch (ProvEng.Login.role)
        {
            case LoginRole.Admin:
                return "";

            case LoginRole.Reseller:
                return "ResellerLogo";

            case LoginRole.Domain:
                return "OrganizationLogo";

            case LoginRole.User:
                return "UserLogo";
            default:
                return null;
        }
    }

    /// <summary>
    /// Sets or overwrites one entry while holding the table's monitor, the same lock every other
    /// helper takes on that table.
    /// </summary>
    private void setBrandingTableKey(Hashtable brandingTable, int domainfileKey, string hashval)
    {
        Hashtable table;
        Monitor.Enter(table = brandingTable);

        try
        {
            brandingTable[domainfileKey] = hashval;
        }

        finally
        {
            Monitor.Exit(table);
        }
    }

    //delete the entire hashtable
    private void cleanBrandingTable(Hashtable brandingTable)
    {
        Hashtable table;
        Monitor.Enter(table = brandingTable);
        try
        {
            brandingTable.Clear();
        }
        finally
        {
            Monitor.Exit(table);
        }
    }

    //delete a single entry returns true if the entry existed else returns false
    private bool deleteBrandingTableEntry(Hashtable brandingTable, int domainfileKey)
    {
        bool checkStatus;
        Hashtable table;
        Monitor.Enter(table = brandingTable);

        try
        {
            if (brandingTable.Contains(domainfileKey))
            {
                brandingTable.Remove(domainfileKey);
                checkStatus = true;
            }
            else
            {
                checkStatus = false;
            }
        }
        finally
        {
            Monitor.Exit(table);
        }

        return checkStatus;
    }

    /// <summary>
    /// Reads the entry under the lock; an absent key and a stored null both come back as null.
    /// </summary>
    private string getBrandingTableValue(Hashtable brandingTable, int domainfileKey)
    {

        string returnString;
        Hashtable table;
        Monitor.Enter(table = brandingTable);
        try
        {
            if (brandingTable.Contains(domainfileKey))
            {
                returnString = (string)brandingTable[domainfileKey];
            }

            else
            {
                returnString = null;
            }
        }

        finally
        {
            Monitor.Exit(table);
        }

        return returnString;
    }

    /// <summary>
    /// Reads an HTML fragment named after level from ispadmin\branding and fills in the working
    /// site's name; returns null when no such file exists.
    /// </summary>
    public static string GetISPCustomizedHtml(string level)
    {
        // passing the branding paths
        string filePath = Globals.ExactApplicationPath + @"\ispadmin\branding\" + level + ".html";
        if (File.Exists(filePath))
        {
            StreamReader reader = File.OpenText(filePath);
            StringBuilder htmlContent = new StringBuilder(reader.ReadToEnd());
            reader.Close();

            // Every "$domainname" in the text is replaced with the Name of the working site's
            // OUData.
            htmlContent.Replace("$domainname", ((OUData)Globals.WorkingSiteInfo().Site).Name);
            return htmlContent.ToString();
        }

        return null;
    }
}
