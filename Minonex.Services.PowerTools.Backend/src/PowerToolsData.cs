using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Xml;
using Minonex.WVH;

namespace Minonex.Services.PowerTools.Backend
{
	[Serializable]
	public class PowerToolTypeKey : Key
	{
		public PowerToolTypeKey() {}
		public PowerToolTypeKey(int id) : base(id) {}
		protected override string PrimaryKey { get { return "TypeID"; } }
		protected override string Table { get { return "PowerToolType"; } }
	}

	/// <summary>Names a site's power tool (a row of PowerTool).</summary>
	[Serializable]
	public class PowerToolKey2 : Key
	{
		public PowerToolKey2() {}
		public PowerToolKey2(int id) : base(id) {}
		protected override string PrimaryKey { get { return "PTID"; } }
		protected override string Table { get { return "PowerTool"; } }
	}

	[Serializable]
	public class PowerToolInstanceKey : Key
	{
		public PowerToolInstanceKey() {}
		public PowerToolInstanceKey(int id) : base(id) {}
		protected override string PrimaryKey { get { return "InstanceID"; } }
		protected override string Table { get { return "PowerToolInstance"; } }
	}

	/// <summary>A kind of power tool offered. Data is its descriptor (see PowerToolXMLData).</summary>
	[Serializable]
	public class PowerToolTypeData : Minonex.WVH.Data
	{
		public const string TABLE_NAME = "PowerToolType";
		public const string PRIMARY_KEY = "TypeID";
		public PowerToolTypeKey TypeID;
		public string Name;
		public string Version;
		public string DisplayName;
		public string Description;
		public string IconMimeType;
		public string URL;
		public int Status;
		public string Data;

		/// <summary>The descriptor's &lt;dependinglist&gt; element as XML (an empty one when it has none).</summary>
		public string DependingList
		{
			get
			{
				XmlNode list = Data == null ? null : PowerToolXMLData.Parse(new StringReader(Data)).SelectSingleNode("dependinglist");
				return list == null ? "<dependinglist />" : list.OuterXml;
			}
		}
	}

	/// <summary>A power tool a site may install (a row of PowerTool, read with its kind's names and the site's instance count).</summary>
	[Serializable]
	public class PowerToolData : Minonex.WVH.Data
	{
		public const string TABLE_NAME = "PowerTool";
		public const string VIEW_NAME = "v_PowerTool";
		public const string PRIMARY_KEY = "PTID";
		public PowerToolKey2 PTID;
		public OUKey OUID;
		public PowerToolTypeKey TypeID;
		public string Name;
		public string Version;
		public string DisplayName;
		public string Description;
		public string IconMimeType;
		public string URL;
		public int Status;
		public int InstanceCount;
	}

	/// <summary>
	/// A power tool installed on a site: InstanceData is its settings (MinonexFormatter text of a
	/// dictionary); Name, Version, DisplayName and ToolData (the descriptor) come from its kind.
	/// </summary>
	[Serializable]
	public class PowerToolInstanceData : Minonex.WVH.Data
	{
		public const string TABLE_NAME = "PowerToolInstance";
		public const string VIEW_NAME = "v_PowerToolInstance";
		public const string PRIMARY_KEY = "InstanceID";
		public PowerToolInstanceKey InstanceID;
		public OUKey OUID;
		public string OUName;
		public PowerToolTypeKey TypeID;
		public string InstanceDescription;
		public string InstanceData;
		public string Name;
		public string Version;
		public string DisplayName;
		public string ToolData;

		public PowerToolInstanceData() {}

		/// <summary>The instance ToHashtable gave.</summary>
		public PowerToolInstanceData(Hashtable values)
		{
			foreach (DictionaryEntry e in values)
			{
				FieldInfo f = GetType().GetField((string)e.Key);
				if (f != null) f.SetValue(this, e.Value);
			}
		}

		/// <summary>The fields by name.</summary>
		public Hashtable ToHashtable()
		{
			Hashtable values = new Hashtable();
			foreach (FieldInfo f in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) values[f.Name] = f.GetValue(this);
			return values;
		}
	}

	/// <summary>
	/// A tool's descriptor: &lt;powertool key="…"&gt; whose key names the tool's package for the back-end
	/// server, with its &lt;dependinglist&gt; and (read by the server) its options and actions.
	/// </summary>
	public class PowerToolXMLData
	{
		public string Key;
		public PowerToolDependingList DependingList;

		public PowerToolXMLData(TextReader xml)
		{
			XmlNode root = Parse(xml);
			Key = root.Attributes["key"].Value;
			DependingList = new PowerToolDependingList(root.SelectSingleNode("dependinglist"));
		}

		/// <summary>The descriptor of the instance's kind.</summary>
		public PowerToolXMLData(PowerToolInstanceData instance) : this(new StringReader(instance.ToolData)) {}

		internal static XmlNode Parse(TextReader xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(xml);
			return doc.SelectSingleNode("/powertool");
		}
	}

	/// <summary>What a tool needs of the site: component name -> (configuration name -> value), from &lt;dependinglist&gt;&lt;w3svc EnableDotNet="true" /&gt;…</summary>
	public class PowerToolDependingList
	{
		public Hashtable scht = new Hashtable();

		public PowerToolDependingList(XmlNode list)
		{
			if (list == null) return;
			foreach (XmlNode component in list.SelectNodes("*"))
			{
				Hashtable config = new Hashtable();
				foreach (XmlAttribute a in component.Attributes) config[a.Name] = a.Value;
				scht[component.Name] = config;
			}
		}
	}

	[Serializable]
	public class PowerToolImage
	{
		public string MimeType;
		public byte[] Data;
	}
}
