/*
 * User-level access rules: a user gets write on their own OU and on their own user record, and all
 * other cases go to ConfigManager. The class also counts OUs of type Site and loads virtual
 * service component rows.
 */
using System;
using Minonex.Lib.DataBase;
using Minonex.WVH;

namespace Minonex.ProvEngine {
  public class UserConfigManager : ConfigManager  {

    
	    private UserKey userID {get { return User.UserID; }}

	    public UserConfigManager(DBManager dbm, string contextName, LoginRole contextRole, string realOUName): base ( dbm, contextName, contextRole, realOUName) {}
		
	    // This is a User level implementation.  User can edit anythin
	    // under his own OU.
	    public override UpdateMode AccessMode(OUKey oukey){
		if ( oukey.ID == User.OUID.ID){
		    return UpdateMode.write;
		}
		return base.AccessMode(oukey);
	    }
	    public override UpdateMode AccessMode(OUKey oukey, UserKey userKey){
		AccessMode(oukey);
		// Write is granted on the user's own record whatever OU is passed.
		if ( userKey.ID == User.UserID.ID){
		    return UpdateMode.write;
		}
		return base.AccessMode(oukey, userKey);
	    }
	    
	    public int GetGlobalOUCount (SearchObject search)
	    {
		if (search == null) 
		{
		    search = new SearchObject();
		}

		// Adds Type = "Site" to the caller's search, so only site OUs are counted and the passed
		// object is modified.
		search.AddComparison("Type", "Site");
		DBManager.CountSelect select = new DBManager.CountSelect(OUData.TABLE_NAME, search);
		dbm.ExecuteBatch(new DBManager.SQLStatement[] {select});

		// select.count is read only after ExecuteBatch has run the statement.
		return select.count;
	    }

	    public VirtualServiceComponentData GetVirtualServiceComponent(VirtualServiceComponentKey vsc)
	    {
		VirtualServiceComponentData scd = new VirtualServiceComponentData();
		getData(vsc, scd);
		AccessMode(scd.OUID);
		return scd;

	    }

  }

} // End Namespace Minonex.ProvEngine 
