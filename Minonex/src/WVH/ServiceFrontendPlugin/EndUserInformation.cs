/*
 * Holds a title and an ordered list of text lines to show an end user. Both constructors create
 * the list, so AddItem can be called at once.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Web;

namespace Minonex.WVH.ServiceFrontendPlugin
{
	[Serializable]
	[ComVisible(false)]
	public class EndUserInformation
	{
		public string Title;
		public ArrayList InfoLines;

		public EndUserInformation(string title)
		{
			this.Title = title;
			this.InfoLines = new ArrayList();
		}

		public EndUserInformation(string title, string line)  : this(title)
		{
			this.InfoLines.Add(line);
		}

		public void AddItem(string line)
		{
			this.InfoLines.Add(line);
		}
	}
}
