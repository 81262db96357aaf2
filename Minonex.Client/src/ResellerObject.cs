/*
 * Stages edits to one reseller in memory and applies them to Backend.ProvEngine when Save is
 * called. The by-name constructor loads the reseller's services, the servers returned by
 * ListResources and its per-pool quota capacities; the other two constructors prepare a reseller
 * that Save creates with AddReseller. Service changes are tracked as name-plus-letter entries in
 * resellerservicesstatus. Capacity changes are tracked as delegate and revoke amounts on Capacity
 * entries or in the two lists SetCapacity builds. Server changes are Delegated flags compared with
 * a load-time snapshot. A successful Save reloads from the backend, while RemoveReseller makes the
 * next Save delete the reseller instead.
 */
using System;
using Minonex.WVH;
using System.Web;
using System.Collections;
using Minonex.ResourceManager;
using Minonex.Lib.DataBase;


namespace Minonex.Client
{



    /// <summary>
    /// One instance covers one reseller, keyed by ouid; no change is sent to the backend until
    /// Save.
    /// </summary>
    public class ResellerObject
    {
        /// <summary>
        /// This holds one quota of one service in one pool. The effective limit is initvalue -
        /// revokevalue + delegatevalue. For example, a loaded limit of 10 with 5 delegated reports
        /// 15.
        /// </summary>
        private struct Capacity
        {
            public string ServiceName;
            public string ServiceVer;
            /// <summary>
            /// Save groups entries by this pool's name and passes the pool of the last entry in
            /// each group to the backend.
            /// </summary>
            public PoolData pool;
            public string quota;
            /// <summary>
            /// Object sent to DelegateCapacity or RevokeCapacity; Save overwrites its limit with
            /// delegatevalue or revokevalue just before sending, and its isFinite flag carries an
            /// unlimited setting.
            /// </summary>
            public QuotaData quotadata;
            public QuotaGroupData quotagroupdata;
            /// <summary>
            /// Limit as read from the backend; none of the staging methods change it.
            /// </summary>
            public double initvalue;
            /// <summary>
            /// AddCapacity accumulates into this; SetCapacity instead stores the difference between
            /// the requested and the stored limit in its own list copy.
            /// </summary>
            public double delegatevalue;
            /// <summary>
            /// RevokeCapacity accumulates into this, or sets it to the whole limit when asked for
            /// "-1" on a finite quota.
            /// </summary>
            public double revokevalue;
        }

        /// <summary>
        /// Snapshot of one resource from ListResources. Status is "Dedicated" when it has a child
        /// resource, "Shared" when it has allocations (this wins over Dedicated) and "Free"
        /// otherwise.
        /// </summary>
        public struct Server
        {
            public int ServerId;
            public string ServerName;
            public string Status;
            public string ServiceName;
            public string ServiceVer;
            public int ServiceId;
            /// <summary>
            /// Child resource id recorded at load; Save undelegates through this id when Delegated
            /// goes from true to false.
            /// </summary>
            public int DedicatedToResourceID;
            public string DedicatedToResourcename;
            public int PoolId;
            public string PoolName;
            /// <summary>
            /// True at load only for resources with a child; AddServer and RemoveServer change it,
            /// and Save acts where it differs from the _Servers copy.
            /// </summary>
            public bool Delegated;
        };

        /// <summary>
        /// Current and loaded enable states; Save suspends or resumes only when the two differ.
        /// </summary>
        private bool flagEnableReseller = false;
        private bool flagEnableResellerOrignal = true;

        private CreateResellerInfo resinfo;
        private UserData userdata;
        public ResellerData resellerdata;
        /// <summary>
        /// Key passed to GetResellerInfo and DeleteReseller: the given name for a loaded reseller,
        /// and for a new one the short name in appliance mode or the name otherwise.
        /// </summary>
        private string ouid = "";
        /// <summary>
        /// Selects Save's path: false creates the reseller with AddReseller, true applies changes
        /// to an existing one.
        /// </summary>
        private bool flagResellerCreated = false;

        /// <summary>
        /// Loaded and current sub-reseller setting; Save sends true whenever the loaded value was
        /// true.
        /// </summary>
        private bool flagEnableSubReseller = false;
        private bool flagEnableSubResellerOrignal = false;

        /// <summary>
        /// AdministrativeAccess as loaded and as set through EnableControlPanel; only the current
        /// value is sent by Save.
        /// </summary>
        private bool flagAdminAcess = false;
        private bool flagAdminAcessOrignal = false;

        /// <summary>
        /// Scratch array overwritten for each pool inside ReadCapacity.
        /// </summary>
        ResellerServiceInfo[] capacityList = null;
        /// <summary>
        /// All Capacity entries of every pool, in the order ReadCapacity produced them; SetCapacity
        /// relies on the same index naming the same quota in DelegateCapacityList and
        /// RevokeCapacityList.
        /// </summary>
        ArrayList capacitylist = null;

        ResourceDetailsList resource_list = null;
        /// <summary>
        /// Services as loaded from the backend; Save looks up the ResellerServiceID of a removed
        /// service here, since RemoveService drops it from resinfo.Services.
        /// </summary>
        ResellerServiceInfo[] _sb = null;
        /// <summary>
        /// Pools read by the parameterless ReadCapacity; every capacity section of Save iterates
        /// over these.
        /// </summary>
        PoolDataList poollist = null;
        /// <summary>
        /// Copy of Servers taken at load and not edited afterwards, used by Save to find which
        /// Delegated flags changed.
        /// </summary>
        ArrayList _Servers = null;
        public ArrayList Servers;

        /// <summary>
        /// Set by AddCapacity and RevokeCapacity respectively and cleared on reload; each enables
        /// one capacity section of Save.
        /// </summary>
        bool del = false;
        bool undel = false;
        /// <summary>
        /// Set by RemoveReseller; makes Save delete the reseller and skip every other change.
        /// </summary>
        bool removefalg = false;
        ResellerPlanInfo resellerplaninfo = null;
        /// <summary>
        /// Service list from the backend; RemoveService and Save map service key IDs to names and
        /// versions through it.
        /// </summary>
        public ServiceInfo[] sinfolist = null;
        /// <summary>
        /// Each ResellerObject keeps its own status list; each constructor and each reload
        /// replaces it.
        /// </summary>
        ArrayList resellerservicesstatus = null;
        /// <summary>
        /// Built afresh by each SetCapacity call from a second pair of backend reads, so their
        /// QuotaData objects are separate from those in capacitylist.
        /// </summary>
        ArrayList DelegateCapacityList;
        ArrayList RevokeCapacityList;
        /// <summary>
        /// Set by SetCapacity branches and cleared only by reload or NullifyThisObject.
        /// </summary>
        bool blnRevokeCapacity = false;
        bool blnDelegateCapacity = false;





