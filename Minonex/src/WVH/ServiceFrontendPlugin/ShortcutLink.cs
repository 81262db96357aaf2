/*
 * A shortcut link made of text, an optional image, a URL and a frame target.
 */
using System.Runtime.InteropServices;
using System.Web;

namespace Minonex.WVH.ServiceFrontendPlugin
{
	[ComVisible(false)]
	public class ShortcutLink
	{
		public string Text;
		public string Image;
		public string Url;
		public string Target;
		
		public ShortcutLink(string text, string image, string url, string target)
		{
			this.Text   = text;
			this.Image  = image;
			this.Url    = url;
			this.Target = target;
		}

		/// <summary>
		/// The shorter constructors chain to the full one with a null image. When no target is
		/// given, _top is used.
		/// </summary>
		public ShortcutLink(string text, string url, string target) : this(text, null, url, target)
		{
		}

		public ShortcutLink(string text, string url) : this(text, url, "_top")
		{
		}
	}
}
