using System.Web.UI;
using System.Web.UI.WebControls;

namespace Minonex.CP.Lib.Pages
{
	/// <summary>
	/// Summary description for IBasePageFrame.
	/// </summary>
	public interface IBasePageFrame
	{
		Panel Banner { get; }
		Panel TopNavigation { get; }
		Panel Content { get; }
		Panel Footer { get; }
		

	}
}
