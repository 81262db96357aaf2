using System;
using System.Collections;
using System.Net;
using Minonex.Lib.DataBase;
using Minonex.WVH;

namespace Minonex.ProvEngine
{
	/// <summary>
	/// The static IP addresses the ISP hands out, in the tables Scope and IPAddress of the
	/// configuration database: a scope is a named range of a subnet, holding the addresses added to
	/// it; each address is free, allocated or reserved (IPAddressStatus), with the description given
	/// when it was allocated or reserved. The tables keep an address as text and as a number in
	/// network order, so ranges compare; ScopeData.StartIP and EndIP carry the number in the order
	/// IPAddress.Address gives (first byte lowest), the control panel's "real" order.
	/// </summary>
	public class IPManager : IDisposable
	{
		const string SCOPE = "Scope", IP = "IPAddress";
		readonly DBManager db;

		public IPManager(DBManager db)
		{
			this.db = db;
		}

		public void Dispose()
		{
			db.close();
		}

		static long Number(string ip)
		{
			byte[] b = IPAddress.Parse(ip).GetAddressBytes();
			return ((long)b[0] << 24) | ((long)b[1] << 16) | ((long)b[2] << 8) | b[3];
		}

		static string Text(long n)
		{
			return string.Format("{0}.{1}.{2}.{3}", (n >> 24) & 255, (n >> 16) & 255, (n >> 8) & 255, n & 255);
		}

		static long RealOrder(long n)
		{
			return ((n >> 24) & 255) | (((n >> 16) & 255) << 8) | (((n >> 8) & 255) << 16) | ((n & 255) << 24);
		}

		static ScopeInfo Info(Hashtable row)
		{
			ScopeData d = new ScopeData();
			d.ID = Convert.ToInt32(row["ID"]);
			d.Name = (string)row["Name"];
			d.SubnetMaskIPAddress = row["SubnetMaskIPAddress"] as string;
			d.StartIPAddress = (string)row["StartIPAddress"];
			d.EndIPAddress = (string)row["EndIPAddress"];
			d.StartIP = RealOrder(Convert.ToInt64(row["StartIP"]));
			d.EndIP = RealOrder(Convert.ToInt64(row["EndIP"]));
			d.TotalIPAddresses = Convert.ToInt64(row["TotalIPAddresses"]);
			ScopeInfo info = new ScopeInfo();
			info.scope = d;
			return info;
		}

		int Count(string table, params object[] where)
		{
			DBManager.CountSelect c = new DBManager.CountSelect(table, where);
			db.ExecuteBatch(c);
			return c.count;
		}

		static SearchObject With(SearchObject search, string order, params object[] pairs)
		{
			SearchObject s = new SearchObject();
			if (search != null)
			{
				s.Search.AddRange(search.Search);
				s.OrderBy.AddRange(search.OrderBy);
				s.Limit = search.Limit;
			}
			for (int i = 0; i + 1 < pairs.Length; i += 2) s.AddComparison((string)pairs[i], pairs[i + 1]);
			if (s.OrderBy.Count == 0) s.OrderBy.Add(new SearchOrder(order, true));
			return s;
		}

		void Atomic(Action work)
		{
			db.beginTransaction();
			try
			{
				work();
				db.commitTransaction();
			}
			catch
			{
				db.rollbackTransaction();
				throw;
			}
		}

		/// <summary>Adds the addresses start..end the scope lacks; with a mask (not 0), not the subnet's own address nor its broadcast address.</summary>
		void Add(int scope, long start, long end, long mask)
		{
			if (end < start) throw new InvalidRangeException(Text(start), Text(end));
			Hashtable have = new Hashtable();
			foreach (Hashtable row in db.select(IP, new object[] { "ScopeID", scope }))
				have[Convert.ToInt64(row["IP"])] = true;
			long host = ~mask & 0xFFFFFFFFL;
			for (long n = start; n <= end; n++)
			{
				if (have.ContainsKey(n) || (mask != 0 && host > 1 && ((n & host) == 0 || (n & host) == host))) continue;
				Hashtable row = new Hashtable();
				row["ScopeID"] = scope;
				row["IPAddress"] = Text(n);
				row["IP"] = n;
				row["Status"] = IPAddressStatus.UNASSIGNED;
				db.ExecuteBatch(new DBManager.Insert(IP, row));
			}
		}

