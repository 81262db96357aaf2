using System.Web;

namespace Minonex.CP.Lib.Commands
{
	/// <summary>
	/// This singleton implementer is very opposed to using 'singleton'
	/// patterns (having had to support so many bad implementations in the
	/// past). Thus this singleton is *not* a singleton in the pattern sense;
	/// instead this Singleton pattern will allow callers to think as if it
	/// were and get a consistent experience.
	/// </summary>
	public class CommandGlobals
	{
		/// <summary>
		/// Locking after the first miss stops two concurrent requests from each creating and
		/// storing a separate object; it needs an active session, as HttpContext.Current.Session is
		/// read directly.
		/// </summary>
		static CommandGlobalsObject CommandObject
		{
			get
			{
				CommandGlobalsObject retObj =
					HttpContext.Current.Session["commandGlobalsObject"] as CommandGlobalsObject;
				if (retObj == null)
				{
					lock(typeof(CommandGlobals))
					{
						retObj = HttpContext.Current.Session["commandGlobalsObject"] as CommandGlobalsObject;
						if (retObj == null)
						{
							retObj = new CommandGlobalsObject();
							HttpContext.Current.Session["commandGlobalsObject"] = retObj;
						}
					}
				}
				return retObj;
			}
		}

		static public CommandBar ISPAdminMenu
		{
			get { return CommandObject.ISPAdminMenu; }
		}

		static public CommandBar ISPAdminControlPanel
		{
			get { return CommandObject.ISPAdminControlPanel; }
		}

		static public CommandBar OrgAdminMenu
		{
			get { return CommandObject.OrgAdminMenu; }
		}

		static public CommandBar OrgAdminControlPanel
		{
			get { return CommandObject.OrgAdminControlPanel; }
		}
		
		/// <summary>
		/// The set depends on the working login level; any level other than ISPAdmin or OrgAdmin
		/// gets null, so callers must check before indexing.
		/// </summary>
		static public CommandCollection Commands
		{
			get
			{
				switch (Globals.WorkingLoginLevel)
				{
					case Globals.LoginLevel.ISPAdmin :
						return CommandObject.ISPAdminCommands;
					case Globals.LoginLevel.OrgAdmin :
						return CommandObject.OrgAdminCommands;
					default :
						return null;
				}
			}
		}
	}
}
