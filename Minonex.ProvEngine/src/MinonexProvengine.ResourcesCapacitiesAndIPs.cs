/*
 * Exposes the engine's operations on servers (resources), capacities, IP scopes, server
 * monitoring, statistics, usage collection and bandwidth. Most methods first call
 * AsISPConfigManager, AsResellerConfigManager or AsSiteConfigManager and then pass the request on
 * to a manager object. Resource reads go through GetResourceDetails, which shares out a resource's
 * raw quota list among its service-component instances and the service's first quota group. Server
 * registration and removal wrap the manager calls in transactions and add or remove
 * service-component instances alongside the server. Bandwidth queries walk down the OU tree
 * recursively and merge per-key totals with _AggregateBandwidth.
 */
using System;
using System.Collections;
using System.Security.Principal;
using MinonexWing = Minonex.WVH;
using Minonex.WVH;
using Minonex.Lib.DataBase;
using Minonex.Lib.Backend;
using Minonex.Lib.WVH;
using Minonex.ResourceManager;

namespace Minonex.ProvEngine
{
	public partial class MinonexProvengine : MinonexWing.IProvEngine, IProvEngineInvoker, IDisposable
	{
		///	<summary>
		/// Function to combine resource, serviceComponent and Quota data into a single structure
		/// provided for easy access to all relevant datafields
		///	</summary>
		internal ResourceDetails GetResourceDetails(ResourceData resource, QuotaData[] quotas)
		{
			ResourceDetails details = new ResourceDetails();
			ResellerConfigManager rcm = AsResellerConfigManager();
			ServiceInfo info;
			QuotaGroupDetails[] quotaGroups = null;

			details.Resource = resource;
			// The service is looked up through the resource's quotaGroupId; here only its
			// ServiceID is used, to fetch the ServiceInfo whose quota groups receive the leftover
			// quotas.
			ServiceData service = rcm.GetServiceData(details.Resource.quotaGroupId);

			// get service components and service quotas
			if (quotas != null)
			{
				// Instances are listed for the ID returned by _getRootResourceID, not for the
				// resource's own id.
				details.ServiceComponents = rcm.ListServiceComponentInstances(
					new int[] {_getRootResourceID(details.Resource)} );
				info = GetServiceInfo(service.ServiceID);
				// Only the first quota group (index 0) is consulted further down.
				quotaGroups = info.QuotaGroups;

				// Counts quotas claimed by any component; it decides whether unclaimed quotas
				// remain for the service-level pass.
				int matchCount = 0;
				foreach (ServiceComponentInstanceData sci in details.ServiceComponents)
				{
					ServiceComponentData sc = rcm.GetServiceComponent(sci.ServiceComponentID);
					// get quotas for service-components
					sci.Quotas = new QuotaExtData[sc.QuotaTypes.Length];
					// Fills sci.Quotas in the order the quotas appear in the input. The array has
					// one slot per component quota type, so the input must not hold more matching
					// quotas than that.
					int quotaCount = 0;
					for (int i=0; i<quotas.Length; i++)
					{
						// Entries nulled by an earlier component are skipped, so each quota goes
						// to the first component, in list order, whose quota types include it.
						if (quotas[i] != null)
						{
							QuotaData quota = quotas[i];
							QuotaExtData qExt = null;
							foreach (QuotaTypeData qtd in sc.QuotaTypes)
							{
								// Quota type IDs are compared case-insensitively here and in every
								// later match.
								if (String.Compare(quota.quotaTypeId, qtd.id, true) == 0)
								{
									qExt = new QuotaExtData(quota);
									qExt.ServiceComponent = sc;
									// A quota is the instance quota when its type equals the
									// component's InstanceQuotaTypeID. Every other matched quota
									// gets false.
									if (0 == String.Compare(quota.quotaTypeId, 
											sc.InstanceQuotaTypeID, true))
									{
										qExt.IsInstanceQuota = true;
									}
									else
									{
										qExt.IsInstanceQuota = false;
									}
									break;
								}
							}
							if (qExt != null)
							{
								// quota assigned to service-component
								quotas[i] = null; // eliminate for speed
								// The caller's quotas array is changed in place: claimed entries
								// become null, which is how the service pass below finds the
								// leftovers.
								matchCount++;
								sci.Quotas[quotaCount++] = qExt;
							}
						}
					}
					// Each component must get one quota per quota type. For example, 2 matches for
					// 3 types throws InternalErrorException, and the whole lookup fails.
					if ( quotaCount < sci.Quotas.Length )
					{
						throw new InternalErrorException( 
							"Found insufficient quotas for ServiceComponent");
					}
				} // foreach SC

				if (quotas != null)
				{
					// find/set and service-quotas and extend
					if ( matchCount < quotas.Length && quotaGroups != null )
					{
						// Sized to the first group's quota-type count. Leftovers whose type is not
						// in that group are dropped, and any unfilled slots stay null.
						details.ServiceQuotas = new QuotaData[quotaGroups[0].quotaTypes.Length];
						int j = 0;
						for (int i=0; i<quotas.Length; i++)
						{
							if (quotas[i] != null)
							{
								for (int k=0; k < quotaGroups[0].quotaTypes.Length; k++)
								{
									if (0 == String.Compare(quotas[i].quotaTypeId,
											quotaGroups[0].quotaTypes[k].id, true))
									{
										details.ServiceQuotas[j++] = quotas[i];
										break;
									}
								}
							}
						}
					}
				} // quotas
			} // if quotas

			// get service
			details.Service = rcm.GetServiceData(details.Resource.quotaGroupId);

			return details;
		}