		/// <summary>Sets the scope's range to cover its addresses (and start..end) and its count of them.</summary>
		void Recount(int scope, long start, long end)
		{
			foreach (Hashtable row in db.select(IP, new object[] { "ScopeID", scope }))
			{
				start = Math.Min(start, Convert.ToInt64(row["IP"]));
				end = Math.Max(end, Convert.ToInt64(row["IP"]));
			}
			db.update(SCOPE, new object[] { "StartIPAddress", Text(start), "StartIP", start, "EndIPAddress", Text(end), "EndIP", end,
				"TotalIPAddresses", Count(IP, "ScopeID", scope) }, new object[] { "ID", scope });
		}

		/// <summary>The scopes the search finds (ordered by name); available: only those with a free address.</summary>
		public ScopeInfoList GetScopeInfoList(SearchObject search, bool available)
		{
			ArrayList list = new ArrayList();
			foreach (Hashtable row in db.select(SCOPE, With(search, "Name")))
				if (!available || Count(IP, "ScopeID", row["ID"], "Status", IPAddressStatus.UNASSIGNED) > 0)
					list.Add(Info(row));
			ScopeInfoList l = new ScopeInfoList();
			l.scopes = (ScopeInfo[])list.ToArray(typeof(ScopeInfo));
			l.totalCount = l.scopes.Length;
			return l;
		}

		/// <summary>The scope's addresses the search finds, in address order.</summary>
		public IPAddressDataCollection GetIPAddressDataCollection(SearchObject search, ScopeKey sKey)
		{
			SearchObject s = With(search, "IP", "ScopeID", sKey.ID);
			DataSelect select = new DataSelect(new DBManager.TableSpec(IP), s, typeof(IPAddressData));
			db.ExecuteBatch(select);
			IPAddressDataCollection c = new IPAddressDataCollection();
			c.items = (IPAddressData[])select.result;
			c.totalCount = Count(IP, "ScopeID", sKey.ID);
			return c;
		}

		/// <summary>The scope of the key, or every scope when the key names none.</summary>
		public ScopeInfo[] GetScopeInfoArray(ScopeKey sKey)
		{
			object[] where = sKey == null || !sKey.isIDSet() ? new object[0] : new object[] { "ID", sKey.ID };
			return Array.ConvertAll(db.select(SCOPE, With(null, "Name", where)), Info);
		}

		/// <summary>
		/// Adds a scope for its start..end; addIPs: with its addresses, all of them (completeRange)
		/// or the host addresses of its subnet only.
		/// </summary>
		public void AddScope(ScopeData sd, bool addIPs, bool completeRange)
		{
			long start = Number(sd.StartIPAddress), end = Number(sd.EndIPAddress);
			if (end < start) throw new InvalidRangeException(sd.StartIPAddress, sd.EndIPAddress);
			Atomic(() =>
			{
				Hashtable row = new Hashtable();
				row["Name"] = sd.Name;
				row["SubnetMaskIPAddress"] = sd.SubnetMaskIPAddress;
				row["StartIPAddress"] = sd.StartIPAddress;
				row["EndIPAddress"] = sd.EndIPAddress;
				row["StartIP"] = start;
				row["EndIP"] = end;
				row["TotalIPAddresses"] = 0;
				DBManager.SaveInsert insert = new DBManager.SaveInsert(SCOPE, row);
				db.ExecuteBatch(insert);
				sd.ID = Convert.ToInt32(insert.var.Var);
				if (addIPs) Add(sd.ID, start, end, completeRange ? 0 : Number(sd.SubnetMaskIPAddress));
				Recount(sd.ID, start, end);
			});
		}

		/// <summary>Changes a scope's name and subnet mask.</summary>
		public void UpdateScope(ScopeInfo si)
		{
			db.update(SCOPE, new object[] { "Name", si.scope.Name, "SubnetMaskIPAddress", si.scope.SubnetMaskIPAddress },
				new object[] { "ID", si.scope.ID });
		}

		/// <summary>Removes a scope with its addresses.</summary>
		public void DeleteScope(ScopeKey sKey)
		{
			Atomic(() =>
			{
				db.delete(IP, new object[] { "ScopeID", sKey.ID });
				db.delete(SCOPE, new object[] { "ID", sKey.ID });
			});
		}

		/// <summary>Adds the addresses startIP..endIP the scope lacks; its range grows to cover them.</summary>
		public void AddIP(ScopeKey sKey, string startIP, string endIP)
		{
			long start = Number(startIP), end = Number(endIP);
			Atomic(() =>
			{
				Add(sKey.ID, start, end, 0);
				Recount(sKey.ID, start, end);
			});
		}

