using System;

namespace Minonex.WVH
{
	/// <summary>
	/// How an object is loaded or updated. The low byte is an ordered level: SvcManager.InvokeSvcMethod
	/// refuses a [SvcMethod(required)] method when mode &lt; required, so None (no access) is below
	/// Read, the lowest level a loaded site, user or service is given, and every other level, every
	/// manager mode (Create … UseCommitTransactions) and every combination with the flags above the low byte
	/// is at least Read. The flags select what an Update call does: OMIT_DELETE and WriteConfig
	/// only take the new configuration into the plug-in's data; without them the plug-in also
	/// applies it. All is every kind of change (the PROCESS_* flags and SetAdminPassword).
	/// </summary>
	[Flags]
	public enum UpdateMode
	{
		None = 0, UNKNOWN = None,
		Read = 1, ReadOnly = Read, UM_Read = Read,
		write = 2,
		admin = 3,
		CHILD = 4,
		SELF = 5,
		SELFOWNED = 6,
		// The provider reaches every OU as one below its own (ISPConfigManager.AccessMode).
		UPDATE = CHILD,
		Modify = 8,
		Create = 9,
		Edit = 10,
		Delete = 11,
		RESTORE = 12,
		UseCommitTransactions = 13,
		// The levels GetSiteInfo lets read a site, under its names: the site's admin, its
		// reseller (CHILD, SELF) and the provider (UPDATE).
		Queued = admin,
		Scheduled = CHILD,
		InProgress = SELF,
		Canceling = UPDATE,

		OMIT_DELETE = 0x100,
		WriteConfig = 0x200,
		SetAdminPassword = 0x400,
		PROCESS_DIAL_CHANGES = 0x800,
		PROCESS_UPDOWN_CHANGES = 0x1000,
		PROCESS_LOGIN_LOGOUT_CHANGES = 0x2000,
		UM_PendingAction_Prov = 0x4000,
		UM_PendingAction_Alloc = 0x8000,
		UM_Read_PendingAction_Prov = UM_Read | UM_PendingAction_Prov,
		All = SetAdminPassword | PROCESS_DIAL_CHANGES | PROCESS_UPDOWN_CHANGES | PROCESS_LOGIN_LOGOUT_CHANGES
	}
}