		[ActionLogVerbose( "Retrieving Server information" )]
		public ResourceDetails GetResource( ResourceData resource, bool getQuotas )
		{
			// The stored resource returned by rm.GetResource, not the caller's argument, feeds the
			// quota lookup and the details.
			ResourceData realRes = rm.GetResource(resource);

			QuotaData[] quotas = null;
			// Without getQuotas, quotas stays null, and GetResourceDetails fills only Resource and
			// Service. ServiceComponents and ServiceQuotas stay unset.
			if ( getQuotas )
			{
				quotas = rm.GetResourceQuotas( realRes );
			}
			return GetResourceDetails( realRes, quotas );
		}

		/// <summary>
		/// Converts a manager list into details, keeping totalCount unchanged and keeping item
		/// order.
		/// </summary>
		private ResourceDetailsList GetResourceDetailsList( 
				ResourceDataList resources )
		{
			ResourceDetailsList list = new ResourceDetailsList();
			list.totalCount = resources.totalCount;
			list.items = new ResourceDetails[ resources.items.Length ];

			int i = 0;
			foreach(ResourceData info in resources.items)
			{
				// Null quotas mean each item carries only Resource and Service, with no component
				// or quota data.
				list.items[i++]  = GetResourceDetails( info, null );
			}
			return list;
		}

		[ActionLogVerbose( "Retrieving a list of Servers" )]
		public ResourceDetailsList ListResources(
			Minonex.Lib.DataBase.SearchObject search,
				bool returnServices, bool returnServiceComponents,
				bool returnQuotas )
		{
			// A null second argument lists without a role. ListOUResources passes the role
			// resolved from the OU instead. Results are always built by GetResourceDetailsList, so
			// they carry no quotas.
			ResourceDataList resources = rm.ListResources(search, null);
			return GetResourceDetailsList(resources);
		}


		[ActionLogVerbose( "Retrieving list of Servers for the Role" )]
		public ResourceDetailsList ListOUResources( 
						Minonex.Lib.DataBase.SearchObject search, 
						OUKey ou ,
						bool returnServices, bool returnServiceComponents,
						bool returnQuotas )
		{
			ResourceDataList resources;
			resources = rm.ListResources( search, _getRole( ou ) );
			return GetResourceDetailsList( resources );
		}

		[ActionLogVerbose( "Retrieving list of Servers in a Pool" )]
		public ResourceDetailsList ListResourcesInPool(
					Minonex.Lib.DataBase.SearchObject search, PoolData pool,
					bool returnServices, bool returnServiceComponents,
					bool returnQuotas )
		{
			ResourceDataList resources;
			// Results pass through the same conversion as the other listing methods, so they carry
			// no quotas either.
			resources = rm.ListResourcesInPool( search, pool );
			return GetResourceDetailsList(resources);
		}



