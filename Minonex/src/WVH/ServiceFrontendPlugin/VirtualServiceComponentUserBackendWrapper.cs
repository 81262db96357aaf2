using UG = Minonex.CP.Lib.Globals;
using VSCUG = Minonex.CP.Lib.VSCUGlobals;
using VSCUOAG = Minonex.CP.Lib.VSCUOrgAdminGlobals;
using Minonex.CP;
using Minonex.WVH.ServicePlugin;

namespace Minonex.WVH.ServiceFrontendPlugin
{
	/// <summary>
	/// Provides the wrapper methods to the Virtual Service Component User
	/// backend calls
	/// </summary>
	public class VirtualServiceComponentUserBackendWrapper :
		GenericBackendWrapper
	{
		private VirtualServiceComponentUserKey _VSCUKey;
		private UserInfo _UserInfo;
		
		/// <summary>
		/// Constructor for this class. Gets configuration information and
		/// sets up all of the necessary variabls
		/// </summary>
		public VirtualServiceComponentUserBackendWrapper()
		{
			// The key and the user come from different globals depending on the login level. A
			// UserAdmin works on its own username, and every other level works on the user held in
			// VSCUOAG.
			if (UG.WorkingLoginLevel == UG.LoginLevel.UserAdmin)
			{
				_VSCUKey = VSCUG.VirtualServiceComponentUserID;
				_UserInfo = ProvEngine.GetUserInfo(
					new UserKey(UG.WorkingUsername));
			}
			else
			{
				_VSCUKey = VSCUOAG.VirtualServiceComponentUserID;
				_UserInfo = ProvEngine.GetUserInfo(
					VSCUOAG.CurrentUserID);
			}

			// Must run after _UserInfo is set, because _findVSCUData iterates
			// the components of UserInfo.Services.
			VirtualServiceComponentUserData _vscudata = 
				_findVSCUData(VSCUKey);
			// Only an entry with Status true gets its config mapped.
			if (_vscudata != null && _vscudata.Status)
			{
				prepareConfig(_vscudata);
			}
		}

		/// <summary>
		/// Keeps the reference to the Virtual Service Component User Key
		/// </summary>
		protected VirtualServiceComponentUserKey VSCUKey
		{
			get { return _VSCUKey; }
		}

		/// <summary>
		/// Keeps a reference to the UserInfo
		/// </summary>
		protected UserInfo UserInfo
		{
			get { return _UserInfo; }
		}

		/// <summary>
		/// Overridable to save the config changes made by the user
		/// </summary>
		public override void SaveConfigChanges()
		{
			// The user's whole service list is written back, so the mapped config has to live
			// inside UserInfo.Services for the edits to persist.
			ProvEngine.UserUpdateServices(UserInfo.User.UserID,
									UserInfo.Services);
		}

		/// <summary>
		/// Goes thru all of the Virtual Service Component Users that
		/// have been provisioned under the user and finds the appropriate
		/// one that this object refers to 
		/// </summary>
		/// <param name="vscukey">The key with the Virtual Service Component User
		/// ID that we need to find</param>
		/// <returns>Reference to the VirtualServiceComponentUserData if found,
		/// otherwise null</returns>
		private VirtualServiceComponentUserData
			_findVSCUData(VirtualServiceComponentUserKey vscukey)
		{
			foreach (VirtualServiceUserInfo s in UserInfo.Services)
			foreach (VirtualServiceComponentUserData i in s.Components)
			{
				// This matches on the ID inside each entry's key and returns the first hit, or
				// null.
				if (vscukey.ID == i.VirtualServiceComponentUserID.ID)
				{
					return i;
				}
			}
			return null;
		}

		/// <summary>
		/// This method invokes a DiffUpdate/Web Service method remotely.
		/// </summary>
		/// <param name="method">Method to be invoked</param>
		/// <param name="args">Arguments to the method</param>
		/// <returns>Return value from the method</returns>
		public override object Invoke(string method, params object[] args)
		{
			return ProvEngine.InvokeSvcMethodOnVirtualServiceComponentUser(
				VSCUKey, method, args);
		}
	} // class VirtualServiceComponentUserBackendWrapper
} // namespace Minonex.WVH.ServiceFrontendPlugin
