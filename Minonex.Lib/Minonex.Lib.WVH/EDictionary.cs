using System;
using System.Collections;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Minonex.Lib.WVH
{
	/// <summary>
	/// A Hashtable kept as text in the database and in config files. The text is an XML fragment,
	/// one element per entry, typed so that values come back as they went in:
	///   &lt;item name="EnableArchive" type="System.Boolean"&gt;True&lt;/item&gt;
	/// Values are strings, other IConvertible values (bool, numbers, DateTime), arrays of them (one
	/// value element per element: &lt;item name="PowerToolList" type="System.Int32[]"&gt;&lt;value&gt;1&lt;/value&gt;&lt;/item&gt;)
	/// or null.
	/// Over SOAP (XmlSerializer) the same items are the element's content.
	/// </summary>
	[Serializable]
	public class EDictionary : Hashtable, IXmlSerializable
	{
		public EDictionary()
		{
		}

		public EDictionary(IDictionary entries) : base(entries)
		{
		}

		protected EDictionary(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		/// <summary>Reads what ToString wrote. Text outside item elements is ignored, so "" or "0" give an empty dictionary.</summary>
		public EDictionary(string text)
		{
			if (string.IsNullOrEmpty(text))
				return;
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml("<config>" + text + "</config>");
			Load(doc.DocumentElement);
		}

		private void Load(XmlNode parent)
		{
			foreach (XmlNode node in parent.ChildNodes)
			{
				XmlElement item = node as XmlElement;
				if (item == null || item.LocalName != "item")
					continue;
				string type = item.GetAttribute("type");
				object value = null;
				Type t = type == "" ? null : Type.GetType(type, true);
				if (t != null && t.IsArray)
				{
					XmlNodeList values = item.SelectNodes("value");
					Array a = Array.CreateInstance(t.GetElementType(), values.Count);
					for (int i = 0; i < values.Count; i++)
						a.SetValue(Convert.ChangeType(values[i].InnerText, t.GetElementType(), CultureInfo.InvariantCulture), i);
					value = a;
				}
				else if (t != null)
					value = Convert.ChangeType(item.InnerText, t, CultureInfo.InvariantCulture);
				this[item.GetAttribute("name")] = value;
			}
		}

		/// <summary>The text form (as ToString).</summary>
		public string xml { get { return ToString(); } }

		/// <summary>An object of the interface type whose properties read and write this dictionary's entries by name (EDictionaryMapper).</summary>
		public object GetMapper(Type type) { return new EDictionaryMapper(this, type).GetTransparentProxy(); }

		/// <summary>The dictionary is stored whole (xml), so there is no per-entry change state to clear.</summary>
		public void MarkClean()
		{
		}

		/// <summary>An object's public fields by name.</summary>
		public static Hashtable Class2Hashtable(object obj)
		{
			Hashtable table = new Hashtable();
			foreach (System.Reflection.FieldInfo f in obj.GetType().GetFields())
				table[f.Name] = f.GetValue(obj);
			return table;
		}

		/// <summary>An object's public fields by name, as an EDictionary.</summary>
		public static EDictionary Class2EDictionary(object obj)
		{
			return new EDictionary(Class2Hashtable(obj));
		}

		/// <summary>Sets the object's public fields named in the table.</summary>
		public static void Hashtable2Class(Hashtable table, object obj)
		{
			foreach (DictionaryEntry e in table)
			{
				System.Reflection.FieldInfo f = obj.GetType().GetField((string)e.Key);
				if (f != null) f.SetValue(obj, e.Value);
			}
		}

		XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		void IXmlSerializable.ReadXml(XmlReader reader)
		{
			Load(new XmlDocument().ReadNode(reader));
		}

		void IXmlSerializable.WriteXml(XmlWriter w)
		{
			Write(w);
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.ConformanceLevel = ConformanceLevel.Fragment;
			settings.OmitXmlDeclaration = true;
			using (XmlWriter w = XmlWriter.Create(sb, settings))
				Write(w);
			return sb.ToString();
		}

		private void Write(XmlWriter w)
		{
			foreach (DictionaryEntry e in this)
			{
				w.WriteStartElement("item");
				w.WriteAttributeString("name", e.Key.ToString());
				Array array = e.Value as Array;
				if (array != null && typeof(IConvertible).IsAssignableFrom(array.GetType().GetElementType()))
				{
					w.WriteAttributeString("type", e.Value.GetType().FullName);
					foreach (object v in array) w.WriteElementString("value", Convert.ToString(v, CultureInfo.InvariantCulture));
				}
				else if (e.Value != null)
				{
					if (!(e.Value is IConvertible))
						throw new NotSupportedException("EDictionary cannot keep a value of type " + e.Value.GetType());
					w.WriteAttributeString("type", e.Value.GetType().FullName);
					w.WriteString(Convert.ToString(e.Value, CultureInfo.InvariantCulture));
				}
				w.WriteEndElement();
			}
		}
	}
}
