/*
 * Shows the appliance's network settings in a read-only form. On the first request OnLoad builds
 * the controls and calls LoadForm. LoadForm takes the server IP, mask and fully qualified name
 * from the registry and splits the name into host and domain. It then asks WMI for the static,
 * IP-enabled adapter holding that IP and reads its gateway and DNS servers. The collected values
 * are handed to the form by row key.
 */
using System;
using System.Collections;

using System.Data;
using System.Management;


using Minonex.Lib.UI;
using Minonex.CP.Lib;
using Minonex.CP;
using Minonex.Lib;
using Minonex.Lib.Backend;
using ISPAdminGlobals = Minonex.CP.Lib.ISPAdminGlobals;
using Minonex.Lib.UI.FormTable;


namespace Minonex.CP.ispadmin.appliance
{
	/// <summary>
	/// Page showing the appliance network settings.
	/// </summary>
	public class network_settings : ISPAdminPage
	{
		private NetworkSettingsSummaryTable _utbl;
		public override void RenderForm()
		{
			Html h = new Html();

			_utbl = new NetworkSettingsSummaryTable();
                        _utbl.HasButtons = false;
			
			HelpId = "appliance_network_setting";
			h += _utbl;
			SetHtml(h);
		}
		// networking hostname, domain, ip address, default gateway
		protected override void OnLoad(EventArgs e)
		{
			if (!this.Page.IsPostBack )
			{
				// _utbl is created in RenderForm, so the children must exist before LoadForm runs;
				// postbacks skip the reload.
				this.EnsureChildControls();
				_utbl.LoadForm();
			}
			base.OnLoad (e);
		}
	}
	/// <summary>
	/// Form listing the network settings of the server.
	/// </summary>
	public class NetworkSettingsSummaryTable : FormTable
	{
		protected override void OnInit(EventArgs e)
		{
			Title = _("MSGID_88");
			
			Rows.Add(new TextBoxRow("nhostname", _("MSGID_681")));
			Rows.Add(new TextBoxRow("ndomainName", _("MSGID_821")));
			Rows.Add(new TextBoxRow("DefaultGateWay", _("MSGID_38242B83")));
			Rows.Add(new TextBoxRow("PrimaryDNS", _("MSGID_13BB0729")));
			Rows.Add(new TextBoxRow("SecondaryDNS", _("MSGID_17B0C5C9")));
			Rows.Add(new TextBoxRow("IPAddress", _("MSGID_669")));
			Rows.Add(new TextBoxRow("netmask", _("MSGID_32DEAEFD")));
            


		}

		public void LoadForm()
		{
			Hashtable ht = new Hashtable();
            string ipaddress = RegistryManager.GetValue(Microsoft.Win32.Registry.LocalMachine,"SOFTWARE\\Minonex\\WEBppliance","ServerIP");
				ht["IPAddress"] = ipaddress;

			string netmask = RegistryManager.GetValue(Microsoft.Win32.Registry.LocalMachine,"SOFTWARE\\Minonex\\WEBppliance", "ServerMask");
				ht["netmask"] = netmask;
			string hostname = RegistryManager.GetValue(Microsoft.Win32.Registry.LocalMachine,"SOFTWARE\\Minonex\\WEBppliance","ServerFQDN");

			string _hostname = hostname;
			// The first label is the host and the rest, joined with dots, is the domain:
			// "web.example.com" gives "web" and "example.com", and a name with no dot gives an
			// empty domain because Join takes zero items.
			string[] splithost= _hostname.Split('.');
			hostname = splithost[0];

			ht["nhostname"] = hostname;
			string domainname = String.Join(".", splithost, 1, splithost.Length-1);
			ht["ndomainName"] = domainname;
			string defaultgateway="";
			string PrimaryDNS="";
			string SecondaryDNS="";

            //get default gateway details from backend
               
			ManagementScope ms = new ManagementScope("\\\\Localhost\\root\\cimv2");
			// Only adapters with static addresses are queried, so an address given by DHCP is
			// never matched and the gateway and DNS fields stay empty.
			ObjectQuery oq=new ObjectQuery("select * from Win32_NetworkAdapterConfiguration where IPEnabled=true and DHCPEnabled=false");
			ManagementObjectSearcher mos = new ManagementObjectSearcher(ms,oq);
			ManagementObjectCollection moc = mos.Get();
			bool flag = false;
			// flag turns true on the first adapter whose address list contains the registry IP,
			// and both branches below then break out, so only that adapter is read.
			foreach (ManagementObject mo in moc)
			{
                    ArrayList ary=new ArrayList((string[])mo["IPAddress"]);
                    foreach(string s in ary)
                    {
                        if(s== ipaddress)
                        {
                            flag=true;
                            break;
                        }
                    }
                    if(flag)
                    {
                         string[] strGateway = (string[])mo["DefaultIPGateway"];
                         // If the adapter has no gateway, the default gateway stays empty.
                         if (strGateway != null && strGateway.Length > 0)
                             defaultgateway = strGateway[0];
                         try
                         {
                               // The first two DNS entries become primary and secondary. With a
                               // single entry, strDNS[1] throws, the catch keeps the primary, and
                               // the secondary stays empty; with no list, neither is set.
                               string[] strDNS = (string[]) mo["DNSServerSearchOrder"];
                               PrimaryDNS = strDNS[0];
                               SecondaryDNS = strDNS[1];
                               break;
                         }
                         catch
                         {
                             break;
                         }
                    }
			}
			ht["DefaultGateWay"] = defaultgateway;
			ht["PrimaryDNS"] = PrimaryDNS;
			ht["SecondaryDNS"] = SecondaryDNS;
			SetFormProperties(ht);
		}
	}
}