		[ActionLog( "MSGID_242C23EE" )]
		public ResourceData RegisterServer( ResourceData resourceData,
			ServiceComponentKey[] serviceComponents,
			EDictionary[] configs,
			QuotaData[] quotas)
		{
			string actName = _("MSGID_286BECD5");
			// Rewrites the logged action description with the server's name before validation, so
			// failures are logged against that name.
			ActionLog.ResetMainActionDescription(actName, new string[]{ resourceData.name } );
			
			Validator.Validate(resourceData);
			// Configs pair with serviceComponents by index, so both arrays must have the same
			// length.
			if (serviceComponents.Length != configs.Length)
			{
				throw new InternalErrorException("The serviceComponents and configs array must be equal length");
			}
			// Registration is committed in its own transaction, before any components are added.
			// If a component fails later, the server row already exists and must be removed by the
			// compensation below.
			BeginTransaction();
			try
			{
				rm.LockTopRole();
				resourceData = rm.RegisterServer(resourceData, quotas);
				CommitTransaction();
			}
			catch
			{
				RollbackTransaction();
				throw;
			}
			BeginTransaction();
			try
			{
				// Adds one instance per component key with its matching config. The first failure
				// stops the loop and rolls back every instance added in this transaction.
				for (int i=0; i < serviceComponents.Length; i++)
				{
					AddServiceComponentInstance(resourceData, 
						serviceComponents[i], configs[i]);
				}
				CommitTransaction();
				return resourceData;
			}
			catch (Exception e)
			{
				// attempt to cleanup
				RollbackTransaction();
				try
				{
					// Compensation runs outside any transaction and identifies the server only by
					// its id.
					rm.UnregisterServer(new ResourceData(resourceData.id));
				}
				catch (Exception e2)
				{
					// If the cleanup also fails and the original error is an SDPException, the
					// cleanup error is attached to it as a warning. For other error types the
					// cleanup error is discarded.
					if (e is SDPException)
					{
						((SDPException)e).AddWarning(e2);
						throw e;
					}
				}
				// Rethrows the original component failure after cleanup, whether or not the
				// cleanup succeeded.
				throw;
			}
		}



		[ActionLog( "MSGID_1EA752F2" )]
		public void UnregisterServer(ResourceData resource)
		{
			// Collects, across all instances, whether any instance reported that it needs cleanup.
			// The flag is acted on only after the commit.
			bool needsCleanup = false;

			ISPConfigManager ispcm = AsISPConfigManager();

			BeginTransaction();
			try
			{
				rm.LockTopRole();
				// Reloads the resource so the name used for the instance search below comes from
				// stored data.
				resource = rm.GetResource(resource);
				Minonex.Lib.DataBase.SearchObject search = 
					new Minonex.Lib.DataBase.SearchObject();
				// Instances belong to the server when their ServerName equals the resource name.
				search.AddComparison("ServerName", resource.name);
				ServiceComponentInstanceData[] scis = 
					ispcm.ListServiceComponentInstances(search);
				foreach (ServiceComponentInstanceData sci in scis)
				{
					try
					{
						// Removes the instance record first and then destroys the backend plugin
						// instance. An exception from either step is handled by the catches below.
						ispcm.RemoveServiceComponentInstance(sci.ServiceComponentInstanceID);
						Minonex.WVH.ServiceBackendPlugin.IServiceComponentInstance spInst = SvcManager.GetServiceComponentInstance( sci );
						spInst.Destroy();
					}
					catch (ResourceNeedsCleanupException)
					{
						// A cleanup-needed result does not stop the loop. The remaining instances
						// and the server are still removed.
						needsCleanup = true;
					}
					catch (Exception e)
					{
						// Any other failure becomes ResourceStillHasSitesException, which rolls
						// back the whole unregistration.
						throw new ResourceStillHasSitesException(e);
					}
				}
				rm.UnregisterServer(resource);
				CommitTransaction();
			}
			catch
			{
				RollbackTransaction();
				throw;
			}
			// Thrown only after the commit, so the server stays unregistered even though the
			// caller receives ResourceNeedsCleanupException.
			if (needsCleanup)
			{
				ResourceNeedsCleanupException e = 
					new ResourceNeedsCleanupException( resource.name );
				ActionLog.Info(e.Message);
				throw e;
			}
		}

		[ActionLogVerbose( "Retrieving a Server's Capacity Allocations" )]
		public CapacityDataList GetResourceAllocations( 
							Minonex.Lib.DataBase.SearchObject search, 
							ResourceData resource )
		{
			return rm.GetResourceAllocations(search,resource);
		}


