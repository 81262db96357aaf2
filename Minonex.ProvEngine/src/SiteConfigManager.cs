/*
 * Site-level configuration operations built on the user-level manager: access checks, user plans,
 * user creation and removal with their virtual service rows, service listings, email templates,
 * action logs and export records. Most methods wrap inherited helpers such as getData, insertData,
 * listData and deleteData, and they share the inherited dbm connection. AddUser inserts parent
 * rows before child rows so that generated keys can be stamped onto the children. RemoveUser
 * deletes the children first and the user last. ExportAddToDB inserts an export record and then
 * trims older records for the same OU name.
 */
using System;
using System.Collections;
using Minonex.Lib.DataBase;
using Minonex.WVH;

namespace Minonex.ProvEngine
{

    public class SiteConfigManager : UserConfigManager
    {

	public SiteConfigManager(DBManager dbm, string contextName, LoginRole contextRole, string realOUName) : base(dbm, contextName, contextRole, realOUName) { }

	public SiteData GetSite(OUKey ouid) {
	    SiteData sd = new SiteData();
	    getData(ouid, sd);
	    return sd;
	}
		
	// This is a Site level implementation.  Site can edit anything
	// under him.
	public override UpdateMode AccessMode(OUKey oukey){

	    // Admin is granted only when the requested OU's ID equals this manager's own OUID. Any
	    // other OU is judged by UserConfigManager.AccessMode, which gives write on the user's own
	    // OU.
	    if ( oukey.ID == this.OUID.ID){
		return UpdateMode.admin;
	    }
	    return base.AccessMode(oukey);
	}
	
	public override UpdateMode AccessMode(OUKey oukey, UserKey userKey){
	    // The user key is ignored, so here access depends only on the OU, unlike the user-level
	    // overload, which also checks the user ID.
	    return AccessMode(oukey);
	}

	public PlanDefKey AddUserPlan (UserPlanInfo userPlan)
	{
	    return AddPlan(userPlan.UserPlan, userPlan.ServicePlanConfigs);
	}

	    
	public void SetUserPlan(UserPlanInfo plan)
	{
	    SetPlan(plan.UserPlan, plan.ServicePlanConfigs);
	}
        
	public UserPlanInfoList ListUserPlans(SearchObject search)
	{
	    UserPlanInfoList uplist = new UserPlanInfoList();

	    // ListPlans returns the total row count through the out parameter, and the returned array
	    // is cast to UserPlanInfo[].
	    uplist.plans = (UserPlanInfo[])ListPlans(search, UserPlanListInfo, out uplist.totalCount);

	    return uplist;
	}

	public UserPlanInfo GetUserPlan(PlanDefKey planID)
	{
	    return (UserPlanInfo)GetPlan(planID, UserPlanListInfo);
	}

    	public UserKey AddUser(UserInfo info)
	{
	    // The user is added under OU.OUID, the OU of the current context.
	    return AddUser(OU.OUID, info);
	}

	public UserKey AddUser(OUKey ouid, UserInfo info)
	{
	    
	    // The given OU overwrites any OUID already on the user record, and the info object is
	    // changed in place.
	    info.User.OUID = ouid;

	    // insertData returns the new row's integer key, which is wrapped as a UserKey so that
	    // child rows can refer to it.
	    int uid = insertData(info.User);

	    UserKey user = new UserKey(uid);

	    int vsuid;
	    // Each service row is inserted before its components so that its generated key, vsuid, can
	    // be set on them.
	    foreach (VirtualServiceUserInfo vsinfo in info.Services)
	    {
		// Set the user key
		vsinfo.User.UserID = user;
		// Insert VirtualServiceUserData
		vsuid = insertData(vsinfo.User);

		// This check runs after the user row and this service row have been inserted.
		if(vsinfo.Components.Length == 0)
		    // All VirtualServices must have a VirtualServiceComponent
		    throw new MustHaveComponentsException();

		foreach (VirtualServiceComponentUserData vscinfo in vsinfo.Components)
		{
		    vscinfo.VirtualServiceUserID = new VirtualServiceUserKey(vsuid);
		    // Each component copies its parent's VirtualServiceID so that the two rows match.
		    vscinfo.VirtualServiceID = vsinfo.User.VirtualServiceID;
        	    insertData(vscinfo);
		}
	    	
	    }

	    return user;
	}

	public void RemoveUser(UserKey userKey, bool forced)
	{
	    // Builds a subquery that selects the primary keys of the virtual service rows matching the
	    // user's where clause.
	    DBManager.MultiSubSelect vsuidSelect = new DBManager.MultiSubSelect(VirtualServiceUserData.VIEW_NAME,
		    VirtualServiceUserData.PRIMARY_KEY, (DBManager.SearchString)userKey.WhereClause);
	    // The same clause, primary key IN that subquery, is used for both deletes below.
	    DBManager.SearchString vsucWhereClause = (DBManager.SearchString)new object[] {VirtualServiceUserData.PRIMARY_KEY, vsuidSelect};


	    // Components must go first, because once the virtual service user rows are gone the
	    // subquery matches nothing and the component rows would stay behind.
	    dbm.delete(VirtualServiceComponentUserData.TABLE_NAME, vsucWhereClause);
	    dbm.delete(VirtualServiceUserData.TABLE_NAME, vsucWhereClause);

	    // The user row is removed last, after the rows that refer to it.
	    deleteData(userKey);
	}