        /// <summary>
        /// Produces an object with no reseller key and flagResellerCreated false, so a Save on it
        /// takes the AddReseller path with empty data.
        /// </summary>
        public ResellerObject()
        {

            this.NullifyThisObject();
        }

        /// <summary>
        /// Loads an existing reseller by name, along with the backend's resource list, service list
        /// and capacities, and records loaded settings twice so Save can tell what changed.
        /// </summary>
        public ResellerObject(string ResellerName)
        {
            //return the ResellerObject for Given reseller name

            //Read all data from backend and prepare the object
            ResellerInfo data = Backend.ProvEngine.GetResellerInfo(new OUKey(ResellerName));

            this.resinfo = new CreateResellerInfo();
            this.resinfo.Services = Util.ResellerServiceInfoToCreateResellerServiceInfo(data.Services);
            this.resinfo.Reseller = data.Reseller;
            this.resellerdata = this.resinfo.Reseller;
            this.ouid = ResellerName;

            // A separate array is kept because AddService and RemoveService replace
            // resinfo.Services, while Save still needs the loaded ResellerServiceIDs.
            _sb = new ResellerServiceInfo[data.Services.Length];
            data.Services.CopyTo(_sb, 0);



            resource_list = Backend.ProvEngine.ListResources(new Lib.DataBase.SearchObject(), false, false, false);
            Servers = new ArrayList();
            _Servers = new ArrayList();

            // The loop runs to totalCount, so items is expected to hold at least that many
            // entries.
            for (int i = 0; i < resource_list.totalCount; i++)
            {
                Server server = new Server();
                server.ServerId = (int)resource_list.items[i].Resource.id;
                // Example: a resource with a child and three allocations ends as "Shared" yet
                // keeps Delegated true; one with neither ends "Free" with Delegated false.
                if (resource_list.items[i].Resource.childId != null)
                {
                    server.Status = "Dedicated";
					server.DedicatedToResourceID = (int)resource_list.items[i].Resource.childId;
                    server.DedicatedToResourcename = (string)resource_list.items[i].Resource.childName;
                    server.Delegated = true;
                }
                if ((int)resource_list.items[i].Resource.numAllocations != 0)
                {
                    server.Status = "Shared";
                }
                if (server.Status == "" || server.Status == null)
                {
                    server.Status = "Free";
                }
                server.ServerName = resource_list.items[i].Resource.name;
                server.ServiceName = resource_list.items[i].Service.Name;
                server.ServiceVer = resource_list.items[i].Service.Version;
                server.ServiceId = resource_list.items[i].Service.ServiceID.ID;
                server.PoolId = (int)resource_list.items[i].Resource.poolId;
                server.DedicatedToResourcename = resource_list.items[i].Resource.childName;
                server.PoolName = resource_list.items[i].Resource.poolData.name;
                Servers.Add(server);
                // Server is a struct, so this stores an independent copy; later edits to Servers
                // entries leave _Servers unchanged.
                Server serverC = server;
                _Servers.Add(serverC);
            }

            sinfolist = Backend.ProvEngine.GetServiceInfoList();

            // ReadCapacity appends rather than replaces, so the list has to exist first; it also
            // fills poollist.
            capacitylist = new ArrayList();
            this.ReadCapacity();
            undel = false;
            del = false;
            flagResellerCreated = true;
            // IsSuspended is inverted into the enable flag; the Orignal copies hold the loaded
            // values for comparison in Save.
            flagEnableReseller = !resinfo.Reseller.IsSuspended;
            flagEnableResellerOrignal = !resinfo.Reseller.IsSuspended;
            flagAdminAcess = resinfo.Reseller.AdministrativeAccess;
            flagAdminAcessOrignal = resinfo.Reseller.AdministrativeAccess;
            flagEnableSubResellerOrignal = resinfo.Reseller.EnableSubResellers;
            flagEnableSubReseller = resinfo.Reseller.EnableSubResellers;
            ServiceInfo[] ssd = Backend.ProvEngine.GetServiceInfoList();
            resellerservicesstatus = new ArrayList();
            for (int i = 0; i < resinfo.Services.Length; i++)
            {
                // Each loaded service starts with status "O"; the name is taken from the service
                // key's WhereClause[1], the same element AddService compares with a service name.
                resellerservicesstatus.Add((string)((Key)resinfo.Services[i].Service).WhereClause[1] + "O");
            }

        }


        /// <summary>
        /// Prepares a new reseller with no services; Save will create it with AddReseller using
        /// resellerdata and userdata. capacitylist, poollist and Servers keep their null initial
        /// values here.
        /// </summary>
        public ResellerObject(ResellerData resellerdata, UserData userdata)
        {
            //returns a ResellerObject that is ready to be saved to create an Reseller based on rdata.

            this.resinfo = new CreateResellerInfo();
            resinfo.Reseller = resellerdata;
            resinfo.Services = new CreateResellerServiceInfo[0];
            this.userdata = userdata;
            this.resellerdata = resellerdata;
            if (Constants.APPLIANCE_MODE == true)
            {
                this.ouid = resellerdata.ShortName;
            }
            else
            {
                this.ouid = resellerdata.Name;
            }
            flagResellerCreated = false;
            // Statuses stay empty, because AddService records a status only once
            // flagResellerCreated is true.
            resellerservicesstatus = new ArrayList();
            sinfolist = Backend.ProvEngine.GetServiceInfoList();

        }

        /// <summary>
        /// Prepares a new reseller whose service list comes from the named reseller template; like
        /// the two-argument constructor it leaves the capacity and server members null.
        /// </summary>
        public ResellerObject(string TemplateName, ResellerData resellerdata, UserData userdata)
        {
            //returns a ResellerObject that is customized from Template and ready to be saved to create 
            //an Reseller based on rdata and template.
            if (TemplateName != "")
            {
                // Reached for any name other than the empty string, including null.
                resellerplaninfo = Backend.ProvEngine.GetResellerTemplateInfo(new PlanDefKey(TemplateName, "Reseller"));
            }
            else
            {
                throw new Exception("Invalid Template Name");
            }

            this.resinfo = new CreateResellerInfo();
            resinfo.Reseller = resellerdata;
            this.userdata = userdata;
            this.resellerdata = resellerdata;
            if (Constants.APPLIANCE_MODE == true)
            {
                this.ouid = resellerdata.ShortName;
            }
            else
            {
                this.ouid = resellerdata.Name;
            }
            flagResellerCreated = false;
            // The template's services are converted here; their statuses are set to "O" below even
            // though the reseller does not exist yet.
            resinfo.Services = Util.CreateResellerServiceInfo(this.resellerplaninfo);

            sinfolist = Backend.ProvEngine.GetServiceInfoList();

            ServiceInfo[] sis = Backend.ProvEngine.GetServiceInfoList();
            resellerservicesstatus = new ArrayList();
            for (int i = 0; i < resinfo.Services.Length; i++)
            {
                resellerservicesstatus.Add((string)((Key)resinfo.Services[i].Service).WhereClause[1] + "O");
            }
        }