		[ActionLog( "MSGID_32E6998C" )]
		public ResourceData UpdateResource( ResourceData resource, QuotaData[] quotas )
		{
			string actName = _("MSGID_2A371131");
			ActionLog.ResetMainActionDescription(actName, new string[]{ resource.name } );
	
			// Only the id is copied into oldResource. It is used for the lookup below, not for the
			// update.
			ResourceData oldResource = new ResourceData( (int) resource.id );
				
			// This method uses rm's own transaction calls, with true passed on commit and
			// rollback, rather than the engine's BeginTransaction.
			rm.BeginTransaction();
			try
			{
				ResourceData newResource = null;
				// do authorization check
				rm.GetResource(oldResource);
				newResource = rm.UpdateResource( resource, quotas );
				ServiceComponentInstanceData[] scis = 
					GetServiceComponentInstanceList(newResource);
				foreach ( ServiceComponentInstanceData sci in scis )
				{
					Minonex.WVH.ServiceBackendPlugin.IServiceComponentInstance spInst = SvcManager.GetServiceComponentInstance( sci );
					// Only instances whose Status is true are checked, under PluginImpersonation.
					// A failing check rolls back the resource update.
					if ( sci.Status )
					{
						using( new PluginImpersonation() )
							spInst.VerifyAccessible();
					}
				}

				rm.CommitTransaction(true);
				return newResource;
			}
			catch
			{
				rm.RollbackTransaction(true);
				throw;
			}
		}
		
		[ActionLog( "MSGID_322E32AB" )]
		public ResourceData DelegateResource( ResourceData resource, OUKey ou )
		{
			return rm.DelegateResource( resource, _getRole( ou ) );
		}

		[ActionLog( "MSGID_2E68E1D0" )]
		public void UndelegateResource( ResourceData rd)
		{
			// Becomes true when the server's instances include virtual service components. Any
			// failure during the check also counts as true.
			bool status = false;
			ResellerConfigManager rcm = AsResellerConfigManager();
			try 
			{
				Minonex.Lib.DataBase.SearchObject search = 
					new Minonex.Lib.DataBase.SearchObject();
				search.AddComparison("ServerName", rd.name);
				status = rcm.HasVirtualServiceComponents( 
					rcm.ListServiceComponentInstances(search));
			}
			catch
			{
				status = true;
			}

			// Undelegation always happens. The cleanup exception is raised afterwards, so it
			// reports a need for cleanup rather than cancelling the change.
			rm.UndelegateResource( rd );
		
			if (status)
			{
				throw new ResourceNeedsCleanupException(rd.name);
			}
		}

		[ActionLogVerbose( "MSGID_2C3CE1" )]
		public CapacityDetails GetCapacity( CapacityData capacity, bool getQuotas )
		{
			CapacityDetails details = new CapacityDetails(
				rm.GetCapacity(capacity));
			if (getQuotas)	
			{
				QuotaData[] quotas = rm.GetCapacityQuotas(details.CapacityData);
				// Quotas are sorted before matching, so CapacityQuotas comes back in comparer
				// order.
				Array.Sort( quotas, new QuotaDataComparer(true) );
				details.CapacityQuotas = new QuotaExtData[quotas.Length];
				SiteConfigManager scm = AsSiteConfigManager();

				ServiceInfo[] services = scm.ListServices();
				ServiceInfo myService = null;
				foreach ( ServiceInfo service in services )
				{
					// The service is chosen by matching its first quota group id against the first
					// quota's group id. This expects at least one quota, all from the same group.
					if ( String.Compare(service.QuotaGroups[0].quotaGroup.id,
							quotas[0].quotaGroupId, true) == 0 )
					{
						myService = service;
						details.Service = service.Service;
						break;
					}
				}
				// Each quota is wrapped and linked to a component that lists its type. The break
				// leaves only the quota-type loop, so if several components list a type, the last
				// one wins.
				for (int i=0; i<details.CapacityQuotas.Length; i++)
				{
					details.CapacityQuotas[i] = 
						new QuotaExtData(quotas[i]);
					foreach (ServiceComponentData sc in 
						myService.ServiceComponents)
					{
						foreach(QuotaTypeData qtd in sc.QuotaTypes)
						{
							if (String.Compare(qtd.id, quotas[i].quotaTypeId, true) == 0)
							{
								details.CapacityQuotas[i].ServiceComponent = sc;
								if (0 == String.Compare(quotas[i].quotaTypeId, 
										sc.InstanceQuotaTypeID, true))
								{
									details.CapacityQuotas[i].IsInstanceQuota = true;
								}
								else
								{
									details.CapacityQuotas[i].IsInstanceQuota = false;
								}
								break;
							}
						}
					}
				}
			}
			return details;
		}