		/// <summary>Removes the addresses; their scopes' counts follow.</summary>
		public void DeleteIPs(string[] ips)
		{
			Atomic(() =>
			{
				Hashtable[] rows = db.select(IP, new object[] { "IPAddress", ips });
				db.delete(IP, new object[] { "IPAddress", ips });
				foreach (Hashtable row in rows)
					db.update(SCOPE, new object[] { "TotalIPAddresses", Count(IP, "ScopeID", row["ScopeID"]) }, new object[] { "ID", row["ScopeID"] });
			});
		}

		/// <summary>
		/// Allocates the lowest free address of the scopes of the subnet (subnetIP masked with
		/// subnetMask); it keeps the description.
		/// </summary>
		public IPAddressData AllocateIP(string subnetMask, string subnetIP, string description)
		{
			long mask = Number(subnetMask), subnet = Number(subnetIP) & mask;
			ArrayList scopes = new ArrayList();
			foreach (Hashtable row in db.select(SCOPE))
				if (row["SubnetMaskIPAddress"] is string && Number((string)row["SubnetMaskIPAddress"]) == mask &&
					(Convert.ToInt64(row["StartIP"]) & mask) == subnet)
					scopes.Add(row["ID"]);
			IPAddressData ip = null;
			Atomic(() =>
			{
				SearchObject s = new SearchObject();
				s.AddComparison("ScopeID", scopes);
				s.AddComparison("Status", IPAddressStatus.UNASSIGNED);
				s.OrderBy.Add(new SearchOrder("IP", true));
				s.Limit = 1;
				DataSelect select = new DataSelect(new DBManager.TableSpec(IP, "UPDLOCK"), s, typeof(IPAddressData));
				db.ExecuteBatch(select);
				if (select.result.Length == 0) return;
				ip = (IPAddressData)select.result.GetValue(0);
				ip.Status = IPAddressStatus.ASSIGNED;
				ip.Description = description;
				db.update(IP, new object[] { "Status", ip.Status, "Description", description }, new object[] { "ID", ip.ID });
			});
			if (ip == null) throw new SDPException("No free IP address in the subnet {0}/{1}", subnetIP, subnetMask);
			return ip;
		}

		/// <summary>Frees an allocated address.</summary>
		public void ReleaseIP(string ip)
		{
			db.update(IP, new object[] { "Status", IPAddressStatus.UNASSIGNED, "Description", null },
				new object[] { "IPAddress", ip, "Status", IPAddressStatus.ASSIGNED });
		}

		/// <summary>Reserves the addresses that are not allocated (reserve), with the description, or frees the reserved ones (!reserve).</summary>
		public void ReserveIPAddress(string[] ips, bool reserve, string description)
		{
			if (reserve)
			{
				SearchObject notAllocated = new SearchObject();
				notAllocated.AddComparison("IPAddress", ips);
				notAllocated.AddComparison(new Comparison("Status", CompareType.IS_NOT_EQUAL, IPAddressStatus.ASSIGNED));
				db.update(IP, new object[] { "Status", IPAddressStatus.RESERVED, "Description", description }, notAllocated);
			}
			else
				db.update(IP, new object[] { "Status", IPAddressStatus.UNASSIGNED, "Description", null },
					new object[] { "IPAddress", ips, "Status", IPAddressStatus.RESERVED });
		}

		/// <summary>How many scopes and addresses there are, and how many addresses are allocated, reserved and free.</summary>
		public ScopeSummary GetScopeSummary()
		{
			ScopeSummary s = new ScopeSummary();
			s.TotalScopes = Count(SCOPE);
			s.TotalIPAddresses = Count(IP);
			s.AssignedIPAddresses = Count(IP, "Status", IPAddressStatus.ASSIGNED);
			s.ReservedIPAddresses = Count(IP, "Status", IPAddressStatus.RESERVED);
			s.FreeIPAddresses = Count(IP, "Status", IPAddressStatus.UNASSIGNED);
			return s;
		}

		/// <summary>The scope holding the address, else the scope whose range covers it.</summary>
		public ScopeInfo GetScopeInfoForIPAddress(string ip)
		{
			Hashtable[] rows = db.select(IP, new object[] { "IPAddress", ip });
			if (rows.Length > 0) return Info(db.singleSelect(SCOPE, (string[])null, new object[] { "ID", rows[0]["ScopeID"] }));
			SearchObject s = new SearchObject();
			s.AddComparison(new Comparison("StartIP", CompareType.LESSEQUAL, Number(ip)));
			s.AddComparison(new Comparison("EndIP", CompareType.GREATEREQUAL, Number(ip)));
			return Info(db.singleSelect(SCOPE, (string[])null, s));
		}
	}
}
