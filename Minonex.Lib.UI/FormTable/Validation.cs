using System.Net;

namespace Minonex.Lib.UI.FormTable.Validation
{
	/// <summary>The value checks a form's rows and validators share.</summary>
	public static class ValueCheck
	{
		public static bool IsIPv4(string text)
		{
			IPAddress ip;
			return text.Split('.').Length == 4 && IPAddress.TryParse(text, out ip);
		}
	}
}