		[ActionLogVerbose( "List the Capacities belonging to the current role" )]
		public CapacityDataList ListCapacities(
			Minonex.Lib.DataBase.SearchObject search)
		{
			// Both filters are null, so the list is not narrowed by role. ListRoleCapacities
			// passes a role instead.
			return rm.ListCapacities( search, null, null );
		}

		[ActionLogVerbose( "List the Capacities belonging to the role" )]
		public CapacityDataList ListRoleCapacities(
									Minonex.Lib.DataBase.SearchObject search, RoleData role )
		{
			return rm.ListCapacities( search, role, null );
		}

		[ActionLogVerbose( "List Capacities added in pool" )]
		public CapacityDataList ListAddedCapacitiesInPool(
								Minonex.Lib.DataBase.SearchObject search, PoolData pool )
		{
			// Added and used capacities in a pool come from separate manager queries with the same
			// arguments.
			return rm.ListAddedCapacitiesInPool( search, pool );
		}

		[ActionLogVerbose( "List used Capacities in pool" )]
		public CapacityDataList ListUsedCapacitiesInPool(
			                    Minonex.Lib.DataBase.SearchObject search , PoolData pool)
		{
			return rm.ListUsedCapacitiesInPool( search, pool );
		}

		[ActionLogVerbose( "Retrieve capacity allocations" )]
		public CapacityDataList GetCapacityAllocations( CapacityData capacity )
		{
			return rm.GetCapacityAllocations( capacity );
		}

		[ActionLog( "MSGID_1EF0E603" )]
		public CapacityData TransferCapacity( CapacityData capacity, 
			PoolData targetPool, QuotaData[] quotas )
		{
			return rm.TransferCapacity( capacity, targetPool, quotas );
		}

		[ActionLog( "MSGID_18DACBB" )]		
		public CapacityData DelegateCapacity( PoolData srcPool, 
			QuotaGroupData quotaGroup, OUKey ou, QuotaData[] quotas )
		{
			// The OU is resolved to a role with _getRole, as in DelegateResource and
			// ListOUResources.
			CapacityData newCap = rm.DelegateCapacity( srcPool, quotaGroup,
				_getRole( ou ), quotas) ;
			return newCap;
		}
		
		[ActionLogVerbose( "Retrieve resource data" )]
		public ResourceData GetRealResource( CapacityData capacity )
		{
			return rm.GetRealResource( capacity );
		}

		[ActionLog("MSGID_39D9E43E")]
		public void UndelegateCapacity( CapacityData capacity, QuotaData[] quotas )
		{
			rm.UndelegateCapacity( capacity, quotas );
		}

		[ActionLog("MSGID_39D9E43E")]
		public void RevokeCapacity( PoolData srcPool, RoleData role, 
			QuotaGroupData quotaGroup, QuotaData[] quotas )
		{
			// Uses the UndelegateCapacity overload that takes pool, role and quota group, rather
			// than a single capacity.
			rm.UndelegateCapacity( srcPool, role, quotaGroup, quotas );
			return;
		}
	
		[ActionLogVerbose("Reading Available Scope List")]
		public ScopeInfoList GetScopeInfoList(Minonex.Lib.DataBase.SearchObject search, bool available)
		{
			// The returned manager is discarded; the call runs only for its effect before
			// ipManager is used. The same pattern is repeated in every IP and statistics method
			// below.
			AsISPConfigManager();
			return ipManager.GetScopeInfoList(search, available);
		}
		
		[ActionLogVerbose("Reading Scope List Based On The Requested Key And SearchObject")]
		public IPAddressDataCollection GetIPAddressDataCollection(Minonex.Lib.DataBase.SearchObject search, ScopeKey sKey)
		{
			AsISPConfigManager();
			return ipManager.GetIPAddressDataCollection(search, sKey);
		}

		[ActionLogVerbose("Reading Scope List Based On The Requested Key")]
		public ScopeInfo[] GetScopeInfoArray(ScopeKey sKey)
		{
			AsISPConfigManager();
			return ipManager.GetScopeInfoArray(sKey);
		}

		[ActionLogInfo("Creating a Scope")]
		public void AddScope(ScopeInfo sd, bool addIPs, bool completeRange)
		{
			AsISPConfigManager();
			// Only sd.scope is passed on; the rest of the ScopeInfo is not read here.
			ipManager.AddScope(sd.scope, addIPs, completeRange);
		}

		[ActionLogInfo("Deleting a Scope")]
		public void DeleteScope(ScopeKey sKey)
		{
			AsISPConfigManager();
			ipManager.DeleteScope(sKey);
		}

