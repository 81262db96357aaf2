using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Minonex.WVH;
using Xunit;
using static Minonex.Tests.ProvisioningTests;

namespace Minonex.Tests
{
	// The appliance's network settings page as scripts/start serves it: host and address from the
	// registry (scripts/setup: this machine's address on its default route), gateway and DNS from WMI
	// (stubs/WMI), which answers from this machine.
	[Collection("web")]
	public class NetworkSettingsPageTests
	{
		[Fact]
		public void TheNetworkSettingsShowThisMachinesHostAddressGatewayAndDNS()
		{
			RegistryKey k = Registry.LocalMachine.OpenSubKey(Constants.SDPKEY);
			string fqdn = (string)k.GetValue("ServerFQDN"), ip = (string)k.GetValue("ServerIP"), mask = (string)k.GetValue("ServerMask");
			string[] route = WebApp.Run("ip", "-4 route show default", "/").Item2.Split(' ');
			Assert.Contains(" " + ip + "/", WebApp.Run("ip", "-o -4 addr show dev " + route[4], "/").Item2);
			string dns = File.ReadAllLines("/etc/resolv.conf").First(l => l.StartsWith("nameserver")).Split(' ')[1];
			string page = new SiteAndUserPagesTests.Session(admin, password).Get("ispadmin/appliance/network_settings.aspx");
			Assert.Equal(new[] { fqdn.Split('.')[0], fqdn.Substring(fqdn.Split('.')[0].Length).TrimStart('.'), route[2], dns, "", ip, mask },
				Regex.Matches(page, "<input type=\"text\"(?: value=\"([^\"]*)\")? name=\"\\w+\\$f_").Cast<Match>().Select(m => m.Groups[1].Value).ToArray());
		}
	}
}
