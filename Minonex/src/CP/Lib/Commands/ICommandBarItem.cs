using System;
using System.Web.UI;

namespace Minonex.CP.Lib.Commands
{
	// Describe whether the menu is going
	// to be a menu item for a datagrid
	// or for a menu. Not used at the moment because
	// the renderer uses them polymorphically

	[Flags]
	public enum CommandBarType
	{
		Menu,
		ToolBar
	}

	/// <summary>
	/// Summary description for ICommandBarItem.
	/// </summary>
	public interface ICommandBarItem
	{
		// Each CommandBarItem needs to have a Unique Key
		string  ID { get; }
	}

	public enum CommandType
	{
		Unknown = 0,
		Link = 1,
		PostBack = 2
	}

	// use a delegate to string to pass computed values that just shouldnt 
	// be precomputed as markup text will be lost upon EnableViewState
	public delegate string CommandNavigationUrlDelegate();
	/// <summary>
	/// Lets a command's enabled state be checked when it is rendered.
	/// </summary>
	public delegate bool CommandStatusDelegate();
}