		[ActionLogInfo("Adding IPs")]
		public void AddIPs(ScopeKey sKey, string startIP, string endIP)
		{
			AsISPConfigManager();
			ipManager.AddIP(sKey, startIP, endIP);	
		}

		[ActionLogInfo("Allocating an IP")]
		public IPAddressData AllocateIP( string subnetMask, string subnetIP, string description )
		{
			AsResellerConfigManager();
			// Unlike the scope methods, allocation and release call AsResellerConfigManager before
			// using ipManager.
			return ipManager.AllocateIP( subnetMask, subnetIP, description );
		}

		[ActionLogInfo("Releasing an IP")]
		public void ReleaseIP( string ip )
		{
			AsResellerConfigManager();
			ipManager.ReleaseIP( ip );
		}

		[ActionLogInfo("Reserving IP Addresses")]
		public void ReserveIPAddresses(string[] ips, string description)
		{
			AsISPConfigManager();
			// Reserving and unreserving share ReserveIPAddress, with the flag set to true here and
			// false in UnReserveIPAddresses.
			ipManager.ReserveIPAddress( ips,  true, description);
		}
		
		[ActionLogInfo("UnReserving IP Addresses")]
		public void UnReserveIPAddresses(string[] ips, string description)
		{
			AsISPConfigManager();
			ipManager.ReserveIPAddress( ips, false, description);
		}

		[ActionLogInfo("Deleting IPs")]
		public void DeleteIPs(string[] ip)
		{
			AsISPConfigManager();
			ipManager.DeleteIPs(ip);
		}

		[ActionLogInfo("Changing Scope information")]
		public void UpdateScope(ScopeInfo si)
		{
			AsISPConfigManager();
			ipManager.UpdateScope(si);
		}

		[ActionLogVerbose("Reading Scope Summary")]
		public ScopeSummary GetScopeSummary()
		{
			AsISPConfigManager();
			return ipManager.GetScopeSummary();
		}

		[ActionLogVerbose("Reading IP Address Information For The Requested IP Address")]
		public ScopeInfo GetScopeInfoForIPAddress(string ip)
		{
			AsISPConfigManager();
			return ipManager.GetScopeInfoForIPAddress(ip);
		}

		[ActionLog( "MSGID_147F897B" )]
		public void UpdateServersStatus()
		{
			ISPConfigManager ispcm = AsISPConfigManager();
			// A new Monitor is built over the ISP manager on every call, and the status check runs
			// synchronously.
			Monitor m = new Monitor(ispcm);
			m.MonitorServiceComponents();
		}

		[ActionLogVerbose("MSGID_1189E7F8")]
		public MonitorLogDataList GetServerStatusLogs(Minonex.Lib.DataBase.SearchObject search)
		{
			ResellerConfigManager rcm = AsResellerConfigManager();
			// Returns the full monitor log. GetCurrentServerStatus uses ListLastMonitorLogs with
			// the same search instead.
			MonitorLogDataList rdl = rcm.ListMonitorLogs(search);
			return rdl;
		}

		[ActionLogVerbose("MSGID_2752AA6B")]
		public MonitorLogDataList GetCurrentServerStatus(Minonex.Lib.DataBase.SearchObject search)
		{
			ResellerConfigManager rcm = AsResellerConfigManager();
			MonitorLogDataList rdl = rcm.ListLastMonitorLogs(search);
			return rdl;
		}

		[ActionLogVerbose("MSGID_3229135E")]
		public void CollectStatistic( string data )
		{
			AsISPConfigManager();
			statisticManager.CollectStatistic( data );
		}

		[ActionLogVerbose("MSGID_3460B77E")]
		public HistoricalStatisticList GetOUHistoricalStatisticInfo( OUKey ou, StatisticInstanceKey stat, 
			DateTime from, DateTime to, StatisticInterval interval)
		{
			AsISPConfigManager();
			return statisticManager.GetOUHistoricalStatisticInfo(ou, stat, from, to, interval);
		}

		[ActionLogVerbose("MSGID_A20561D")]
		public long GetOUStatisticDiff( OUKey ou, StatisticInstanceKey stat, DateTime from, DateTime to )
		{
			AsISPConfigManager();
			return statisticManager.GetOUStatisticDiff( ou, stat, from, to );
		}

