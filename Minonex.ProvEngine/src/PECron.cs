namespace Minonex.ProvEngine
{
	using System;
  using System.Web.Configuration;
  using System.Reflection;
  using Minonex.WVH;
  using Minonex.Lib;
  using Minonex.Lib.DataBase;
  using Minonex.Lib.Security;
  using Minonex.Lib.Backend;
  using System.Collections;
  using System.Threading;
  using System.Web.Services.Protocols;
  using System.Security.Principal;
  using System.Web;
  using System.Web.SessionState;

  using System.Runtime.Remoting.Messaging;

  using Microsoft.Win32.Security;

  public class PECron
	{
    private static string CronTableName = "CronJob";
    /// <summary>
    /// Grace period in seconds. It is added to the timer period in Init and taken from the interval
    /// in LockCron, so ticks come a little late while the due check allows a little early.
    /// </summary>
    private static int GRACE_PERIOD = 30;
    static private ArrayList timerList = null;
    static private Hashtable blockHash = null;
    static private IntPtr token = IntPtr.Zero;

    public static void Init() 
    {
      //First we go through the timers and call dispose on all of them
      //this will mean that we will not call any more timer events
      //after this point. The problem is that the timer that calls us
      //could still call into this function, so we need to update our
      //data in an atomic fashion
      if(timerList != null) 
      { 
        foreach(Timer t in timerList) 
        {
          t.Dispose();
        }
      }
      // The token is duplicated only once per process and stays in place across later Init calls;
      // every callback builds its service identity from it.
      if(token == IntPtr.Zero)
      {
        //First get a token representing the image account which is the one we are running under in this ASPX page
        IntPtr imageToken = WindowsIdentity.GetCurrent().Token;
        //Duplicate the image account token into an impersonation token.
        Win32.DuplicateToken( imageToken, SecurityImpersonationLevel.SecurityImpersonation, ref token );
      }
      blockHash = new Hashtable();
      timerList = new ArrayList();
      // The old timers were disposed above, but a callback may still be running. New tables are
      // filled while this lock is held.
      lock(blockHash)
      {
        using(DBManager dbConn = new DBManager(MinonexProvengine.sqlserver, Minonex.WVH.Constants.WVHDB)) 
        {
          dbConn.connect();
          Hashtable[] results = dbConn.select(CronTableName);
          foreach(Hashtable t in results) 
          {
            int interval = (int)t["Interval"];
            // A job with an interval of zero or less gets no timer and no block entry.
            if(interval > 0)
            {
              blockHash.Add(t["CronJobID"], new BoolObj(false));
              // The timer fires at once, then every (interval + 30) seconds. For example, an
              // interval of 300 gives a period of 330000 ms. The state array order must match the
              // order GenericCallback reads.
              timerList.Add(new Timer(new TimerCallback(PECron.GenericCallback), new object[] {t["CronJobID"], t["Name"], t["Data"]}, 0, (Convert.ToInt64(interval) + GRACE_PERIOD) * 1000));
            }
          }
        }
      }
    }

    private static void LockCron(DBManager dbconn, int cronJobId) 
    {
      //Make sure the connection has a valid transaction
      dbconn.assertTransaction();

      //Select and lock this cron job entry
      DBManager.TableSpec tblSpec = new DBManager.TableSpec(CronTableName, "(UPDLOCK)");
      // UPDLOCK holds this row until the transaction ends, so another PE instance that checks the
      // same job waits instead of also running it.
      DBManager.HashSelect cSelect = new DBManager.HashSelect(tblSpec, new string[] {"LastRun", "Interval"},
        (DBManager.SearchString)new object[] {"CronJobID", cronJobId});
      dbconn.ExecuteBatch(cSelect);
      if(cSelect.result.Length != 1) 
      {
        throw new Exception("Could not find match for cron job " + cronJobId);  
      }

      //We are now locked, time to check 
      DateTime lastRun = (DateTime)cSelect.result[0]["LastRun"];
      //We determine which jobs to run by checking if the difference between
      //the current time and the time its run last is greater than the interval, 
      //minus some leeway (grace period). Otherwise, no need to run it.
      TimeSpan interval = new TimeSpan(0, 0, (int)cSelect.result[0]["Interval"] - GRACE_PERIOD);
      // Database time is used for both stamps, so clock skew between PE hosts does not affect the
      // check.
      TimeSpan elapsed = dbconn.getDBTime().Subtract(lastRun);
      if(elapsed.CompareTo(interval) < 0)
      {
        // This throw lands in GenericCallback's inner catch, so skipping the job only writes a log
        // entry.
        throw new Exception("No need to run this function because not enough time has passed for this cron job " + cronJobId + ". Either another PE has already run this job OR you recently restarted your PE.");
      }
    }

    private static void UpdateLastRun(DBManager dbconn, int cronJobId) 
    {
      //Set the new current lastrun time
      dbconn.update(CronTableName, (DBManager.SetString)new object[] {"LastRun", dbconn.getDBTime()},
        (DBManager.SearchString)new object[] {"CronJobID", cronJobId});          
    }

    /// <summary>
    /// A generic grab all cron callback. The runtime state is an object
    /// array holding the id, the method name and the data stored at the
    /// database for this cron job.
    /// </summary>
    /// <param name="state"></param>
    public static void GenericCallback(Object state) 
    {
      string methodName = "uninitialized";
      int cronJobId = -1;
      string data = "uninitialized";
      try 
      {
        object[] stateInfo = (object[])state;
        cronJobId = (int)stateInfo[0];
        methodName = (string)stateInfo[1];
        data = stateInfo[2] as string;

        LocalLog.Log("PECron: Attempting to call {2}:[{0}] with data [{1}]", methodName, data, cronJobId);

        //if we are still fullfilling this call, we just abort the current call
        //if we are currently putting into our write channel (waiting on a getlock)
        //we just drop the current attempt
        BoolObj tmp = (BoolObj)blockHash[cronJobId] ;
        lock(tmp) 
        {
          // If the same job is still running from an earlier tick, this tick is dropped rather
          // than queued.
          if(tmp.state) 
          {
            LocalLog.Log("PECron: We are already waiting on a lock for this cron [{0}]. Skipping this call.", methodName);
            return;
          }

          tmp.state = true;
        }

        ISPConfigManager cm = null;
        DBManager dbconn = new DBManager(MinonexProvengine.sqlserver, Minonex.WVH.Constants.WVHDB);
        try 
        {
        dbconn.connect(); 
        WindowsIdentity svcImperIdentity = new WindowsIdentity(token);
        // The service identity and options go into the call context so that code further down the
        // call can impersonate them; they are cleared in the finally block.
        CallContext.SetData(Constants.PESERVICEACCOUNT, svcImperIdentity);
        CallContext.SetData("PEOptions", new Hashtable());
        if(Constants.UNIFY_MODE)
        {
          CallContext.SetData("PDC", ADSIUtil.GetPDC());
        }
        LocalLog.Log("PECron: Successfully initilized {0}:[{1}]", cronJobId, methodName);
          //Shared transaction, first we look up the cron function
          dbconn.beginTransaction();
          //First, take an (update) lock, so that any other instances of this PE can't do this job
          LockCron(dbconn, cronJobId);
          //Now update the last run time to ourselves. This will make other PE's leave us to do the work we want to do
          UpdateLastRun(dbconn, cronJobId);
          //now we have a connection and can do the next part in the same atomic transaction
          cm = new ISPConfigManager(dbconn, MinonexProvengine.ISPDomain, LoginRole.ProducerAdmin, MinonexProvengine.ISPDomain);
          using(MinonexProvengine pe = LogInToProvEngine(cm))
          {
            //Now we can invoke the PE method, passing ourselves
            LocalLog.Log("PECron: Invoking {0}:[{1}]", cronJobId, methodName);
            // methodName comes from the database and must name a public static method of this
            // class that takes (MinonexProvengine, string).
            typeof(PECron).GetMethod(methodName).Invoke(null, new object[] {pe, data});
          }
        }
        catch(Exception e) 
        {
          LocalLog.Error("PECron: Exception in inner loop error calling " + methodName, e);
        }
        finally 
        {
          try
          {
            //Finally just commit the transaction
            dbconn.commitTransaction();
          } 
          catch(Exception e)
          {
            LocalLog.Log("PECron: Exception while commiting transaction", e);
          }
          CallContext.SetData(Constants.PESERVICEACCOUNT, null);
          CallContext.SetData("PEOptions", null);
          if(Constants.UNIFY_MODE)
          {
            CallContext.SetData("PDC", null);
          }

          //We can end here, so mark it as another event can occur at this point
          lock(tmp) 
          {
            // The flag is cleared only after the transaction ends, so the next tick cannot start
            // while this run still holds the row lock.
            tmp.state = false;
          }
          dbconn.Dispose();
          if(cm != null)
          {
            cm.Dispose();
            cm = null;
          }
        }
      }
      catch(Exception e)
      { 
        LocalLog.Error("PECron: outer loop error calling " + methodName, e);
      }
      LocalLog.Log("PECron: Exiting call {2}:[{0}] with data [{1}]", methodName, data, cronJobId);
    }

    private static string CronjobUsername 
    {
      get 
      {
        string username = "cronjob";
        if(Constants.UNIFY_MODE) 
        {
          // In unify mode the account name is qualified with the ISP domain.
          username = username + "@" + MinonexProvengine.ISPDomain;
        }
        return username;
      }
    }

    private static MinonexProvengine LogInToProvEngine(ISPConfigManager cm) 
    {
      string u = CronjobUsername;
      //now log in as cronjob, while this looks like a heavy op, it only
      //happens once per cron job execution and then the load is handled
      //by SQL/our sessions/database cache. We could also cache these 
      //results for speed, but more complicated code
      UserData userdata = cm.GetUserData(new UserKey(u));
      // The cronjob account's stored password is decrypted with the shared user key to log in.
      string password = Util.SimpleDecrypt(userdata.EPassword, Util.USERPWD_KEY);
      MinonexProvengine pe = null;
      using(Logon logon = new Logon("", u, password)) 
      {
        // The Logon object is disposed when the using block exits; the returned engine outlives
        // it.
        pe = new MinonexProvengine(logon, null);
      } 
      return pe; 
    }

    //This function is supplied to test that the cron works and that the
    //exception mechanism works
    public static void CronTester(MinonexProvengine pe, string data) 
    {
      LocalLog.Log("CronTester: inside call");
      Random r = new Random();
      int i = r.Next(2);
      if(i == 1) 
      {
        LocalLog.Log("CronTester: made call throwing exception");
        throw new Exception("This exception is just a test");
      }
      else 
      {
        LocalLog.Log("CronTester: did nothing, exiting");
      }
    }

    public static void UsageMonitor(MinonexProvengine pe, string data) 
		{
      try
      {
				Guid guid = System.Guid.NewGuid();
        // An empty guid is not used; each run gets a fresh guid.
        pe.InvokePEMethod("CollectUsage", new object[] {}, guid);
			}
      catch(SDPException e)
			{
				if(e.HasSubExns())
				{
					string msg = "";
					foreach(ExceptionDetails s in e.ExcDetails.suberrors)
					{
						msg = msg + s.Format + "\n" ;
					}
					System.Diagnostics.Trace.WriteLine("Usage: A Errors while monitoring: "+msg);
				}
				else
				{
					System.Diagnostics.Trace.WriteLine( "Usage: B Errors while monitoring: "+e.Message);
				}
        // PreSerialize must run before Detail is read, so that the detail XML is filled in.
        e.PreSerialize();
				System.Diagnostics.Trace.WriteLine( "Usage: FULL EXCEPTION: " + e.Detail.FirstChild.InnerXml);
			}
		  catch(Exception e)
			{
				System.Diagnostics.Trace.WriteLine ( "Usage: C Errors while monitoring: "+e.ToString());
			}
    }


    public static void ServerMonitor(MinonexProvengine pe, string data) 
    {
      System.Diagnostics.Trace.WriteLine("ServerMonitor: Task starting");
      try
      {
				Guid guid = System.Guid.NewGuid();
				pe.InvokePEMethod("UpdateServersStatus",new object[] {}, guid);
      }
      catch(SDPException e)
			{
				if(e.HasSubExns())
				{
					string msg = "";
					foreach(ExceptionDetails s in e.ExcDetails.suberrors)
					{
						msg = msg + s.Format + "\n" ;
					}
					System.Diagnostics.Trace.WriteLine("ServerMonitor: A Errors while monitoring: "+msg);
				}
				else
				{
					System.Diagnostics.Trace.WriteLine( "ServerMonitor: B Errors while monitoring: "+e.Message);
				}
        e.PreSerialize();
				System.Diagnostics.Trace.WriteLine( "ServerMonitor: FULL EXCEPTION: " + e.Detail.FirstChild.InnerXml);
      }
      catch(Exception e)
			{
				System.Diagnostics.Trace.WriteLine ( "ServerMonitor: C Errors while monitoring: "+e.Message);
      }
    }

    public static void BandwidthMonitor(MinonexProvengine pe, string data)  
		{
			try 
			{
				Guid guid = System.Guid.NewGuid();
				// The object instances itself set the time.
				pe.InvokePEMethod("CollectStatistic",new object[] {data},guid);
			}
			catch (Exception e)
			{
				// Log it
				System.Diagnostics.Trace.WriteLine("BandwidthMonitor: Errors while monitoring: " + e.Message);
			}
      LocalLog.Log("Testing calling bandwidth monitor");
      LocalLog.Log(data);
		}

    public static void CallServiceComponentInstancePluginCron(MinonexProvengine pe, string data)
    {
      PluginCronObj cronObj = new PluginCronObj(data);
      Guid guid = System.Guid.NewGuid();
      object[] args = _prepareCronjobArgs(pe, cronObj.args);
      pe.InvokePEMethod("InvokeSvcMethodOnServer", new object[] {null, cronObj.serviceComponentID, cronObj.method, args}, guid);
    }

    public static void CallServiceComponentPluginCron(MinonexProvengine pe, string data)
    {
      PluginCronObj cronObj = new PluginCronObj(data);
      Guid guid = System.Guid.NewGuid();
      object[] args = _prepareCronjobArgs(pe, cronObj.args);
      pe.InvokePEMethod("InvokeSvcMethodOnServiceComponent", new object[] {cronObj.serviceComponentID, cronObj.method, args}, guid);
    }

    public static void CallServicePluginCron(MinonexProvengine pe, string data)
    {
      PluginCronObj cronObj = new PluginCronObj(data);
      Guid guid = System.Guid.NewGuid();
      object[] args = _prepareCronjobArgs(pe, cronObj.args);
      pe.InvokePEMethod("InvokeSvcMethodOnService", new object[] {cronObj.serviceID, cronObj.method, args}, guid);
    }

    //The plugin method gets the provisioning engine first, then the stored arguments
    private static object[] _prepareCronjobArgs(IProvEngine pe, string[] args)
    {
      ArrayList list = new ArrayList();
      // The engine always comes first, then the stored arguments in their original order.
      list.Add(pe);
      list.AddRange(args);
      return (object[])list.ToArray(typeof(object));
    }

    private class BoolObj
    {
      public bool state;

      public BoolObj(bool state)
      {
        this.state = state;
      }
    }

    //Cron data is laid out as
    //serviceName;serviceOwner;componentName;componentType;method;arg1;arg2;...
    private class PluginCronObj
    {
      public string method;
      public string[] args;
      public ServiceKey serviceID;
      public ServiceComponentKey serviceComponentID;

      public PluginCronObj(string data)
      {
        // The split is limited to 6 parts, so everything after the fifth ';' stays in parts[5].
        // That text is split again into the arguments. Data with fewer than six fields throws
        // here.
        string[] parts = data.Split(new char[] {';'}, 6);
        method = parts[4];
        this.args = parts[5].Split(new char[] {';'});
        serviceID = new ServiceKey(parts[0], parts[1]);
        // A component key is built from component name and type together with the service name and
        // owner.
        serviceComponentID = new ServiceComponentKey(parts[2], parts[3], parts[0], parts[1]);
      }
    }
	}
}