	// This is a very private function that is only ment to be used in context of this object!!
	public ServiceComponentData[] GetSCDataFromVSCData(VirtualServiceComponentData[] vscDatas)
	{
	    // Only the component ID and display name are copied; the output keeps the length and order
	    // of the input.
	    ServiceComponentData[] scDatas = new ServiceComponentData[vscDatas.Length];
	    for(int i=0; i< vscDatas.Length; i++)
	    {
	        scDatas[i] = new ServiceComponentData();
	        scDatas[i].ServiceComponentID = vscDatas[i].ServiceComponentID;
	        scDatas[i].DisplayName = vscDatas[i].DisplayName;
	    }
		
	    return scDatas;
	}
	
	// This is a very private function that is only ment to be used in context of this object!!
	public ServiceData GetServiceDataFromVirtualServiceData(VirtualServiceData vsData)
	{
	    // Maps the virtual service's ServiceID, ServiceName, ServiceVersion and ServiceDisplayName
	    // onto a plain ServiceData.
	    ServiceData sData = new ServiceData();
	    sData.ServiceID = vsData.ServiceID;
	    sData.Name = vsData.ServiceName;
	    sData.Version = vsData.ServiceVersion;
	    sData.DisplayName = vsData.ServiceDisplayName;
		
	    return sData;
	}
	
	// This is a very private function that is only ment to be used in context of this object!!
	public ServiceInfo[] GetServiceInfoFromVirtualServiceInfo(VirtualServiceInfo[] vSvcs)
	{
	    ServiceInfo[] sInfos = new ServiceInfo[vSvcs.Length];
	    for(int i =0; i<vSvcs.Length; i++)
	    {
	        // Each entry pairs the converted service with its converted components, index for
	        // index.
	        sInfos[i] = new ServiceInfo(GetServiceDataFromVirtualServiceData(vSvcs[i].VirtualService));
	        sInfos[i].ServiceComponents=GetSCDataFromVSCData(vSvcs[i].VirtualServiceComponents);
	    }
	    return sInfos;
	}

    	public virtual ServiceInfo[] ListServices()
	{
		
	    ServiceInfo[] rv = null;
	    UpdateMode temp2=0;
	    // The site is always loaded by Site.OUID; the update mode returned through temp2 is not
	    // used.
	    SiteInfo sInfo =LoadSiteInfo(Site.OUID, out temp2);
	    rv = GetServiceInfoFromVirtualServiceInfo(sInfo.Services);
	    foreach (ServiceInfo svcInfo in rv)
	    {
		    // Quota groups are looked up by service ID, and every component is passed to
		    // GetServiceComponentQuotaTypes, whose return value is not kept.
		    svcInfo.QuotaGroups = GetServiceQuotaGroups(svcInfo.Service.ServiceID);
		    foreach (ServiceComponentData svcCompData in svcInfo.ServiceComponents)
		    {
		        GetServiceComponentQuotaTypes(svcCompData);
		    }
	    }
	    return rv;
	}
    	
	public void StartVirtualServiceComponent(OUKey ou, ServiceComponentKey sc)
	{
	    _StartVirtualServiceComponent(ou, sc);
	}
		
	public void StopVirtualServiceComponent(OUKey ou, ServiceComponentKey sc)
	{
	    _StopVirtualServiceComponent(ou, sc);
	}
		
	public void StartVirtualService(OUKey ou, ServiceKey vskey)
	{
	    _StartVirtualService(ou, vskey);
	}
	
	public void StopVirtualService(OUKey ou, ServiceKey vskey)
	{
	    _StopVirtualService(ou, vskey);
	}
	
	public TemplateTypeDataList ListTemplateTypes(SearchObject search)
	{
	    // A null search is replaced by a new SearchObject so that listData always receives one.
	    if (search == null)
		    search = new SearchObject();


	    TemplateTypeDataList templateList = new TemplateTypeDataList();
	    // ListEmailTemplates fills the last argument from its forUpdate flag; here that argument
	    // is always false.
	    templateList.template_types = (TemplateTypeData[])listData(TemplateTypeData.VIEW_NAME,
													  search,
													  typeof(TemplateTypeData),
													  out templateList.totalCount,
													  false);
	    
		

	    return templateList;
	}


	public void AddEmailTemplate(int TemplateTypeID, int OUID, string fromAddress, string subject, string data)
	{
	    EmailTemplateData emailData = new EmailTemplateData();
	    emailData.TemplateTypeID = new TemplateTypeKey(TemplateTypeID);
	    emailData.OUID = new OUKey(OUID);
	    emailData.FromAddress = fromAddress; 
	    emailData.Subject = subject; 
	    emailData.Data = data; 

	    insertData(emailData);
    	}
	
	public void DeleteEmailTemplates(OUKey ouid)
	{
	    deleteData(new EmailTemplateKey(ouid));
	}

