// Stand-in for WMI, Windows' management service (System.Management), which Mono does not implement:
// the members the control panel calls. It answers the WQL "select * from <class> [where <property>=<value>
// and ...]" from this machine: class Win32_NetworkAdapterConfiguration, one instance per network interface
// (IPAddress, IPEnabled, DHCPEnabled from a DHCP lease of the interface, DefaultIPGateway from /proc/net/route,
// DNSServerSearchOrder from /etc/resolv.conf), the loopback aside as in WMI. An object got by its path
// (win32_logicaldisk, Windows' drives) is none of these: Get finds nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace System.Management
{
	public class ManagementException : SystemException
	{
		public ManagementException(string message) : base(message) { }
	}

	public class ManagementScope
	{
		public ManagementScope(string path) { }
	}

	public class ObjectQuery
	{
		internal string Text;
		public ObjectQuery(string query) { Text = query; }
	}

	public class ManagementObject
	{
		readonly Hashtable properties = new Hashtable(StringComparer.OrdinalIgnoreCase);

		internal ManagementObject() { }

		public ManagementObject(string path) { }

		public object this[string name]
		{
			get { return properties[name]; }
		}

		/// <summary>The object at a path: the only class held here is searched, never got by path, so none is found.</summary>
		public void Get()
		{
			throw new ManagementException("Not found");
		}

		internal static IEnumerable<ManagementObject> Instances(string className)
		{
			if (!className.Equals("Win32_NetworkAdapterConfiguration", StringComparison.OrdinalIgnoreCase)) yield break;
			string[] dns = File.Exists("/etc/resolv.conf") ? File.ReadAllLines("/etc/resolv.conf").Select(l => l.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
				.Where(f => f.Length > 1 && f[0] == "nameserver").Select(f => f[1]).ToArray() : new string[0];
			// /proc/net/route: Iface, Destination, Gateway (hexadecimal, in the machine's byte order), ...
			string[][] routes = File.ReadAllLines("/proc/net/route").Skip(1).Select(l => l.Split(new[] { '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries)).ToArray();
			foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
				IPInterfaceProperties ip = nic.GetIPProperties();
				IPAddress[] addresses = ip.UnicastAddresses.Select(a => a.Address).OrderBy(a => a.AddressFamily == AddressFamily.InterNetwork ? 0 : 1).ToArray();
				string[] gateways = routes.Where(r => r[0] == nic.Name && r[1] == "00000000")
					.Select(r => new IPAddress(long.Parse(r[2], Globalization.NumberStyles.HexNumber)).ToString()).ToArray();
				int index = ip.GetIPv4Properties() == null ? 0 : ip.GetIPv4Properties().Index;
				ManagementObject o = new ManagementObject();
				o.properties["IPEnabled"] = addresses.Length > 0;
				o.properties["DHCPEnabled"] = File.Exists("/run/systemd/netif/leases/" + index) || File.Exists("/var/lib/dhcp/dhclient." + nic.Name + ".leases");
				o.properties["IPAddress"] = addresses.Length > 0 ? addresses.Select(a => a.ToString()).ToArray() : null;
				o.properties["DefaultIPGateway"] = gateways.Length > 0 ? gateways : null;
				o.properties["DNSServerSearchOrder"] = addresses.Length > 0 && dns.Length > 0 ? dns : null;
				yield return o;
			}
		}
	}

	public class ManagementObjectCollection : IEnumerable
	{
		readonly List<ManagementObject> objects;
		internal ManagementObjectCollection(IEnumerable<ManagementObject> objects) { this.objects = objects.ToList(); }
		public IEnumerator GetEnumerator() { return objects.GetEnumerator(); }
	}

	public class ManagementObjectSearcher
	{
		readonly ObjectQuery query;

		public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query) { this.query = query; }

		/// <summary>The instances of the query's class whose properties equal the values its where clause names.</summary>
		public ManagementObjectCollection Get()
		{
			Match m = Regex.Match(query.Text, @"^\s*select\s+\*\s+from\s+(\w+)(?:\s+where\s+(.*))?$", RegexOptions.IgnoreCase);
			if (!m.Success) throw new ManagementException("Invalid query");
			string[] conditions = m.Groups[2].Success ? Regex.Split(m.Groups[2].Value, @"\s+and\s+", RegexOptions.IgnoreCase) : new string[0];
			return new ManagementObjectCollection(ManagementObject.Instances(m.Groups[1].Value).Where(o => conditions.All(c =>
			{
				string[] kv = c.Split('=');
				return string.Equals(Convert.ToString(o[kv[0].Trim()]), kv[1].Trim().Trim('\'', '"'), StringComparison.OrdinalIgnoreCase);
			})));
		}
	}
}