        /// <summary>
        /// Flattens the reseller's capacity in every pool into Capacity entries: one per quota of
        /// each service and one per quota of each of its service components, all with zero delegate
        /// and revoke amounts. Example: two pools, each returning one service with three quotas and
        /// one component with two, give ten entries.
        /// </summary>
        private void ReadCapacity()
        {
            poollist = (PoolDataList)Backend.ProvEngine.ListPools(new SearchObject());

            for (int i = 0; i < poollist.totalCount; i++)
            {
                // Overwrites the capacityList field for each pool.
                capacityList = Backend.ProvEngine.GetResellerCapacity(this.resinfo.Reseller.OUID, poollist.items[i]);
                for (int j = 0; j < capacityList.Length; j++)
                {
                    for (int k = 0; k < capacityList[j].Quotas.Length; k++)
                    {
                        Capacity c;
                        c.ServiceName = capacityList[j].Service.ServiceName;
                        c.ServiceVer = capacityList[j].Service.ServiceVersion;
                        c.quota = capacityList[j].Quotas[k].quotaTypeData.name;
                        c.quotadata = new QuotaData(capacityList[j].Quotas[k]);
                        c.initvalue = capacityList[j].Quotas[k].limit;
                        c.pool = poollist.items[i];
                        c.revokevalue = 0.0;
                        c.delegatevalue = 0.0;
                        c.quotagroupdata = capacityList[j].Quotas[k].quotaGroupData;
                        capacitylist.Add(c);
                    }
                    // Component quotas are tagged with the parent service's name and version, so
                    // the same lookups find them as find the service's own quotas.
                    for (int k = 0; k < capacityList[j].ServiceComponents.Length; k++)
                    {
                        for (int l = 0; l < capacityList[j].ServiceComponents[k].Quotas.Length; l++)
                        {
                            Capacity c;
                            c.ServiceName = capacityList[j].Service.ServiceName;
                            c.ServiceVer = capacityList[j].Service.ServiceVersion;
                            c.quota = capacityList[j].ServiceComponents[k].Quotas[l].quotaTypeData.name;
                            c.quotadata = new QuotaData(capacityList[j].ServiceComponents[k].Quotas[l]);
                            c.initvalue = capacityList[j].ServiceComponents[k].Quotas[l].limit;
                            c.revokevalue = 0.0;
                            c.delegatevalue = 0.0;
                            c.quotagroupdata = capacityList[j].ServiceComponents[k].Quotas[l].quotaGroupData;
                            c.pool = poollist.items[i];
                            capacitylist.Add(c);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Same walk as ReadCapacity, but into the caller's list and with a local pool list,
        /// leaving poollist untouched. SetCapacity relies on this producing entries in the same
        /// order as capacitylist, which holds while the backend returns the same pools and
        /// capacities in the same order.
        /// </summary>
        private void ReadCapacity(ref ArrayList alCapacitylist)
        {
            PoolDataList poollist = (PoolDataList)Backend.ProvEngine.ListPools(new SearchObject());

            for (int i = 0; i < poollist.totalCount; i++)
            {
                ResellerServiceInfo[] capList = Backend.ProvEngine.GetResellerCapacity(this.resinfo.Reseller.OUID, poollist.items[i]);
                for (int j = 0; j < capList.Length; j++)
                {
                    for (int k = 0; k < capList[j].Quotas.Length; k++)
                    {
                        Capacity c;
                        c.ServiceName = capList[j].Service.ServiceName;
                        c.ServiceVer = capList[j].Service.ServiceVersion;
                        c.quota = capList[j].Quotas[k].quotaTypeData.name;
                        c.quotadata = new QuotaData(capList[j].Quotas[k]);
                        c.initvalue = capList[j].Quotas[k].limit;
                        c.pool = poollist.items[i];
                        c.revokevalue = 0.0;
                        c.delegatevalue = 0.0;
                        c.quotagroupdata = capList[j].Quotas[k].quotaGroupData;
                        alCapacitylist.Add(c);
                    }
                    for (int k = 0; k < capList[j].ServiceComponents.Length; k++)
                    {
                        for (int l = 0; l < capList[j].ServiceComponents[k].Quotas.Length; l++)
                        {
                            Capacity c;
                            c.ServiceName = capList[j].Service.ServiceName;
                            c.ServiceVer = capList[j].Service.ServiceVersion;
                            c.quota = capList[j].ServiceComponents[k].Quotas[l].quotaTypeData.name;
                            c.quotadata = new QuotaData(capList[j].ServiceComponents[k].Quotas[l]);
                            c.initvalue = capList[j].ServiceComponents[k].Quotas[l].limit;
                            c.revokevalue = 0.0;
                            c.delegatevalue = 0.0;
                            c.quotagroupdata = capList[j].ServiceComponents[k].Quotas[l].quotaGroupData;
                            c.pool = poollist.items[i];
                            alCapacitylist.Add(c);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Appends a service by name, version and pool to the staged list, with the pool id from
        /// Backend.GetPoolId. For a loaded reseller it also records status "A" for a name not yet
        /// listed, or sets a listed name, such as one marked "R", back to "O".
        /// </summary>
        public void AddService(string ServiceName, string ServiceVer, Hashtable SerConfig, Hashtable SerCompConfig, string PoolName)
        {


            for (int i = 0; i < resinfo.Services.Length; i++)
            {
                // Duplicates are detected by WhereClause[1] and [3] of each service key compared
                // with the name and version; a match throws before anything changes.
                if (((Key)resinfo.Services[i].Service).WhereClause[1].ToString() == ServiceName && ((Key)resinfo.Services[i].Service).WhereClause[3].ToString() == ServiceVer)
                {
                    throw new Exception("Service all ready exist");
                }
            }
            resinfo.Reseller.EnableServices = true;
            // The array is grown by one by copying, with the new service last.
            CreateResellerServiceInfo[] alist = new CreateResellerServiceInfo[resinfo.Services.Length + 1];
            resinfo.Services.CopyTo(alist, 0);

            ServiceInfo sInfo = Backend.ProvEngine.GetServiceInfo(new ServiceKey(ServiceName, ServiceVer));
            alist[resinfo.Services.Length] = Util.ServiceInfoToCreateResellerServiceInfo(sInfo, Backend.GetPoolId(PoolName), SerConfig, SerCompConfig);

            resinfo.Services = alist;


            // Status matching is by name alone, so adding another version of a listed name sets
            // that entry to "O" rather than adding an "A".
            if (flagResellerCreated)
            {
                bool flag = false; int n = 0;
                foreach (String s in (String[])resellerservicesstatus.ToArray(Type.GetType("System.String")))
                {
                    // The trailing status letter is dropped, and the rest must equal the name.
                    if (s.Substring(0, s.Length - 1) == ServiceName)
                    {
                        flag = true; break;
                    }
                    n++;
                }

                if (!flag)
                {
                    resellerservicesstatus.Add(ServiceName + "A");
                }
                else
                {
                    if (resellerservicesstatus.Count > 0)
                        resellerservicesstatus[n] = ServiceName + "O";
                    else
                        resellerservicesstatus.Add(ServiceName + "O");
                }
            }
        }

        /// <summary>
        /// Drops the staged service whose key ID matches a sinfolist entry with the given name and
        /// version; if none matches it throws before resinfo.Services is replaced. The first status
        /// entry with that name is then marked "R" for Save.
        /// </summary>
        public void RemoveService(string ServiceName, string ServiceVer)
        {
            ArrayList a = new System.Collections.ArrayList(resinfo.Services);
            bool flg = false;
            for (int i = 0; i < resinfo.Services.Length; i++)
            {
                for (int j = 0; j < sinfolist.Length; j++)
                {
                    if (sinfolist[j].Service.ServiceID.ID == ((Key)resinfo.Services[i].Service).ID && sinfolist[j].Service.Name == ServiceName && sinfolist[j].Service.Version == ServiceVer)
                    {
                        flg = true;
                        a.RemoveAt(i);
                        break;
                    }
                }
            }


            if (!flg)
                throw new Exception("Either Service Name or Service Version is wrong");

            resinfo.Services = new CreateResellerServiceInfo[a.Count];

            for (int i = 0; i < a.Count; i++)
            {
                resinfo.Services[i] = (CreateResellerServiceInfo)a[i];
            }
            int ji = 0;
            object[] a1 = resellerservicesstatus.ToArray();
            foreach (String s in a1)
            {
                // The status letter is dropped, and the rest must equal the name. Only the first
                // matching entry is marked "R".
                if (s.Substring(0, s.Length - 1) == ServiceName)
                {
                    resellerservicesstatus[ji] = ServiceName + "R";
                    break;
                }
                ji++;
            }
        }

        /// <summary>
        /// A null pool name throws; a pool or service with no entries yields an empty table.
        /// </summary>
        public Hashtable GetCapacity(string ServiceName, string ServiceVer, string PoolName)
        {
            //returns Capacities of a service in the ResellerOject as Hashtable.
            //Capacities are key as [QuotaName] value as [QuotaLimit]

            if (PoolName == null)
                throw new Exception("Invalid pool name");

            Hashtable ht = new Hashtable();
            foreach (Capacity c in capacitylist)
            {
                if (c.pool.name == PoolName)
                {
                    if (c.ServiceName == ServiceName && c.ServiceVer == ServiceVer)
                    {
                        // Unlimited quotas are reported as the string "-1", while limited quotas
                        // are reported as a double. Callers must handle both types. A quota listed
                        // both for the service and for its component is given once, as its first
                        // entry, which the changes act on.
                        if (ht.Contains(c.quota))
                            continue;
                        // Example: initvalue 10 after RevokeCapacity with 4 and no delegation
                        // gives 6.0.
                        if (c.quotadata.isFinite)
                            ht.Add(c.quota, c.initvalue - c.revokevalue + c.delegatevalue);
                        else
                            ht.Add(c.quota, "-1");
                    }
                }
            }
            return ht;

        }

        /// <summary>
        /// Stages extra capacity for named quotas of one service in one pool, as amounts added to
        /// what is delegated. Keys must be quota name strings; values are numbers or "-1".
        /// Unmatched keys are ignored, and only the first matching entry is changed.
        /// </summary>
        public void AddCapacity(string ServiceName, string ServiceVer, Hashtable ht, string PoolName)
        {

            Capacity c;
            foreach (DictionaryEntry d in ht)
            {
                for (int i = 0; i < capacitylist.Count; i++)
                {
                    c = (Capacity)capacitylist[i];
                    if (c.pool.name == PoolName)
                    {
                        if (c.ServiceName == ServiceName && c.ServiceVer == ServiceVer && (string)d.Key == c.quota)
                        {
                            // "-1" on a finite quota marks it unlimited; c is not written back,
                            // because the isFinite change lands in the QuotaData object the stored
                            // entry shares.
                            if (d.Value.ToString() == "-1" && c.quotadata.isFinite.Equals(true))
                            {
                                c.quotadata.isFinite = false;
                            }
                            else
                            {
                                // Amounts accumulate: calls with 5 and then 3 leave delegatevalue
                                // 8, and GetCapacity reports 18 for a loaded limit of 10. A
                                // non-numeric value makes double.Parse throw.
                                c.delegatevalue = double.Parse(d.Value.ToString()) + c.delegatevalue;
                                capacitylist[i] = c;
                            }
                            // del is set for any matched key, which makes Save send a delegate
                            // call covering every entry of every pool.
                            del = true;
                            break;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Stages target limits rather than amounts: each requested value is compared with the
        /// quota's loaded state and turned into entries at the same index n in fresh
        /// DelegateCapacityList and RevokeCapacityList copies. Each call replaces both lists, so
        /// only the last call before Save is sent.
        /// </summary>
        public void SetCapacity(string ServiceName, string ServiceVer, Hashtable ht, string PoolName)
        {


            DelegateCapacityList = new ArrayList();
            RevokeCapacityList = new ArrayList();
            ReadCapacity(ref DelegateCapacityList);
            ReadCapacity(ref RevokeCapacityList);
            Hashtable controlHashtable = new Hashtable();
            Capacity c;
            Capacity d;
            Capacity e;
            Capacity f;
            Capacity g;
            Capacity h;
            Capacity i;
            Capacity j;
            foreach (DictionaryEntry a in ht)
            {
                for (int n = 0; n < capacitylist.Count; n++)
                {
                    c = (Capacity)capacitylist[n];
                    if (c.pool.name == PoolName)
                    {
                        if (c.ServiceName == ServiceName && c.ServiceVer == ServiceVer && (string)a.Key == c.quota)
                        {
                            //da: if revoke it
                            if (c.quotadata.isFinite.Equals(false))
                            {
                                // An unlimited quota given a number becomes finite: its revoke
                                // entry is sent with 0 and marked in controlHashtable, and a
                                // positive value is delegated as the excess over the stored limit.
                                if (a.Value.ToString() != "-1")
                                {
                                    d = (Capacity)RevokeCapacityList[n];
                                    d.revokevalue = double.Parse("0.0");
                                    RevokeCapacityList[n] = d;
                                    controlHashtable.Add(n, n);
                                    blnRevokeCapacity = true;
                                    if (Convert.ToDouble(a.Value) > 0.0)
                                    {
                                        // Example: stored limit 10 and requested 25 delegate 15; a
                                        // request of 7 throws QuotaValueOutOfRangeException with
                                        // the quota name.
                                        if (Convert.ToDouble(a.Value) < Convert.ToDouble(c.quotadata.limit))
                                        {
                                            throw new QuotaValueOutOfRangeException(a.Key.ToString());
                                        }
                                        e = (Capacity)DelegateCapacityList[n];
                                        e.quotadata.isFinite = true;
                                        e.delegatevalue = Convert.ToDouble(a.Value) - Convert.ToDouble(c.quotadata.limit);
                                        DelegateCapacityList[n] = e;
                                        blnDelegateCapacity = true;
                                    }
                                    else
                                    {
                                        // Zero or a negative value leaves only a finite delegate
                                        // entry of 0, and this branch alone does not set
                                        // blnDelegateCapacity.
                                        e = (Capacity)DelegateCapacityList[n];
                                        e.quotadata.isFinite = true;
                                        e.delegatevalue = 0.0;
                                        DelegateCapacityList[n] = e;
                                    }
                                }
                            }
                            //db: if old is finite and quota value = 0
                            else if (c.quotadata.isFinite.Equals(true) && Convert.ToDouble(c.quotadata.limit) == 0)
                            {
                                // From a limit of 0, "-1" delegates an unlimited entry and a
                                // positive value such as 8 is delegated whole; 0 or less stages
                                // nothing.
                                if (a.Value.ToString() == "-1")
                                {
                                    f = (Capacity)DelegateCapacityList[n];
                                    f.quotadata.isFinite = false;
                                    f.delegatevalue = 0.0;
                                    DelegateCapacityList[n] = f;
                                    blnDelegateCapacity = true;
                                }
                                else if (Convert.ToDouble(a.Value) > 0)
                                {
                                    g = (Capacity)DelegateCapacityList[n];
                                    g.quotadata.isFinite = true;
                                    g.delegatevalue = Convert.ToDouble(a.Value);
                                    DelegateCapacityList[n] = g;
                                    blnDelegateCapacity = true;
                                }
                            }
                            //dc: if old is finite and quota limit is nonzero
                            else if (c.quotadata.isFinite.Equals(true) && Convert.ToDouble(c.quotadata.limit) > 0)
                            {
                                // "-1" delegates an unlimited entry with amount 0.
                                if (a.Value.ToString() == "-1")
                                {
                                    h = (Capacity)DelegateCapacityList[n];
                                    h.quotadata.isFinite = false;
                                    h.delegatevalue = 0.0;
                                    DelegateCapacityList[n] = h;
                                    blnDelegateCapacity = true;
                                }
                                else if (Convert.ToDouble(a.Value) == 0)
                                {
                                    // A request of 0 revokes the whole stored limit, for example
                                    // 10, and zeroes the delegate entry.
                                    i = (Capacity)RevokeCapacityList[n];
                                    i.quotadata.isFinite = true;
                                    i.revokevalue = double.Parse(i.quotadata.limit.ToString());
                                    RevokeCapacityList[n] = i;
                                    blnRevokeCapacity = true;
                                    controlHashtable.Add(n, n);
                                    j = (Capacity)DelegateCapacityList[n];
                                    j.quotadata.isFinite = true;
                                    j.delegatevalue = 0.0;
                                    DelegateCapacityList[n] = j;
                                }
                                else
                                {
                                    j = (Capacity)DelegateCapacityList[n];
                                    j.quotadata.isFinite = true;
                                    // Any other value delegates the difference from the stored
                                    // limit: 10 to 14 delegates 4, and 10 to 6 delegates -4.
                                    j.delegatevalue = Convert.ToDouble(a.Value) - Convert.ToDouble(j.quotadata.limit);
                                    DelegateCapacityList[n] = j;
                                    blnDelegateCapacity = true;
                                }
                            }
                            // Only the first matching entry is handled for each key.
                            break;
                        }
                    }
                }
            }


            // Quotas that were not chosen get a limit of 0 in the revoke list, so the per-pool
            // revoke call leaves them unchanged. An unlimited one stays unlimited.
            if (blnRevokeCapacity)
            {
                for (int n = 0; n < capacitylist.Count; n++)
                {
                    if (!controlHashtable.Contains(n))
                    {
                        Capacity m = (Capacity)RevokeCapacityList[n];
                        m.quotadata.limit = double.Parse("0.0");
                        RevokeCapacityList[n] = m;
                    }
                }
            }

        }



        /// <summary>
        /// Stages amounts to take back from named quotas of one service in one pool. For an
        /// unlimited quota, "-1" keeps it unlimited with nothing revoked and a number only makes it
        /// finite; for a finite one, "-1" revokes the whole limit and a number adds to what is
        /// already revoked.
        /// </summary>
        public void RevokeCapacity(string ServiceName, string ServiceVer, Hashtable ht, string PoolName)
        {

            Hashtable t = new Hashtable();
            Capacity c;
            foreach (DictionaryEntry d in ht)
            {
                for (int i = 0; i < capacitylist.Count; i++)
                {
                    c = (Capacity)capacitylist[i];
                    if (c.pool.name == PoolName)
                    {
                        if (c.ServiceName == ServiceName && c.ServiceVer == ServiceVer && (string)d.Key == c.quota)
                        {
                            if (c.quotadata.isFinite.Equals(false))
                            {
                                if (d.Value.ToString() == "-1")
                                {
                                    c.revokevalue = double.Parse("0.0");					
                                    c.quotadata.isFinite = false;
                                }
                                else
                                    c.quotadata.isFinite = true;
                            }
                            else
                            {
                                if (d.Value.ToString() == "-1")
                                {
                                    c.revokevalue = double.Parse(c.quotadata.limit.ToString());
                                }
                                else
                                {
                                    // Example: limit 10 and calls with 3 and then 2 leave
                                    // revokevalue 5, and GetCapacity then reports 5.
                                    c.revokevalue = double.Parse(d.Value.ToString()) + c.revokevalue;
                                }
                                c.quotadata.isFinite = true;
                            }
                            // The index is recorded so the loop below can tell named quotas from
                            // the rest; a key that matches nothing is skipped and leaves undel
                            // unchanged.
                            t.Add(i, i);
                            undel = true;
                            capacitylist[i] = c;
                            break;
                        }
                    }
                }
            }

            {
                // Every quota not named in this call gets a limit of 0, so Save's per-pool revoke
                // leaves it unchanged. An unlimited one stays unlimited.
                for (int i = 0; i < capacitylist.Count; i++)
                {
                    if (!t.Contains(i))
                    {
                        Capacity m = (Capacity)capacitylist[i];
                        m.quotadata.limit = double.Parse("0.0");
                        capacitylist[i] = m;
                    }
                }
            }


        }





        /// <summary>
        /// Lists servers of the given service name and version whose load-time Status is "Free"; a
        /// null pool name throws. AddServer does not update Status, so a server already staged
        /// still appears.
        /// </summary>
        public ArrayList GetAvailableServerToAdd(string PoolName, string ServiceName, string ServiceVer)
        {

            if (PoolName == null)
                throw new Exception("Invalid pool name");

            ArrayList dd = new ArrayList();
            // The nested-type name uses the runtime's "+" form and is found in the executing
            // assembly; the typed copy lets entries be read as Server values.
            Server[] dd1 = ((Server[])(Servers.ToArray(Type.GetType("Minonex.Client.ResellerObject+Server"))));
            for (int i = 0; i < Servers.Count; i++)
            {
                Server server;
                if (dd1[i].ServiceName == ServiceName && dd1[i].ServiceVer == ServiceVer && dd1[i].Status == "Free")
                {
                    server = dd1[i];
                    dd.Add(server);
                }
            }
            return dd;
        }

        /// <summary>
        /// Stages delegation of every server with this name; an unknown name changes nothing. A
        /// server that already had a child at load is Delegated already, so Save sees no change for
        /// it.
        /// </summary>
        public void AddServer(string ServerName)
        {

            Server[] dd = ((Server[])(Servers.ToArray(Type.GetType("Minonex.Client.ResellerObject+Server"))));
            for (int i = 0; i < Servers.Count; i++)
            {
                if (dd[i].ServerName == ServerName)
                {
                    Server server = dd[i];
                    server.Delegated = true;
                    // Server is a struct, so the edited copy must be stored back into the list.
                    Servers[i] = server;
                }
            }
        }

        /// <summary>
        /// Stages undelegation of every server with this name; Save acts only for servers that were
        /// Delegated at load.
        /// </summary>
        public void RemoveServer(string ServerName)
        {
            Server[] dd = ((Server[])(Servers.ToArray(Type.GetType("Minonex.Client.ResellerObject+Server"))));
            for (int i = 0; i < Servers.Count; i++)
            {
                if (dd[i].ServerName == ServerName)
                {
                    Server server = dd[i];
                    server.Delegated = false;
                    Servers[i] = server;
                }
            }
        }


        /// <summary>
        /// Staged only; Save suspends or resumes the reseller when this differs from the loaded
        /// value.
        /// </summary>
        public bool EnableReseller
        {
            get
            {
                return flagEnableReseller;
            }
            set
            {
                flagEnableReseller = value;
            }
        }

        /// <summary>
        /// Backs AdministrativeAccess, which Save sends with the other reseller data.
        /// </summary>
        public bool EnableControlPanel
        {
            get
            {
                return flagAdminAcess;
            }
            set
            {
                flagAdminAcess = value;
            }
        }

        /// <summary>
        /// Reads straight from the staged reseller data. The setter only takes effect while the
        /// value is false, so once true it cannot be switched off here, and Save keeps it true when
        /// it was true at load.
        /// </summary>
        public bool EnableCreateSubReseller
        {
            get
            {
                return resinfo.Reseller.EnableSubResellers;
            }
            set
            {
                if (resinfo.Reseller.EnableSubResellers == false)
                {
                    resinfo.Reseller.EnableSubResellers = value;
                    flagEnableSubReseller = value;
                }
            }

        }

        /// <summary>
        /// Applies staged state in a fixed order. Deletion comes first if requested; otherwise a
        /// new reseller is created. For a loaded reseller it sends the reseller data, then service
        /// removals and additions, then capacity delegations and revocations, and finally server
        /// delegation. After any path except deletion the object is reloaded from the backend.
        /// </summary>
        public void Save()
        {

            // A failure is rethrown and the reload is skipped, so staged changes stay on the
            // object while backend calls already made remain in effect.
            try
            {
                if (removefalg == true)
                {
                    // Other staged changes are discarded and the object is emptied rather than
                    // reloaded.
                    Backend.ProvEngine.DeleteReseller(new OUKey(ouid), true);
                    this.NullifyThisObject();
                    return;
                }
                if (removefalg == true)
                    throw new Exception("Can't perform operation. This object is Removed");
                // A new reseller is created in one call; the reload afterwards reads it back
                // through ouid.
                if (!flagResellerCreated)
                {
                    //this reseller object is created by setting the RData using AddReseller to create a new reseller. So go as per plan
                    Backend.ProvEngine.AddReseller(resinfo, userdata);
                }
                else
                {
                    //This Reseller is already in place. So just apply the changes. 

                    ResellerData reselledit = new ResellerData();
                    // reselledit starts empty, so any reseller field not copied below is sent with
                    // its default value; IsSuspended is overwritten only when the enable flag
                    // changed.
                    reselledit.EnableServices = resinfo.Reseller.EnableServices;
                    reselledit.IsSuspended = resinfo.Reseller.IsSuspended;
                    //if EnableReseller is changed reset the data
                    if (flagEnableResellerOrignal != flagEnableReseller)
                    {
                        if (!flagEnableReseller)
                        {
                            Backend.ProvEngine.SuspendReseller(resinfo.Reseller.OUID);
                            reselledit.IsSuspended = true;
                        }
                        else
                        {
                            Backend.ProvEngine.ResumeReseller(resinfo.Reseller.OUID);
                            reselledit.IsSuspended = false;
                        }
                    }

                    //PassWord Can't change here
                    //Logon can't change you can create a new reseller for that

                    reselledit.ContactEmail = resinfo.Reseller.ContactEmail;
                    reselledit.Name = resinfo.Reseller.Name;
                    reselledit.DisplayName = resinfo.Reseller.DisplayName;
                    reselledit.ShortName = resinfo.Reseller.ShortName;
                    reselledit.ContactPhone = resinfo.Reseller.ContactPhone;
                    reselledit.ContactName = resinfo.Reseller.ContactName;
                    reselledit.AdministrativeAccess = flagAdminAcess;
                    // Once the loaded value was true, true is always sent; otherwise the staged
                    // value is.
                    if (flagEnableSubResellerOrignal == true)
                    {
                        reselledit.EnableSubResellers = true;
                    }
                    else
                    {
                        reselledit.EnableSubResellers = flagEnableSubReseller;
                    }

                    // Reseller data is written before services and capacity change.
                    Backend.ProvEngine.SetResellerData(resinfo.Reseller.OUID, reselledit);



                    //remove services from Reseller
                    ArrayList servicetoadd = new ArrayList();
                    ArrayList servicetodel = new ArrayList();
                    // The upper bound is the longer of the status list and the service array; the
                    // add branch reads resinfo.Services[i] for status entry i, so both are
                    // expected to describe the same service.
                    int counter = (resellerservicesstatus.Count > resinfo.Services.Length) ? resellerservicesstatus.Count : resinfo.Services.Length;
                    if (resellerservicesstatus.Count > 0)
                    {
                        for (int i = 0; i < counter; i++)
                        {
                            // Utility.needToRemove decides for each entry; a removed service is
                            // matched to the loaded _sb entry whose name plus "R" equals the
                            // status, and its ResellerServiceKey is queued.
                            if (Utility.needToRemove(resellerservicesstatus[i].ToString(), resellerservicesstatus))
                            {
                                for (int j = 0; j < _sb.Length; j++)
                                {
                                    if (((ComponentBundle)_sb[j]).Name + "R" == (string)resellerservicesstatus[i])
                                    {
                                        ResellerServiceKey rsKey = new ResellerServiceKey();
                                        rsKey = new ResellerServiceKey(_sb[j].Service.ResellerServiceID.ID);
                                        servicetodel.Add(rsKey);
                                        break;
                                    }
                                }
                            }
                            // For an entry needing addition, the staged service at the same index
                            // is queued when its key ID matches a sinfolist entry whose name plus
                            // "A" equals the status.
                            if (Utility.needToAdd(resellerservicesstatus[i].ToString(), resellerservicesstatus))
                            {
                                bool flagin = false;
                                for (int j = 0; j < resinfo.Services.Length && flagin == false; j++)
                                {
                                    for (int k = 0; k < this.sinfolist.Length && flagin == false; k++)
                                    {
                                        if (sinfolist[k].Service.ServiceID.ID == ((Key)resinfo.Services[i].Service).ID && sinfolist[k].Service.Name + "A" == (string)resellerservicesstatus[i])
                                        {
                                            servicetoadd.Add(resinfo.Services[i]);
                                            flagin = true;
                                            break;
                                        }
                                    }
                                }

                            }
                        }
                    }
                    // Removals are sent before additions, each as one batch.
                    if (servicetodel.Count > 0)
                    {
                        Backend.ProvEngine.ResellerDeleteServices(resinfo.Reseller.OUID, (ResellerServiceKey[])servicetodel.ToArray(typeof(ResellerServiceKey)));
                    }
                    if (servicetoadd.Count > 0)
                    {
                        CreateResellerServiceInfo[] createRsInfo = (CreateResellerServiceInfo[])servicetoadd.ToArray(typeof(CreateResellerServiceInfo));
                        Backend.ProvEngine.ResellerAddServices(resinfo.Reseller.OUID, createRsInfo);
                    }
                    #region delegatecapacity
                    // Delegation sends, for each pool, every capacitylist entry of that pool with
                    // its limit replaced by delegatevalue, so untouched quotas go out with 0. The
                    // pool and quota group passed are those of the last entry in the pool.
                    if (del == true)
                    {
                        ArrayList k1 = new ArrayList();
                        for (int i = 0; i < poollist.totalCount; i++)
                        {
                            PoolData pool = null;
                            QuotaGroupData qg = null;
                            for (int j = 0; j < capacitylist.Count; j++)
                            {
                                Capacity cq = (Capacity)capacitylist[j];
                                if (cq.pool.name == poollist.items[i].name)
                                {
                                    // This writes into the shared QuotaData object, not only the
                                    // local copy; the reload after Save replaces these objects.
                                    cq.quotadata.limit = cq.delegatevalue;
                                    k1.Add(cq.quotadata);
                                    pool = cq.pool;
                                    qg = cq.quotagroupdata;
                                }
                            }
                            QuotaData[] qData = (QuotaData[])k1.ToArray(typeof(QuotaData));
                            if (qData.Length > 0)
                            {
                                Backend.ProvEngine.DelegateCapacity(pool, qg, resinfo.Reseller.OUID, qData);
                            }
                            // Clearing keeps each pool's call limited to its own quotas.
                            k1.Clear();
                        }
                    }
                    #endregion
                    #region revokecapacity
                    // Same per-pool walk for revocations, sending revokevalue as the limit
                    // together with the reseller's role.
                    if (undel == true)
                    {
                        ArrayList k1 = new ArrayList();
                        for (int i = 0; i < poollist.totalCount; i++)
                        {
                            PoolData pool = null;
                            QuotaGroupData qg = null;
                            foreach (Capacity c in capacitylist)
                            {
                                if (c.pool.name == poollist.items[i].name)
                                {
                                    c.quotadata.limit = c.revokevalue;
                                    k1.Add(c.quotadata);
                                    pool = c.pool;
                                    qg = c.quotagroupdata;
                                }
                            }
                            QuotaData[] qData = (QuotaData[])k1.ToArray(typeof(QuotaData));
                            if (qData.Length > 0)
                            {
                                Backend.ProvEngine.RevokeCapacity(pool, new RoleData(resinfo.Reseller.RoleID), qg, qData);
                            }
                            k1.Clear();
                        }
                    }
                    #endregion
                    #region revokeandd dellegatecapacity
                    // SetCapacity's lists are sent revoke first, then delegate. Example: a quota
                    // moving from unlimited with stored limit 10 to 25 is revoked with 0 and then
                    // delegated 15.
                    if (blnRevokeCapacity)
                    {
                        ArrayList k1 = new ArrayList();
                        for (int i = 0; i < poollist.totalCount; i++)
                        {
                            PoolData pool = null;
                            QuotaGroupData qg = null;
                            foreach (Capacity c in this.RevokeCapacityList)
                            {
                                if (c.pool.name == poollist.items[i].name)
                                {
                                    c.quotadata.limit = c.revokevalue;
                                    k1.Add(c.quotadata);
                                    pool = c.pool;
                                    qg = c.quotagroupdata;
                                }
                            }
                            QuotaData[] qData = (QuotaData[])k1.ToArray(typeof(QuotaData));
                            if (qData.Length > 0)
                            {                         
                                Backend.ProvEngine.RevokeCapacity(pool, new RoleData(resinfo.Reseller.RoleID), qg, qData);
                            }
                            k1.Clear();
                        }
                    }
                    if (blnDelegateCapacity)
                    {
                        ArrayList k1 = new ArrayList();
                        for (int i = 0; i < poollist.totalCount; i++)
                        {
                            PoolData pool = null;
                            QuotaGroupData qg = null;
                            for (int j = 0; j < this.DelegateCapacityList.Count; j++)
                            {
                                Capacity cq = (Capacity)DelegateCapacityList[j];
                                if (cq.pool.name == poollist.items[i].name)
                                {
                                    cq.quotadata.limit = cq.delegatevalue;
                                    k1.Add(cq.quotadata);
                                    pool = cq.pool;
                                    qg = cq.quotagroupdata;
                                }
                            }
                            QuotaData[] qData = (QuotaData[])k1.ToArray(typeof(QuotaData));
                            if (qData.Length > 0)
                            {
                                Backend.ProvEngine.DelegateCapacity(pool, qg, resinfo.Reseller.OUID, qData);

                            }
                            k1.Clear();
                        }
                    }
                    #endregion
                    #region delegate resource
                    // Each current server is compared with its load-time copy by ServerId; only a
                    // changed Delegated flag leads to a call.
                    Server[] dd = ((Server[])(Servers.ToArray(Type.GetType("Minonex.Client.ResellerObject+Server"))));
                    Server[] dd1 = ((Server[])(_Servers.ToArray(Type.GetType("Minonex.Client.ResellerObject+Server"))));
                    for (int i = 0; i < Servers.Count; i++)
                    {
                        for (int j = 0; j < _Servers.Count; j++)
                        {
                            if (dd[i].ServerId == dd1[j].ServerId && dd[i].Delegated != dd1[j].Delegated)
                            {
                                // Undelegation goes through DedicatedToResourceID, the child id
                                // recorded at load; delegation passes the server's own id and the
                                // reseller OUID.
                                if (dd[i].Delegated == false)
                                {
                                    ResourceData rsdata = new ResourceData(dd[i].ServerId);
                                    Backend.ProvEngine.GetResource(rsdata, false);
                                    Backend.ProvEngine.UndelegateResource(new ResourceData(dd[i].DedicatedToResourceID));
                                }
                                else
                                {
                                    ResourceData rsdata = new ResourceData(dd[i].ServerId);
                                    Backend.ProvEngine.DelegateResource(rsdata, resinfo.Reseller.OUID);
                                }
                            }
                        }
                    }
                    #endregion

                }
                // The reload resets every staged flag and list to the backend's current state.
                this.ReInitializeThisObject();
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// Only marks the object; the reseller is deleted by the next Save.
        /// </summary>
        public void RemoveReseller()
        {
            removefalg = true;
        }

        /// <summary>
        /// Rebuilds the same state as the by-name constructor from ouid and also clears the
        /// SetCapacity flags. The resellerdata field and sinfolist keep their earlier values.
        /// </summary>
        private void ReInitializeThisObject()
        {
            ResellerInfo data = Backend.ProvEngine.GetResellerInfo(new OUKey(ouid));

            this.resinfo = new CreateResellerInfo();
            this.resinfo.Services = Util.ResellerServiceInfoToCreateResellerServiceInfo(data.Services);
            this.resinfo.Reseller = data.Reseller;

            _sb = new ResellerServiceInfo[data.Services.Length];
            data.Services.CopyTo(_sb, 0);

            resource_list = Backend.ProvEngine.ListResources(new Lib.DataBase.SearchObject(), false, false, false);
            Servers = new ArrayList();
            _Servers = new ArrayList();
            for (int i = 0; i < resource_list.totalCount; i++)
            {
                Server server = new Server();
                server.ServerId = (int)resource_list.items[i].Resource.id;
                if (resource_list.items[i].Resource.childId != null)
                {
                    server.Status = "Dedicated";
                    server.DedicatedToResourceID = (int)resource_list.items[i].Resource.childId;
                    server.DedicatedToResourcename = (string)resource_list.items[i].Resource.childName;
                    server.Delegated = true;
                }
                if ((int)resource_list.items[i].Resource.numAllocations != 0)
                {
                    server.Status = "Shared";
                }
                if (server.Status == "" || server.Status == null)
                {
                    server.Status = "Free";
                }
                server.ServerName = resource_list.items[i].Resource.name;
                server.ServiceName = resource_list.items[i].Service.Name;
                server.ServiceVer = resource_list.items[i].Service.Version;
                server.ServiceId = resource_list.items[i].Service.ServiceID.ID;
                server.PoolId = (int)resource_list.items[i].Resource.poolId;
                server.DedicatedToResourcename = resource_list.items[i].Resource.childName;
                server.PoolName = resource_list.items[i].Resource.poolData.name;
                Servers.Add(server);
                Server serverC = server;
                _Servers.Add(serverC);
            }

            capacitylist = new ArrayList();
            this.ReadCapacity();
            undel = false;
            del = false;
            blnRevokeCapacity = false;
            blnDelegateCapacity = false;
            flagResellerCreated = true;
            flagEnableReseller = !resinfo.Reseller.IsSuspended;
            flagEnableResellerOrignal = !resinfo.Reseller.IsSuspended;
            flagAdminAcess = resinfo.Reseller.AdministrativeAccess;
            flagAdminAcessOrignal = resinfo.Reseller.AdministrativeAccess;
            flagEnableSubResellerOrignal = resinfo.Reseller.EnableSubResellers;
            flagEnableSubReseller = resinfo.Reseller.EnableSubResellers;



            ServiceInfo[] ssd = Backend.ProvEngine.GetServiceInfoList();
            resellerservicesstatus = new ArrayList();
            for (int i = 0; i < resinfo.Services.Length; i++)
            {
                // Statuses are rebuilt from each loaded service's ServiceName with "O", relying on
                // data.Services and resinfo.Services having the same length.
                resellerservicesstatus.Add(data.Services[i].Service.ServiceName + "O");
            }
        }
        /// <summary>
        /// Resets the loaded, staged and flag fields, including the removal flag, to empty or false
        /// values; used by the default constructor and after a deletion.
        /// </summary>
        private void NullifyThisObject()
        {
            this.resinfo = new CreateResellerInfo();
            this.userdata = new UserData();
            this.resellerdata = new ResellerData();
            this.ouid = "";
            this.flagResellerCreated = false;
            resellerservicesstatus = new ArrayList();
            sinfolist = new ServiceInfo[0];


            capacityList = new ResellerServiceInfo[0];
            capacitylist = new ArrayList();

            resource_list = new ResourceDetailsList();
            _sb = new ResellerServiceInfo[0];
            poollist = new PoolDataList();
            _Servers = new ArrayList();
            Servers = new ArrayList();

            del = false;
            undel = false;
            removefalg = false;
            blnRevokeCapacity = false;
            blnDelegateCapacity = false;
            resellerplaninfo = new ResellerPlanInfo();
            sinfolist = new ServiceInfo[0];
            this.flagEnableReseller = false;
            this.flagEnableResellerOrignal = false;
            this.flagAdminAcess = false;
            this.flagAdminAcessOrignal = false;
            this.flagEnableSubResellerOrignal = false;
            this.flagEnableSubReseller = false;

        }
    }
}