	public void CreateInitialSiteTemplates(string type, string siteName, int OUID)
	{
	    // Every template created for the site uses "admin@" followed by siteName as its sender.
	    string fromAddress = "admin@" + siteName;
	    SearchObject search = new SearchObject();
	    search.AddComparison("Type", type);
	    TemplateTypeDataList dataList = ListTemplateTypes(search);
	
	    // The loop is bounded by totalCount, and each matching template type yields one email
	    // template for the OU with that type's subject and body.
	    for(int count = 0;count < dataList.totalCount;count++)
	    {
		TemplateTypeData data = dataList.template_types[count];
		AddEmailTemplate(data.TemplateTypeID.ID, OUID, fromAddress, data.Subject, data.Data);
	    }
	}
    	

	public void UpdateEmailTemplate(EmailTemplateData e)
	{
	    setData(e);
	}

    public EmailTemplateList ListEmailTemplates(SearchObject search, bool forUpdate)
	{
	    if (search == null)
		    search = new SearchObject();

	    EmailTemplateList templateList = new EmailTemplateList();
	    templateList.entries = (EmailTemplateData[])listData(EmailTemplateData.VIEW_NAME,
													 search,
													 typeof(EmailTemplateData),
													 out templateList.totalCount,
													 forUpdate);

	    return templateList;
    }


	public ActionLogList ListActionLog(SearchObject search)
	{
	    if (search == null)
		    search = new SearchObject();

	    ActionLogList actionList = new ActionLogList();
	    actionList.entries = (ActionLogEntryData[])listData(ActionLogEntryData.VIEW_NAME,
													 search,
													 typeof(ActionLogEntryData),
													 out actionList.totalCount,
													 false);

	    return actionList;
	}

	public SystemServerList GetCPSystemServerList(SearchObject search)
	{
	    if (search == null)
		    search = new SearchObject();

	    // The Type = "CP" comparison is added to the caller's own SearchObject, which is therefore
	    // modified.
	    search.AddComparison("Type", "CP");

	    return _GetSystemServerList(search);
	}
	
	// -------------- Export Management ---------------
	public ExportList ListExports(SearchObject search)
	{
	    if (search == null)
	    	search = new SearchObject();
	    
	    ExportList list = new ExportList();
	    list.entries = (ExportImportData[])listData(
		    ExportImportData.VIEW_NAME,
		    search,
		    typeof(ExportImportData),
		    out list.totalCount,
		    false);
	    
	    return list;
	}
	
	public void ExportAddToDB(string ouname, string outype, string location, string description,string TimeStamp)
	{
	     
	    ExportImportData Data = new ExportImportData();
	    Data.ID = new ExportImportKey(0); 
	    Data.Location = location;
	    Data.Description = description;
	    Data.OUName= ouname;
	    Data.Type= outype;
	    // The TimeStamp argument is stored in the Parent field.
	    Data.Parent = TimeStamp;
	    // The export time is stored in UTC.
	    Data.DateTimeOfExport = DateTime.Now.ToUniversalTime();
	    // ExportedBy records this manager's OU ID.
	    Data.ExportedBy = OUID.ID;
	    
	    try
	    {
		Data.insert(dbm);
	    }
	    catch(Exception e)
	    {
		throw e;
	    }
	    
	    
	    
	    // Now check for the the number of OU's with this ouname in the DB and delete any more than 5
	    SearchObject searchop = new SearchObject();
	    // Selects only the ID of exports with this OU name, ordered by DateTimeOfExport with the
	    // flag false and limited to 5 rows; these are the rows that are kept.
	    string[] fieldOpts = {"ID"};
	    searchop.AddComparison(new Comparison("OUName",ouname));
	    SearchOrder order =new SearchOrder("DateTimeOfExport",false);
	    searchop.OrderBy.Add(order);
	    searchop.Limit = 5;
	    Hashtable[] results = dbm.select(ExportImportData.TABLE_NAME,fieldOpts,searchop);
	    SearchObject deleteSearchop = new SearchObject();
	    deleteSearchop.AddComparison(new Comparison("OUName",ouname));
	    bool deleteFlag = false;
	    // Each kept row adds an ID != id condition to the delete filter, so the delete removes
	    // every row with this OU name except those selected. With 7 exports, 5 are selected and 2
	    // are deleted. The first hashtable entry is read as the ID because ID is the only field
	    // selected.
	    foreach(Hashtable hash in results)
	    {   
	    	IDictionaryEnumerator enumList = hash.GetEnumerator();
	    	enumList.MoveNext();
	    	int id = (int)enumList.Value; 
	      	deleteSearchop.AddComparison(new Comparison("ID",CompareType.IS_NOT_EQUAL,id));
	      	deleteFlag= true;   
	    }
	    // If the select returned no rows, no delete runs; without this, a filter on the OU name
	    // alone would remove all of its rows.
	    if(deleteFlag)
	    {
	    	try
	    	{
	    	    dbm.delete(ExportImportData.TABLE_NAME,deleteSearchop);
	    	}
	    	catch
	    	{
	    	    throw;
	    	}
	    }
	    
	}
    }

} // End Namespace Minonex.ProvEngine
