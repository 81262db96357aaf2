/*
 * Models command-bar entries and the collections that hold them. A command is a postback command
 * when Exec has a handler, or a link command when it has a non-empty static URL or a URL delegate.
 * Exec takes precedence and blocks any use of NavigationUrl. A command's status is the AND of its
 * registered status delegates. CommandCollection indexes commands by ID, keeps the first command
 * for each ID and ignores later duplicates.
 */
using System;

namespace Minonex.CP.Lib.Commands
{
	/*** Command ***/
	[ Serializable ]
	public class Command : ICommandBarItem
	{
		public string Name;
		public string IconPath;
		private string _id;
		/// <summary>
		/// When non-null, makes the command a postback command and makes NavigationUrl throw.
		/// </summary>
		private EventHandler _exec;
		private string _staticNavigateUrl;

		public CommandNavigationUrlDelegate NavigationUrlDelegate;
		public string Target;
		public CommandStatusDelegateCollection QueryStatus;
		
		public Command( string id )
		{
			_id = id;
			QueryStatus = new CommandStatusDelegateCollection();
		}

		public string ID
		{
			get { return _id; }
		}
		
		public event EventHandler Exec
		{
			// Synchronized locks on this instance, so concurrent subscriptions or removals on one
			// command do not lose handlers.
			[ System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.Synchronized) ]
			add
			{
				_exec += value;
			}
			[ System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.Synchronized) ]
			remove
			{
				_exec -= value;
			}
		}

		public void Execute()
		{
			// Returns silently for link or unknown commands; only commands with an Exec handler
			// run anything.
			if (CommandType != CommandType.PostBack)
			{
				return;
			}
			if (_exec != null)
			{
				_exec(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Checks run in this order: handler, then non-empty static URL, then delegate. For
		/// example, a command with only an empty-string URL and no delegate is Unknown.
		/// </summary>
		public CommandType CommandType
		{
			get
			{
				if (_exec != null)
				{
					return CommandType.PostBack;
				}
				if ((_staticNavigateUrl != null) && (_staticNavigateUrl != string.Empty))
				{
					return CommandType.Link;
				}
				if (NavigationUrlDelegate != null)
				{
					return CommandType.Link;
				}
				return CommandType.Unknown;
			}
		}

		public string NavigationUrl
		{
			// The delegate wins over a stored static URL when both are set.
			get
			{
				if (_exec != null)
				{
					throw new Exception("Cannot use NavigationUrl if Exec is set");
				}
				if (NavigationUrlDelegate != null)
				{
					return NavigationUrlDelegate();
				}
				return _staticNavigateUrl;
			}
			set
			{
				// A URL may be set before Exec gets a handler, but afterwards the getter throws.
				if (_exec != null)
				{
					throw new Exception("Cannot use NavigationUrl if Exec is set");
				}
				_staticNavigateUrl = value;
			}
		}

		/// <summary>
		/// Returns true when no status checks have been added.
		/// </summary>
		public bool Status()
		{
			return QueryStatus.Status();
		}
	}

	[ Serializable ]
	public class CommandStatusDelegateCollection
	{
		System.Collections.ArrayList _items;

		public CommandStatusDelegateCollection()
		{
			_items = new System.Collections.ArrayList();
		}

		public void Add( CommandStatusDelegate d )
		{
			_items.Add(d);
		}

		public bool Status()
		{
			CommandStatusDelegate d;

			// Runs checks in the order they were added and stops at the first false, so later
			// delegates are not called.
			foreach (Delegate delegateItem in _items)
			{
				d = (CommandStatusDelegate) delegateItem;
				if (d() == false)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Appends to and returns the same instance, so QueryStatus += d extends the command's
		/// existing list.
		/// </summary>
		public static CommandStatusDelegateCollection operator +(CommandStatusDelegateCollection src, CommandStatusDelegate d)
		{
			src.Add(d);				
			return src;
		}
	}

	[ Serializable ]
	public class CommandCollection : System.Collections.ICollection
	{
		private System.Collections.Specialized.ListDictionary _commands;

		public CommandCollection()
		{
			_commands = new System.Collections.Specialized.ListDictionary();
		}
		
		public Command this[ string id ]
		{
			// The as-cast yields null for an unknown ID.
			get { return _commands[id] as Command; }
		}
		
		public Command[] this[ params string[] ids ]
		{
			get
			{
				// The result matches ids in length and order, with null entries for IDs not found.
				Command[] retCommands = new Command[ids.Length];
				for (int i = 0; i < ids.Length; ++i)
				{
					retCommands[i] = this[ids[i]];
				}
				return retCommands;
			}
		}

		public void Add( Command cmd )
		{
			string id = cmd.ID;
			// A later command with an existing ID is dropped silently and the first one is kept.
			if (_commands.Contains( id ))
			{
				return;
			}
			_commands.Add( id, cmd );
		}

		public bool IsSynchronized
		{
			get { return _commands.IsSynchronized; }
		}

		public int Count
		{
			get { return _commands.Count; }
		}

		public void CopyTo( System.Array array, int index )
		{
		}

		public object SyncRoot
		{
			get { return _commands.Values.SyncRoot; }
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			// Enumerates the Command values, not key/value pairs.
			return _commands.Values.GetEnumerator();
		}
	}
}