		[ActionLogVerbose("MSGID_1331A86C")]
		public HistoricalStatisticList GetServerHistoricalStatisticInfo( SystemServerKey serverID, StatisticInstanceKey stat, 
			DateTime from, DateTime to, StatisticInterval interval)
		{
			AsISPConfigManager();
			return statisticManager.GetServerHistoricalStatisticInfo( 
				serverID, stat, from, to, interval);
		}

		[ActionLogVerbose("MSGID_2303839D")]
		public long GetServerStatisticDiff( SystemServerKey serverID, StatisticInstanceKey stat, DateTime from, DateTime to )
		{
			AsISPConfigManager();
			return statisticManager.GetServerStatisticDiff( serverID, 
				stat, from, to );
		}

		[ActionLog("Collecting usage information")]
		public void CollectUsage()
		{
			UsageMeter um = new UsageMeter( AsResellerConfigManager(), rm);
			// Both steps always run. Failures from either are gathered and thrown together once at
			// the end.
			SDPMultipleException ex = new SDPMultipleException();
			try
			{
				um.CollectUsage();
			}
			catch (Exception e)
			{
				ex.AddSuberror( e );
			}
			try
			{
				// The alert step gets the ISP manager and the login context's NameSuffix. It runs
				// even if usage collection failed.
				um.SendAlertEmail( AsISPConfigManager(), loginContext.NameSuffix );
			}
			catch (Exception e)
			{
				ex.AddSuberror(e);
			}
			// Nothing is thrown when both steps succeed.
			if (ex.HasSubExns())
			{
				throw ex;
			}
		}

		/// <summary>
		/// Utility method to aggregate two bandwidth hashtables.
		/// </summary>
		/// <param name="aggregate">Bandwidth map to aggregate info in.</param>
		/// <param name="source">Existing bandwidth map to aggregate.</param>
		private void _AggregateBandwidth( Hashtable aggregate,
			Hashtable source)
		{
			foreach ( string key in source.Keys ) 
			{
				// Values are read through ToString and Double.Parse, so numbers and numeric
				// strings are both accepted; a non-numeric value throws FormatException. For
				// example, aggregate {a:10} merged with source {a:"5", b:2} gives {a:15, b:2},
				// stored as doubles.
				double bandwidth = Double.Parse( source[ key ].ToString() ); 
				if ( aggregate[ key ] != null ) 
				{ 
					double total = Double.Parse( aggregate[ key ].ToString() ); 
					aggregate[ key ] = total + bandwidth; 
				} 
				else 
				{ 
					// A new key is added with the source's value, parsed as a double.
					aggregate.Add( key, bandwidth ); 
				} 
			}

		}

		[ActionLog("MSGID_7DE7362")]
		public EDictionary	GetOUBandwidthData( OUKey oukey,
			Minonex.WVH.BandwidthAggregationType t,
			DateTime fromDate, DateTime toDate)
		{
			Hashtable bandwidthData;

			// Collects per-key totals for the OU; the Hashtable is then wrapped in an EDictionary
			// for the caller.
			bandwidthData = _GetOUBandwidth( oukey, t, fromDate, toDate );

			return new EDictionary(bandwidthData);
		}

