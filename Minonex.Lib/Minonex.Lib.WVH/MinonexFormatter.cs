using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Soap;
using System.Text;

namespace Minonex.Lib.WVH
{
	/// <summary>
	/// Turns a [Serializable] object graph into text (SOAP-encoded XML) and back. Deserialize also reads
	/// an EDictionary's text (its item elements, "" when empty), the form the engine stores settings in
	/// (OUConfig Data), as that EDictionary.
	/// </summary>
	public class MinonexFormatter
	{
		public static string Serialize(object obj)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				new SoapFormatter().Serialize(ms, obj);
				return Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		public static object Deserialize(string text)
		{
			if (text == "" || text.StartsWith("<item ", StringComparison.Ordinal))
				return new EDictionary(text);
			using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(text)))
				return new SoapFormatter().Deserialize(ms);
		}
	}
}
