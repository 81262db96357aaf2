namespace Minonex.CP.ispadmin
{
	using Minonex.CP.Lib.Commands;
	using Minonex.Lib.UI;

	/// <summary>
	/// Lost code of 002: the ISP administrator's home (ispadmin/default.aspx, the role's root page):
	/// one icon panel per bar of the ISP control panel (organizations, resellers, administration…).
	/// </summary>
	public class Home : ISPAdminPage
	{
		public override void RenderForm()
		{
			Html html = new Html();
			foreach (CommandBar bar in CommandGlobals.ISPAdminControlPanel.CommandBars)
			{
				html += new CommandControlPanel(bar);
			}
			SetHtml(html);
		}
	}
}
