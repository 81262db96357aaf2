namespace Minonex.ProvEngine.Unify
{
  using Minonex.WVH;
  using Minonex.Lib.DataBase;
  using System.DirectoryServices;

  /// <summary>
  /// The cookie for the ISP role. If the ISP is not a Reseller, the Reseller 
  /// portion is effectively deadened.
  /// </summary>
  /// ISPs are in the unafortunate situation of doubling as a Reseller. Since
  /// They contain the producer user group, they can create new users. They 
  /// also contain all the sites and resellers.
  public class ISP: Reseller
  {
    /// <summary>
    /// All ISP operations should consider the group AllAdminsGroup to be
    /// the root security group of MAIN
    /// </summary>
    public override string adminGroup
    {
      get
      {
        // ISP groups are fixed names with no suffix, because the ISP sits at the top of the main
        // OU.
        return "AllAdminsGroup";
      }
    }

    /// <summary>
    /// All ISP operations should consider the group AllUsersGroup to be
    /// the root security group of MAIN
    /// </summary>
    public override string userGroup
    {
      get
      {
        return "AllUsersGroup";
      }
    }

    /// <summary>
    /// All ISP operations should consider the group AllUsersGroup to be
    /// the root security group of MAIN
    /// </summary>
    public override string customerGroup
    {
      get
      {
        // The customer group is the same as the user group here, so an ISP has no separate
        // customer group.
        return "AllUsersGroup";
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
        // The customer group is left out because it would only repeat userGroup.
        string[] ret = {adminGroup, userGroup};
        return ret;
      }
    }

    /// <summary>
    /// Ensures login is provided only if login rights are available. 
    /// </summary>
    /// <returns>
    /// Returns the admin and user groups for a producer admin.
    /// </returns>
    protected override string[] GetGroupsByRole(LoginRole role)
    {
      // Only the producer admin is accepted; reseller admins who log in at ISP level are refused.
      if(role == LoginRole.ProducerAdmin)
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
    /// The ISP server legitimately has all the functionality of a reseller.
    /// That means all sites and resellers will be visible.
    /// </summary>
    protected override LoginRole Role
    {
      get { return LoginRole.ProducerAdmin;}
    }

    /// <summary>
    /// Possible errors: SDP-RLES-[001,002,005]
    /// </summary>
    public ISP(DirectoryEntry dir,
               string upn):base(dir, upn)
    {
    }

    /// <summary>
    /// Possible errors: SDP-RLES-[003]
    /// </summary>
    public ISP(string path, string upn,
               DBManager dbconn):base(path, upn, dbconn)
    {
    }
    
    /// <summary>
    /// Initializes the credential contexts for Site level operations for 
    /// reseller admins and site admins. Gets the reseller security realm 
    /// object for intialization of contexts with the reseller.
    /// </summary>
    public ISP(string path, string upn,
               DBManager dbconn, LoginInfo info):base(path, upn, dbconn,info)
    {
    }
  }
}
