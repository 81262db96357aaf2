using System;

namespace Minonex.CP.ispadmin
{
	/// <summary>
	/// The part of ISPAdminPage that was lost (the first commit holds only ISPAdminPage.cs).
	/// </summary>
	public partial class ISPAdminPage
	{
		/// <summary>
		/// Enter in the search box posts the form without the button's click: the text change
		/// searches as the button does.
		/// </summary>
		protected virtual void SearchTextChanged(object sender, EventArgs args)
		{
			SearchClick(sender, args);
		}
	}
}
