using System;

using Minonex.WVH;

namespace Minonex.CP.Lib
{
	/// <summary>
	/// Secondary login role needed to access a page.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited=true)]
	public class SecRoleAccess : Attribute
	{
		private SecondaryLoginRole _secRole;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="secRole">The secondary role(s) granting access</param>
		public SecRoleAccess(SecondaryLoginRole secRole)
		{
			this._secRole = secRole;
		}

		public bool CheckAccess( SecondaryLoginRole checkSecRole )
		{
			// Access is granted only when every flag in checkSecRole is also among this
			// attribute's roles; a value of zero always passes.
			return (checkSecRole & this._secRole) == checkSecRole;
		}
	}
}
