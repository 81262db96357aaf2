using System;
using System.Runtime.Serialization;

namespace Minonex.WVH
{
	/// <summary>The product's error: a short message and a longer description for the user.</summary>
	[Serializable]
	public class SDPException : Exception
	{
		public string Description { get; private set; }

		public SDPException(string message, string description)
			: base(message)
		{
			Description = description;
		}

		public SDPException(Exception innerException, string message, string description)
			: base(message, innerException)
		{
			Description = description;
		}

		/// <summary>message is a format for args.</summary>
		public SDPException(string message, string description, params object[] args)
			: this(string.Format(message, args), description)
		{
		}

		protected SDPException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			Description = info.GetString("Description");
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("Description", Description);
		}
	}
}
