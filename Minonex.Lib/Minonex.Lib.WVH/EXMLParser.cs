using System.Collections.Generic;
using System.Xml;

namespace Minonex.Lib.WVH
{
	/// <summary>An element of a parsed XML file: its name, attributes, child elements and text.</summary>
	public class EXMLNode
	{
		private readonly Dictionary<string, string> attributes = new Dictionary<string, string>();
		private readonly List<EXMLNode> elements = new List<EXMLNode>();

		public EXMLNode(string name)
		{
			Name = name;
			Text = "";
		}

		public string Name { get; private set; }

		/// <summary>The element's text content.</summary>
		public string Text { get; set; }

		public void AddAttribute(string name, string value)
		{
			attributes[name] = value;
		}

		public void AddElement(EXMLNode element)
		{
			elements.Add(element);
		}

		/// <summary>The direct child elements of that name, in document order.</summary>
		public EXMLNode[] GetElements(string name)
		{
			return elements.FindAll(e => e.Name == name).ToArray();
		}

		/// <summary>The attribute's value, or null when the element has none of that name.</summary>
		public string GetAttribute(string name)
		{
			string value;
			return attributes.TryGetValue(name, out value) ? value : null;
		}

		internal static EXMLNode From(XmlElement element)
		{
			EXMLNode node = new EXMLNode(element.Name);
			node.Text = element.InnerText;
			foreach (XmlAttribute a in element.Attributes)
				node.AddAttribute(a.Name, a.Value);
			foreach (XmlNode child in element.ChildNodes)
				if (child is XmlElement)
					node.AddElement(From((XmlElement)child));
			return node;
		}
	}

	public static class EXMLParser
	{
		/// <summary>Parses the XML file and returns its root element.</summary>
		public static EXMLNode EXMLParse(string fileName)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(fileName);
			return EXMLNode.From(doc.DocumentElement);
		}
	}
}