		/// <summary>
		/// Utility method for acquiring the bandwidth for a given OU.
		/// </summary>
		/// <param name="oukey">The OUKey for the OU to get the bandwidth from.</param>
		/// <param name="t">The type of bandwith aggregation to perform.</param>
		/// <param name="fromDate">The start date to get the bandwidth from.</param>
		/// <param name="toDate">The end date to get the bandwidth from.</param>
		/// <returns>A Hashtable containing the bandwith information.</returns>
		private Hashtable _GetOUBandwidth( OUKey oukey,
			Minonex.WVH.BandwidthAggregationType t,
			DateTime fromDate, DateTime toDate)
		{

			OUData ou;

			Hashtable bandwidthData = new Hashtable();

			// A null key selects the current OU.
			if(oukey is null)
			{
				ou = cm.getCurrentOU();
			} 
			else
			{
				ou = cm.GetOU(oukey);
			}

			// A Site OU is a leaf: its total is its virtual services' usage plus their components'
			// usage, with no further recursion.
			if (ou.Type == "Site")
			{
				SiteConfigManager scm = AsSiteConfigManager();

				using (SiteManager sm = scm.LoadSite(ou.OUID))
				{
					foreach( Minonex.WVH.ServiceBackendPlugin.IVirtualService vsvc in sm.virtualServices.Values)
					{
						_AggregateBandwidth( bandwidthData, 
							vsvc.GetBandwidthUsage(fromDate, toDate ) );

						foreach( Minonex.WVH.ServiceBackendPlugin.IComponent i in vsvc.ComponentList(true))
						{
							// Every component listed with ComponentList(true) is cast directly, so
							// one that does not implement IVirtualServiceComponent throws
							// InvalidCastException.
							Minonex.WVH.ServiceBackendPlugin.IVirtualServiceComponent vsvcC =
								(Minonex.WVH.ServiceBackendPlugin.IVirtualServiceComponent)i;

							_AggregateBandwidth( bandwidthData,
								vsvcC.GetBandwidthUsage( fromDate, toDate ) );
						}
					}
				}
			}
			else
			{
				ResellerConfigManager rcm = AsResellerConfigManager();

				/*
				 * T_site aggregates The T_site OUs of sites directly under this OU. No T_reseller and T_service.
				 * T_reseller aggregates T_site, T_reseller, T_service and T_VSC OUs.
				 * T_service aggregates T_service and T_VSC OUs. This is OU-less vsc mode.
				 * T_all aggregates T_service, T_site and T_VSC OUs, but not the OU information of the current OU.
				 */

				if (t == BandwidthAggregationType.T_site ||
					t == BandwidthAggregationType.T_reseller ||
					t == BandwidthAggregationType.T_service ||
					t == BandwidthAggregationType.T_all )
				{
					// Each direct site is summed through a recursive call that lands in the Site
					// branch above. For example, with T_site only these sites are counted.
					SiteDataList sites = rcm.ListSiteData( null, ou.OUID );

					foreach( Minonex.WVH.SiteData site in sites.sites )
					{
						_AggregateBandwidth( bandwidthData,
							_GetOUBandwidth( site.OUID, t, fromDate, toDate ) );
					}
				}

				// Any type value outside the four tested here gives an empty table for a non-site
				// OU.
				if ( t == BandwidthAggregationType.T_service ||
					t == BandwidthAggregationType.T_reseller ||
					t == BandwidthAggregationType.T_all)
				{
					Minonex.Lib.DataBase.SearchObject search = new Minonex.Lib.DataBase.SearchObject();
					search.AddComparison("ParentOUID", ou.OUID.ID );
					// Only children of type Reseller whose ParentOUID is this OU are visited.
					search.AddComparison("Type","Reseller");
					ResellerDataList rdl = rcm.ListSubResellers( search );

					foreach( Minonex.WVH.ResellerData rd in rdl.resellers )
					{
						// Sub-resellers are always recursed with T_all, whatever t is. So
						// T_reseller and T_service also include every deeper site and
						// sub-reseller.
						_AggregateBandwidth( bandwidthData,
							_GetOUBandwidth( rd.OUID,
							BandwidthAggregationType.T_all,
							fromDate, toDate ) );
					}

				}

			}

			return bandwidthData;
		}
		
		[ActionLog("MSGID_32E7FF2D") ]
		public EDictionary GetSiteBandwidthData( Minonex.WVH.OUData o,
			DateTime fromDate, DateTime toDate)
		{
			SiteConfigManager scm = AsSiteConfigManager();
			Hashtable bandwidthData = new Hashtable();
			OUData ou;

			// A null OU uses the current OU. The given OU is not checked to be a site before
			// LoadSite is called.
			if (o is null)
			{
				ou = scm.getCurrentOU();
			}
			else
			{
				ou = o;
			}

			// Disposing the SiteManager at the end of the block follows the same pattern as the
			// Site branch of _GetOUBandwidth.
			using( SiteManager sm = scm.LoadSite( ou.OUID ) ) 
			{
				foreach( Minonex.WVH.ServiceBackendPlugin.IVirtualService vsvc in sm.virtualServices.Values)
				{
					_AggregateBandwidth( bandwidthData,
						vsvc.GetBandwidthUsage( fromDate, toDate ) );

					foreach( Minonex.WVH.ServiceBackendPlugin.IComponent i in vsvc.ComponentList( true) )
					{
						Minonex.WVH.ServiceBackendPlugin.IVirtualServiceComponent vsvcC =
							(Minonex.WVH.ServiceBackendPlugin.IVirtualServiceComponent) i;

						_AggregateBandwidth( bandwidthData,
							vsvcC.GetBandwidthUsage(fromDate, toDate ) );
					}
				}
			}

			return new EDictionary( bandwidthData );
		}
	}
}
