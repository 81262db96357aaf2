namespace Minonex.ProvEngine.Unify
{
  using System;
  using Minonex.WVH;
  using Minonex.Lib.DataBase;
  using Minonex.Lib.Backend;
  using System.DirectoryServices;

  /// <summary>
  /// The cookie for the Site role.
  /// </summary>
  /// Although the percieved structure is Root > Reseller > Site, physically
  /// the reseller sits directly on top of the main OU. The site sits on top of
  /// the main OU inside the reseller OU. Therefore, Root and Main are the same,
  /// but the concept of being on top the main OU is important.
  /// 
  /// Assumptions:
  ///   1. The connection is only one directory down and below are users.
  ///   2. SitesOU, Sites and so on are already defined and exist on the db.
  public class Site: Directory
  {
    /// <summary>
    /// Site operations should consider the group MAIN@MAIN to be
    /// the root security group of REDIR
    /// </summary>
    public override string adminGroup
    {
      get
      {
        // With NameSuffix "siteA" this yields "Admins@siteA"; the Reseller class builds the same
        // name from its own suffix.
        return "Admins@" + NameSuffix;
      }
    }

    /// <summary>
    /// Site operations should consider the group AllUsers@MAIN to be
    /// the root security group of REDIR
    /// </summary>
    public override string userGroup
    {
      get
      {
        return "Allusers@" + NameSuffix;
      }
    }

    /// <summary>
    /// Records the two security identities for the site
    /// administration.
    /// </summary>
    protected override string[] securityGroups
    {
      get 
      {
        // Both identities must exist for a site, so this list always holds exactly the admin group
        // and the user group.
        string[] ret = {adminGroup, userGroup};
        return ret;
      }
    }

    /// <summary>
    /// Ensures login is provided only if login rights are available. 
    /// </summary>
    /// <returns>
    /// Returns an security object that allows RootAdmin to login as a Site
    /// Admin and SiteAdmin and User to login as user.
    /// </returns>
    protected override string[] GetGroupsByRole(LoginRole role)
    {
      // A site admin also gets the user group, so an admin keeps everything a plain user can
      // reach.
      if(role == LoginRole.SiteAdmin)
      {
        string [] ret = {adminGroup, userGroup};
        return ret;
      }
      else if(role == LoginRole.User) 
      {
        string [] ret = {userGroup};
        return ret;
      }
      else
      {
        // Any other role, reseller and producer admins included, is refused at site level.
        throw new UnauthorizedOperationException(user.Name);
      }
    }

    /// <summary>
    /// This account is for site administration.
    /// </summary>
    protected override LoginRole Role
    {
      get { return LoginRole.SiteAdmin;}
    }

    /// <summary>
    /// Possible errors: SDP-RLES-[001,002,007]
    /// </summary>
    /// <param name="entry">
    /// Entry only can be
    ///   1. ADAdmin@main
    ///   2. UserAccount@site
    ///   3. Any Accounts within site OU
    /// </param>
    public Site(DirectoryEntry entry,
                string upn):base(entry, upn)
    {
    }

    /// <summary>
    /// Possible errors: SDP-RLES-[003]
    /// </summary>
    public Site(string path, string upn,
                DBManager dbconn):base(path, upn, dbconn)
    {
    }

    /// <summary>
    /// Initializes the credential contexts for Site level operations for 
    /// reseller admins and site admins. Gets the reseller security realm 
    /// object for intialization of contexts with the reseller.
    /// </summary>
    public Site(string path, string upn,
                DBManager dbconn, LoginInfo info):base(path, upn, dbconn,info)
    {
    }

    /// <summary>
    /// Note: does not get entire security object
    /// </summary>
    /// <param name="child"></param>
    /// <returns></returns>
    public override IUserManager ImpersonateChild(string child)
    {
      // The database row is tried first; the directory is searched only when no distinguishedName
      // is stored for this user name.
      object _result = dbconn.singleSelect(
                                           UserData.TABLE_NAME,
                                           "distinguishedName",
                                           (DBManager.SearchString)new string[] {"UserName", child}
                                           );
      string _entry;
      if(_result is DBNull)
      {
        // The child name is escaped before it goes into the filter, so characters such as '*' or
        // ')' match literally and cannot widen the search.
        SearchResult tmpResult = new DirectorySearcher(root, "name=" + EscapeFilterValue(child)).FindOne();
        if(tmpResult == null)
        {
          // A name found neither in the database nor under root is an error, not a null result.
          throw new Exception("Object " + child + " does not exist.");
        }
        else
        {
          _entry = tmpResult.GetDirectoryEntry().Path;
        }
      }
      else
      {
        // A stored distinguishedName has no server part, so the PDC is put in front to build a
        // full LDAP path.
        _entry = "LDAP://" + ADSIUtil.PDC + "/" + (string)_result;
      }
      return new User(_entry, child, dbconn, realIdentity);
    }

    private static string EscapeFilterValue(string value)
    {
      // Null passes through unchanged and an empty string gives an empty string.
      if(value == null) return value;
      System.Text.StringBuilder sb = new System.Text.StringBuilder(value.Length);
      foreach(char c in value)
      {
        switch(c)
        {
          // The backslash is handled like every other character in a single pass, so the
          // backslashes added for '*' or '(' are never escaped again. For example "a*b" becomes
          // "a\2ab".
          case '\\': sb.Append("\\5c"); break;
          case '*': sb.Append("\\2a"); break;
          case '(': sb.Append("\\28"); break;
          case ')': sb.Append("\\29"); break;
          case '\0': sb.Append("\\00"); break;
          default: sb.Append(c); break;
        }
      }
      return sb.ToString();
    }

    /// <summary>
    /// Moves users between the site admin's user and admin group.
    /// </summary>
    protected override void SetLoginGroup(bool IsAdmin, DirectoryEntry userEntry)
    {
      System.Security.Principal.WindowsImpersonationContext tmpContext = null;
      try
      {
        // Group membership is changed under the service account; the finally block undoes the
        // impersonation even when a group call throws.
        tmpContext = ImpersonateServiceAcct();

        DirectoryEntry orgAdminEntry    = ADCache.ORGADMINGROUP;
        DirectoryEntry orgUsersEntry    = ADCache.ORGUSERSGROUP;
        DirectoryEntry siteAdminsEntry  = ADSIUtil.GetSecurityGroup(root, adminGroup);

        string orgAdminDN   = orgAdminEntry.Properties["distinguishedName"][0].ToString();
        string orgUsersDN   = orgUsersEntry.Properties["distinguishedName"][0].ToString();
        string siteAdminsDN = siteAdminsEntry.Properties["distinguishedName"][0].ToString(); 

        // memberOf is reloaded first so that the checks below see current membership and the adds
        // and removes do not run twice.
        userEntry.RefreshCache(new String[] {"memberOf"});
        if(IsAdmin)
        {
          // Each change is guarded by a membership check, so calling this again with the same flag
          // changes nothing.
          if(!userEntry.Properties["memberOf"].Contains(orgAdminDN))
          {
            ADSIUtil.AddToSecurityGroup(orgAdminEntry, userEntry);
          }
          // An admin is taken out of the organisation user group, so a user sits in only one of
          // the two organisation groups at a time.
          if(userEntry.Properties["memberOf"].Contains(orgUsersDN))
          {
            ADSIUtil.RemoveFromSecurityGroup(orgUsersEntry, userEntry);
          }
          if(!userEntry.Properties["memberOf"].Contains(siteAdminsDN))
          {
            ADSIUtil.AddToSecurityGroup(siteAdminsEntry, userEntry);
          }
        }
        else
        {
          // Demotion is the mirror image: the user leaves both admin groups and rejoins the
          // organisation user group.
          if(userEntry.Properties["memberOf"].Contains(orgAdminDN))
          {
            ADSIUtil.RemoveFromSecurityGroup(orgAdminEntry, userEntry);
          }
          if(!userEntry.Properties["memberOf"].Contains(orgUsersDN))
          {
            ADSIUtil.AddToSecurityGroup(orgUsersEntry, userEntry);
          }
          if(userEntry.Properties["memberOf"].Contains(siteAdminsDN))
          {
            ADSIUtil.RemoveFromSecurityGroup(siteAdminsEntry, userEntry);
          }
        }
      }
      finally
      {
        if(tmpContext != null) tmpContext.Undo();
      }
    }
  }
}
