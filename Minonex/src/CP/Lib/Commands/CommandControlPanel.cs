/*
 * Renders one row of icons for a CommandBar: link commands become navigation items and postback
 * commands become buttons. Non-Command items and commands whose status checks fail are skipped,
 * and the panel renders nothing when no command passes. A postback click carries the command ID,
 * which is resolved through CommandGlobals.Commands and then executed.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Controls;

namespace Minonex.CP.Lib.Commands
{
	public class CommandControlPanel : Minonex.Lib.UI.ControlPanel
	{
		private bool _isEmpty;
		private CommandBar _commandBar;
		
		public CommandControlPanel( CommandBar cmdBar )
		{
			_commandBar = cmdBar;
			EnableViewState = true;
			Title = _commandBar.Name;
		}

		public bool NeedSpaceAfter
		{
			get
			{
				// Defaults to true when never set in view state.
				object o = ViewState["NeedSpaceAfter"];
				return (o != null) ? (bool)o : true;
			}
			set	{ ViewState["NeedSpaceAfter"] = value; }
		}
		
		protected override void OnInit( EventArgs e )
		{
			base.OnInit(e);
			// Picks up a Name assigned after construction.
			Title = _commandBar.Name;	
		}
		
		protected override void CreateChildControls()
		{
			base.CreateChildControls();			
			
			_isEmpty = true;
			// The row is added before the loop, so a bar with no visible commands still gets an
			// empty row, which Render suppresses.
			ControlPanelRow cpRow = AddItemRow();
			foreach(ICommandBarItem commandBarItem in _commandBar)
			{
				Command c = commandBarItem as Command;
				if ((c == null) || !c.Status())
				{
					continue;
				}
			
				switch(c.CommandType)
				{
					case CommandType.Link :
						cpRow.AddItem(c.Name, 
							c.IconPath, 
							c.NavigationUrl);
						break;
					case CommandType.PostBack :
						// The command ID travels as the command name so Icon_CommandClick can find
						// the command on postback.
						cpRow.AddItem(c.Name, 
							c.IconPath,
							c.ID, 
							new CommandEventHandler(Icon_CommandClick));
						break;
				}
				_isEmpty = false;
			}
		}
	
		protected override void OnPreRender( EventArgs e )
		{
			base.OnPreRender(e);
		}
		
		protected static void Icon_CommandClick( object s, CommandEventArgs args )
		{
			// Looks up the ID in the collection for the current login level; an unknown ID does
			// nothing.
			Command c = CommandGlobals.Commands[args.CommandName];
			if (c == null)
			{
				return;
			}
			c.Execute();
		}
		protected override void Render( System.Web.UI.HtmlTextWriter writer )
		{
			if (_isEmpty)
			{
				//Don't render anything
				return;
			}
			base.Render( writer );

			// The spacer follows only a rendered, non-empty panel.
			if (NeedSpaceAfter)
			{
				SpacerVertical cp = new SpacerVertical();
				cp.RenderControl(writer);
			}		
		}
	}
}
