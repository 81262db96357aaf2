/*
 * An ID-keyed container of command-bar items, which can be commands or nested bars, enumerated as
 * the items themselves. CommandBars picks out the directly nested bars, and a bar made without an
 * explicit type is a ToolBar.
 */
using System;

namespace Minonex.CP.Lib.Commands
{
	[ Serializable ]
	public class CommandBar: ICommandBarItem, System.Collections.IEnumerable
	{
		public string Name;
		private string _id;
		private CommandBarType _type;
		private System.Collections.Specialized.ListDictionary _items;

		public CommandBar( string id, CommandBarType type )
		{
			_id = id;
			_type = type;
			_items = new System.Collections.Specialized.ListDictionary();
		}
		public CommandBar( string id ) :
				this( id, CommandBarType.ToolBar )
		{}

		public CommandBar( string id, string name ) :
				this( id )
		{
			Name = name;
		}

        public string ID
        {
			get { return _id; }
        }
		
		public CommandBarType CommandBarType
		{
			get { return _type; }
		}

		public ICommandBarItem this[ string id ]
		{
			get { return _items[ id ] as ICommandBarItem; }
		}

		public ICommandBarItem[] this[ string[] ids ]
		{
			get
			{
				ICommandBarItem[] retArr = new ICommandBarItem[ids.Length];
				for( int i = 0; i < ids.Length; ++i )
				{
					// Unknown IDs leave null entries in the returned array.
					retArr[i] = this[ids[i]];
				}
				return retArr;
			}
		}
		
		public void Add( ICommandBarItem item )
		{
			// Unlike CommandCollection.Add, a duplicate ID makes ListDictionary throw
			// ArgumentException.
			_items.Add( item.ID, item );
		}

		public void Add( ICommandBarItem[] items )
		{
			// If one item throws, the items before it stay added.
			foreach( ICommandBarItem item in items )
			{
				Add( item );
			}
		}
	
		public CommandBar[] CommandBars
		{
			get
			{
				System.Collections.ArrayList a = new System.Collections.ArrayList();
				// Only direct children are collected, not bars nested further down. The result is
				// an empty array when there are none.
				foreach(object barItem in _items.Values)
				{
					if (barItem is CommandBar)
					{
						a.Add(barItem);
					}
				}
				return (CommandBar[]) a.ToArray(typeof(CommandBar));
			}
		}
		
		public System.Collections.IEnumerator GetEnumerator()
		{
			return _items.Values.GetEnumerator();
		}
	}
}
