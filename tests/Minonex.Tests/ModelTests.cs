/*
 * Checks model rules directly on the types: key equality and hashing, filling data objects from
 * property nodes, exception details round-tripping through MinonexFormatter, and plugin config
 * defaults and minimum limits.
 */
using System.Collections;
using Minonex.Lib.WVH;
using Minonex.Services.WebHosting;
using Minonex.WVH;
using Minonex.WVH.ServicePlugin;
using Xunit;

namespace Minonex.Tests
{
	// Rules of the model that the engine's tables and the engine host rest on.
	public class ModelTests
	{
		[Fact]
		public void KeysAreEqualByIdOrByTheirNamingColumns()
		{
			Hashtable table = new Hashtable();
			// Fresh keys built the same way find the stored entries, so equality and hashing go by
			// whichever id or name a key was made from.
			table[new OUKey(5)] = "by id";
			table[new OUKey("acme")] = "by name";
			Assert.Equal("by id", table[new OUKey(5)]);
			Assert.Equal("by name", table[new OUKey("acme")]);
			// Equal ids in different key types stay unequal, and ServiceKey compares its version
			// too.
			Assert.NotEqual<Key>(new OUKey(5), new UserKey(5));
			Assert.NotEqual(new ServiceKey("w3svc", "5.0"), new ServiceKey("w3svc", "6.0"));
			Assert.Equal(new object[] { "OUID", 5 }, new OUKey(5).WhereClause);
			Assert.Equal(new OUKey(new UserKey("bob")), new OUKey(new UserKey("bob")));
		}

		[Fact]
		public void DataIsFilledFromPropertyNodes()
		{
			EXMLNode node = new EXMLNode("generalinfo");
			foreach (string[] p in new[] { new[] { "Name", "acme.test" }, new[] { "IsSuspended", "True" }, new[] { "TemplateName", "gold" } })
			{
				EXMLNode prop = new EXMLNode("property");
				prop.AddAttribute("name", p[0]);
				prop.Text = p[1];
				node.AddElement(prop);
			}
			SiteData site = new SiteData(node);
			Assert.Equal("acme.test", site.Name);
			Assert.True(site.IsSuspended);
		}

		[Fact]
		public void ExceptionDetailsCrossTheHostAndComeBack()
		{
			SDPException e = new OrgDoesNotExistException("acme", new System.Exception("inner"));
			e.AddWarning(new System.Exception("late"));
			Assert.Equal("inner", e.InnerException.Message);
			// The exception's Detail XML deserialises back into ExceptionDetails. A new
			// SDPException built from it shows the type name and argument as its message and keeps
			// the warning as a sub-exception.
			ExceptionDetails back = (ExceptionDetails)MinonexFormatter.Deserialize(e.Detail.FirstChild.InnerXml);
			SDPException again = new SDPException(back);
			Assert.Equal("OrgDoesNotExistException: acme", again.Message);
			Assert.True(again.HasSubExns());
		}
	
		[Fact]
		public void PluginConfigReadsSetValuesElseDefaultsAndChecksMinLimits()
		{
			EDictionary config = new EDictionary();
			WebHostingConfig web = (WebHostingConfig)PluginConfig.Map(typeof(WebHostingConfig), config);
			Assert.Equal(25, web.DiskQuota);
			// Map reads through to config rather than copying it: a value set after mapping
			// replaces the default 25 at once.
			config["DiskQuota"] = 0;
			Assert.Equal(0, web.DiskQuota);
			Assert.Contains("DiskQuota", PluginConfig.BelowMinLimit(typeof(WebHostingConfig), config));
			config["DiskQuota"] = 30;
			Assert.DoesNotContain("DiskQuota", PluginConfig.BelowMinLimit(typeof(WebHostingConfig), config));
		}
	}
}
