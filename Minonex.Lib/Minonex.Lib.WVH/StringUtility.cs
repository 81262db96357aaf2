namespace Minonex.Lib.WVH
{
	/// <summary>Message texts by id. No string tables exist: an id stands for itself.</summary>
	public static class StringUtility
	{
		public static string Message(string id)
		{
			return id;
		}
	}
}
