/*
 * Turns a CommandBar into a navigation group named after the bar, listing each link-type Command
 * whose Status() is true. Other bar items, such as nested bars, are skipped.
 */
namespace Minonex.CP.Lib.Commands
{
	using System.Web;
	using System.Web.UI;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.Navigation.UltimatePanelBuilder;

	public class CommandMenu : NavGroup
	{
		public CommandMenu(CommandBar cmdBar, string defaultTarget) : 
								base(cmdBar.Name)
		{
			foreach (ICommandBarItem cmdBarItem in cmdBar)
			{
				Command command = cmdBarItem as Command;
				if (null != command && command.Status())
				{
					// Set default target
					string target = command.Target == null ||
													command.Target == string.Empty ?
													defaultTarget : command.Target;

					if (command.CommandType == CommandType.Link)
					{
						AddItem(command.Name,
										command.NavigationUrl,
										target);
					}
				}
			}
		}

		public CommandMenu(CommandBar cmdBar) : this(cmdBar, null)
		{}
	}

}
