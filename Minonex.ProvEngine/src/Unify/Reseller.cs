namespace Minonex.ProvEngine.Unify
{
  using System;
  using Minonex.WVH;
  using Minonex.Lib.DataBase;
  using Minonex.Lib.Backend;
  using System.DirectoryServices;
  using System.Collections;

  /// <summary>
  /// The cookie for the Reseller role.
  /// </summary>
  public class Reseller: Directory
  {
    /// <summary>
    /// Site operations should consider the group MAIN@MAIN to be
    /// the root security group of REDIR
    /// </summary>
    public override string adminGroup
    {
      get
      {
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
    /// Operations about resellers should explicitly be specific to resellers.
    /// </summary>
    public override string customerGroup
    {
      get
      {
        // Only resellers and ISPs define a customer group; with suffix "resA" this gives
        // "AllCustomers@resA".
        return "AllCustomers@" + NameSuffix;
      }
    }
    /// <summary>
    /// Records the three security identities for the reseller
    /// administration.
    /// </summary>
    protected override string[] securityGroups
    {
      get 
      {
        // Three groups are listed here, one more than a site, because the customer group is
        // included.
        string[] ret = {adminGroup, userGroup, customerGroup};
        return ret;
      }
    }

    /// <summary>
    /// Ensures login is provided only if login rights are available. 
    /// </summary>
    /// <returns>
    /// Returns the admin and user groups for a reseller admin.
    /// </returns>
    protected override string[] GetGroupsByRole(LoginRole role)
    {
      // Only a reseller admin may log in at this level; the customer group is never returned for a
      // login.
      if(role == LoginRole.ResellerAdmin)
      {
          string [] ret = {adminGroup, userGroup};
          return ret;
      }
      else
      {
        throw new UnauthorizedOperationException(user.Name);
      }
    }

    /// <summary>
    /// This account is for reseller administration.
    /// </summary>
    protected override LoginRole Role
    {
      get { return LoginRole.ResellerAdmin;}
    }

    /// <summary>
    /// Possible errors: SDP-RLES-[001,002,008]
    /// </summary>
    public Reseller(DirectoryEntry dir,
                    string upn):base(dir, upn)
    {
    }

    /// <summary>
    /// Possible errors: SDP-RLES-[003]
    /// </summary>
    public Reseller(string path, string upn,
                    DBManager dbconn):base(path, upn, dbconn)
    {
    }

    /// <summary>
    /// Initializes the credential contexts for Site level operations for 
    /// reseller admins and site admins. Gets the reseller security realm 
    /// object for intialization of contexts with the reseller.
    /// </summary>
    public Reseller(string path, string upn,
                    DBManager dbconn, LoginInfo info):base(path, upn, dbconn,info)
    {
    }
    
    private static string EscapeFilterValue(string value)
    {
      if(value == null) return value;
      System.Text.StringBuilder sb = new System.Text.StringBuilder(value.Length);
      foreach(char c in value)
      {
        switch(c)
        {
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
    /// For Resellers
    /// </summary>
    /// <param name="child"></param>
    /// <returns></returns>
    /// This function won't be used for the SiteProvisioning, therfore no expectation is required.
    public override IUserManager ImpersonateChild(string child)
    {
      // A name with "@" after its first character is handled as a user account. A name without
      // one, or starting with "@", is handled as an OU.
      if(child.IndexOf("@") > 0)
      {
        object _result = dbconn.singleSelect(
                                             UserData.TABLE_NAME,
                                             "distinguishedName",
                                             (DBManager.SearchString)new string[] {"UserName", child}
                                             );
        string _entry;
        if(_result is DBNull)
        {
          // The filter value is escaped so that special characters in the name match literally.
          SearchResult tmpResult = new DirectorySearcher(root, "name=" + EscapeFilterValue(child)).FindOne();
          if(tmpResult == null)
          {
            throw new Exception("Object " + child + " does not exist.");
          }
          else
          {
            _entry = tmpResult.GetDirectoryEntry().Path;
          }
        }
        else
        {
          // The stored distinguishedName has no server part, so the PDC is put in front.
          _entry = "LDAP://" + ADSIUtil.PDC + "/" + (string)_result;
        }
        return new User(_entry, child, dbconn, realIdentity);
      }
      else 
      {
        // The OU row gives both the kind of child and its ADPath.
        Hashtable _ret = dbconn.singleSelect(OUData.TABLE_NAME, 
                                             new string[] {"Type", "ADPath"},
                                             (DBManager.SearchString)new string[] {"Name", child}
                                             );
        string _type = (string)_ret["Type"];
        string _entry = (string)_ret["ADPath"];
        _entry = _entry.Insert(7, ADSIUtil.PDC + "/");
        // Any type other than "Reseller" is treated as a Site.
        if(_type == "Reseller")
        {
          return new Reseller(_entry, null, dbconn, realIdentity);
        }
        else
        {
          return new Site(_entry, null, dbconn, realIdentity);
        }
      }
    }
  }
}
