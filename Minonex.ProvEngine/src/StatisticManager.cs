/*
 * Gathers monitor statistics from service component plugins, stores them as StatisticLog rows in
 * the statistics database, and answers difference and per-interval history queries over those
 * rows. CollectStatistic first builds ResellerMap from the OU hierarchy in the configuration
 * database. It then asks each distinct service component's plugin for organization-level and
 * server-level values. insertStatistic turns each value into a row with counter, diff and
 * cumulative fields derived from the previous stored row, and queues it in OrganizationStatistics
 * or ServerStatistics. Organization rows are also summed into their reseller ancestors, and queued
 * rows are written under the nested-transaction counter kept by BeginTransaction and its partners.
 * Before a new row is queued, the previous row is stamped with hour, day, week and month boundary
 * bits, which the historical queries filter on to pick one row per interval.
 */
using System;
using System.Collections;
using System.Globalization;
using Minonex.Lib.DataBase;
using Minonex.WVH;

namespace Minonex.ProvEngine
{

    /// <summary>
    /// An instance carries per-run state in ResellerMap, the two queued row lists and nestLevel,
    /// which CollectStatistic's helpers read and reset as they go.
    /// </summary>
    public class StatisticManager
    {
        /// <summary>
        /// Statistics database: StatisticLog and statistic instance views are read here, new rows
        /// are inserted here, and every transaction this class starts runs on it; Dispose releases
        /// only this manager.
        /// </summary>
        protected DBManager statisticDBM;
        /// <summary>
        /// Configuration database holding OUs, system servers, service component instances and
        /// virtual service components; it is used only through listData reads for name-to-ID
        /// lookups and the reseller tree.
        /// </summary>
        protected DBManager configDBM;
        /// <summary>
        /// Keyed by OUID; each value holds a reseller's pending roll-up rows per statistic instance
        /// and its parent reseller ID. GenerateResellerTree fills it, updateResellerTreeData sums
        /// into it, and collectOrgStatistics drains it.
        /// </summary>
        protected Hashtable resellerMap;
        /// <summary>
        /// Depth of nested BeginTransaction calls; the database transaction is opened only at depth
        /// 0 and ended only when the count returns to 0.
        /// </summary>
        private int                nestLevel = 0;
        /// <summary>
        /// Rows queued by insertStatistic for the component being processed; collectOrgStatistics
        /// sets this field to null first, so the lazy getter starts a fresh list.
        /// </summary>
        protected ArrayList organizationStatistics;
        /// <summary>
        /// Server rows queued by insertStatistic; collectServerStatistics resets it to null per
        /// component in the same way.
        /// </summary>
        protected ArrayList serverStatistics;
        /// <summary>
        /// Stores both managers without opening anything; no transaction is active until
        /// BeginTransaction.
        /// </summary>
        public StatisticManager(DBManager statisticDB, DBManager configDB)
        {
            statisticDBM = statisticDB;
            configDBM = configDB;
        }
        /// <summary>
        /// Runs Dispose when the object is collected without an explicit Dispose call; an explicit
        /// call suppresses this finalizer.
        /// </summary>
        ~StatisticManager()
        {
 			Dispose();
        }
  	    /// <summary>
  	    /// Disposes the statistics manager and suppresses finalization; the configuration manager
  	    /// is left to whoever created it.
  	    /// </summary>
  	    public void Dispose()
        {
            statisticDBM.Dispose();
            GC.SuppressFinalize(this);
        }

        #region Properties
        /// <summary>
        /// All StatisticLog queries, inserts, updates and transaction calls go through this
        /// property.
        /// </summary>
        internal DBManager DBConnection
        {
            get
            {
                return statisticDBM;
            }
        }
        /// <summary>
        /// Created on first access, so GenerateResellerTree and CollectStatistic can add to it
        /// without a separate setup step.
        /// </summary>
        internal Hashtable ResellerMap
        {
            get
            {
                if (resellerMap == null)
                {
                    resellerMap = new Hashtable();
                }
                return resellerMap;
            }
        }
        /// <summary>
        /// Returns a new empty list whenever the backing field is null, which is how
        /// collectOrgStatistics clears the queue between components.
        /// </summary>
        internal ArrayList OrganizationStatistics
        {
            get
            {
                if (organizationStatistics == null)
                {
                    organizationStatistics = new ArrayList();
                }
                return organizationStatistics;
            }
        }
        /// <summary>
        /// Same lazy reset pattern as OrganizationStatistics, used by collectServerStatistics.
        /// </summary>
        internal ArrayList ServerStatistics
        {
            get
            {
                if (serverStatistics == null)
                {
                    serverStatistics = new ArrayList();
                }
                return serverStatistics;
            }
        }
        #endregion

        #region Transaction
        /// <summary>
        /// Only the outermost call starts a database transaction. Example: Begin, Begin, Commit,
        /// Commit issues one beginTransaction on the first call and one commitTransaction on the
        /// last.
        /// </summary>
        public void BeginTransaction()
        {
            if (nestLevel == 0)
            {
                this.DBConnection.beginTransaction();
            }
            ++nestLevel;
        }

        /// <summary>
        /// Decrements the depth and commits only when it reaches zero; calling it with no open
        /// level throws InternalErrorException instead of committing.
        /// </summary>
        public void CommitTransaction()
        {
            if (nestLevel > 0)
            {
                --nestLevel;
                if (nestLevel == 0)
                {
                    this.DBConnection.commitTransaction();
                }
            }
            else
            {
                throw new InternalErrorException("Statistics- Invalid nestLevel");
            }
        }

        /// <summary>
        /// Decrements one level and rolls back only when the depth reaches zero. With depth 2, an
        /// inner rollback only lowers it to 1, leaving the outer level to end the database
        /// transaction. At depth 0 the call does nothing.
        /// </summary>
        public void RollbackTransaction()
        {
            if (nestLevel > 0)
            {
                --nestLevel;
                if (nestLevel == 0)
                {
                    this.DBConnection.rollbackTransaction();
                }
            }
        }
        #endregion

        #region data_collection_and_analysis
        /// <summary>
        /// The data argument is the monitor name passed down to every statistic instance lookup.
        /// The reseller tree is built before any values are collected, because insertStatistic
        /// needs ResellerMap to route organization rows to their resellers.
        /// </summary>
        public void CollectStatistic(String data)
        {
            GenerateResellerTree(null, null);
            // Key 1 is added only when absent, as the tree search may have filed a reseller with
            // OUID 1 or this may run a second time on the same instance.
            if (!ResellerMap.ContainsKey(1))
            {
                ResellerMap.Add(1, new ResellerStatisticInfo((OUKey)null));
            }
            collectServiceComponentsStatistics(data);
        }
        #endregion        

        /// <summary>
        /// Resolves the OU key to a numeric OUID, then returns getStatisticDiff over OUID-keyed
        /// rows. A key without an ID is searched in the OU table of the configuration database
        /// using its where clause, and the first match wins. When nothing matches, element 1 of
        /// that clause becomes the text of OrgDoesNotExistException.
        /// </summary>
        [Minonex.WVH.ServicePlugin.ExportAttribute]
        public long GetOUStatisticDiff(OUKey ou, StatisticInstanceKey stat, DateTime from, DateTime to)
        {
            OUData[] dataList = null;
            int OUid = 0;
            if (!ou.isIDSet())
            {
                dataList = (OUData[])listData("OU", (DBManager.SearchString)(object[])ou.WhereClause, typeof(OUData), configDBM);
                if (dataList.Length == 0)
                {
                    throw new OrgDoesNotExistException(((object[])ou.WhereClause)[1].ToString());
                }
                OUid = dataList[0].OUID.ID;
            }
            else
            {
                OUid = ou.ID;
            }
            return getStatisticDiff(
                OUid,
                stat, from, to, "OUID");
        }
		/// <summary>
		/// Uses the same OU resolution as GetOUStatisticDiff, then hands off to
		/// getHistoricalStatisticInfo with the OUID column to get per-interval values between from
		/// and to.
		/// </summary>
		[Minonex.WVH.ServicePlugin.ExportAttribute]
        public HistoricalStatisticList GetOUHistoricalStatisticInfo(OUKey ou, StatisticInstanceKey stat, DateTime from,
            DateTime to, StatisticInterval interval)
        {
            OUData[] dataList = null;
            int OUid = 0;
            if (!ou.isIDSet())
            {
                dataList = (OUData[])listData("OU", (DBManager.SearchString)(object[])ou.WhereClause, typeof(OUData), configDBM);
                if (dataList.Length == 0)
                {
                    throw new OrgDoesNotExistException(((object[])ou.WhereClause)[1].ToString());
                }
                OUid = dataList[0].OUID.ID;
            }
            else
            {
                OUid = ou.ID;
            }
            return getHistoricalStatisticInfo(OUid, stat, from, to, interval, "OUID");
        }

        /// <summary>
        /// Resolves a server key to its SystemServerID, searching the system server table in the
        /// configuration database when the key has no ID, and diffs rows on the ResourceID column.
        /// No match throws ServerDoesNotExistException with an empty name.
        /// </summary>
        [Minonex.WVH.ServicePlugin.ExportAttribute]
        public long GetServerStatisticDiff(SystemServerKey serverID, StatisticInstanceKey stat, DateTime from, DateTime to)
        {
            SystemServerData[] dataList = null;
            int resourceId = 0;
            if (!serverID.isIDSet())
            {
                dataList = (SystemServerData[])listData(SystemServerData.TABLE_NAME, (DBManager.SearchString)(object[])serverID.WhereClause, typeof(SystemServerData), configDBM);
                if (dataList.Length == 0)
                {
                    throw new ServerDoesNotExistException("");
                }
                resourceId = dataList[0].SystemServerID.ID;
            }
            else
            {
                resourceId = serverID.ID;
            }
            return getStatisticDiff(
                resourceId,
                stat, from, to, "ResourceID");
        }
		/// <summary>
		/// History counterpart of GetServerStatisticDiff, working over the ResourceID column.
		/// </summary>
		[Minonex.WVH.ServicePlugin.ExportAttribute]
        public HistoricalStatisticList GetServerHistoricalStatisticInfo(SystemServerKey serverID, StatisticInstanceKey stat, DateTime from,
            DateTime to, StatisticInterval interval)
        {
            SystemServerData[] dataList = null;
            // The key's ID is read first and kept only when isIDSet is true; otherwise the
            // looked-up server's ID replaces it.
            int resourceId = serverID.ID;
            if (!serverID.isIDSet())
            {
                dataList = (SystemServerData[])listData(SystemServerData.TABLE_NAME, (DBManager.SearchString)(object[])serverID.WhereClause, typeof(SystemServerData), configDBM);
                if (dataList.Length == 0)
                {
                    throw new ServerDoesNotExistException("");
                }
                resourceId = dataList[0].SystemServerID.ID;
            }
            return getHistoricalStatisticInfo(resourceId, stat, from, to, interval, "ResourceID");
        }

        /// <summary>
        /// Returns a difference of one statistic for one OU or server, where level names the column
        /// (OUID or ResourceID). The instance decides the field: MonitorType 2 reads
        /// CumulativeValue, and any other type reads StatisticValue. With no row in [from, to) the
        /// result is 0. With one row, it is compared with the last row before from. With two or
        /// more, the first row of the in-range query is subtracted from the first row of refRow.
        /// </summary>
        private long getStatisticDiff(int id, StatisticInstanceKey stat, DateTime from, DateTime to, string level)
        {
            StatisticLog latestRecord;
            StatisticLog olderRecord;
            SearchObject latest = new SearchObject();
            SearchObject refRow = new SearchObject();
            SearchObject earliest = new SearchObject();
            SearchObject StatisticInstanceRow = new SearchObject();
            // Timestamps are formatted as en-US text with a 12-hour clock and AM/PM marker, so
            // 14:05 becomes 02:05:00 PM; each TStamp comparison receives this text.
            IFormatProvider ciFr = new System.Globalization.CultureInfo("en-US", true);
            Comparison[] comps = new Comparison[2];
            // latest covers the half-open range [from, to): from itself is included, to is not.
            comps[0] = new Comparison("TStamp", CompareType.GREATEREQUAL, from.ToString("yyyy-MM-dd hh:mm:ss tt", ciFr));
            comps[1] = new Comparison("TStamp", CompareType.LESS, to.ToString("yyyy-MM-dd hh:mm:ss tt", ciFr));
            CompositeComparison comp = new CompositeComparison(comps, CompositeComparison.ComparisonType.AND);

            latest.AddComparison(comp);
            // refRow and earliest have only an upper bound: before to and before from
            // respectively.
            refRow.AddComparison(new Comparison("TStamp", CompareType.LESS, to.ToString("yyyy-MM-dd hh:mm:ss tt", ciFr)));
            earliest.AddComparison(new Comparison("TStamp", CompareType.LESS, from.ToString("yyyy-MM-dd hh:mm:ss tt", ciFr)));
            latest.AddComparison(level, id);
            refRow.AddComparison(level, id);
            earliest.AddComparison(level, id);
            // A key with an ID matches by StatisticInstanceID; otherwise every query, including
            // the instance lookup, matches by MonitorName.
            if (stat.isIDSet())
            {
                latest.AddComparison("StatisticInstanceID", stat.ID);
                refRow.AddComparison("StatisticInstanceID", stat.ID);
                StatisticInstanceRow.AddComparison("StatisticInstanceID", stat.ID);
                earliest.AddComparison("StatisticInstanceID", stat.ID);
            }
            else
            {
                latest.AddComparison("MonitorName", stat.MonitorName);
                refRow.AddComparison("MonitorName", stat.MonitorName);
                StatisticInstanceRow.AddComparison("MonitorName", stat.MonitorName);
                earliest.AddComparison("MonitorName", stat.MonitorName);
            }

            // latest needs at most two rows to tell the single-row case from the multi-row case;
            // the other queries need just one.
            latest.Limit = 2;
            refRow.Limit = 1;
            earliest.Limit = 1;
            StatisticInstanceRow.Limit = 1;

            // The instance query filters only by ID or monitor name, not by OU or server, and has
            // Limit 1, so zero matches is the case that throws NoStatisticRecordFoundException.
            StatisticInstanceData[] si = (StatisticInstanceData[])listData(
                StatisticInstanceData.VIEW_NAME, StatisticInstanceRow, typeof(StatisticInstanceData), DBConnection);
            if (si.Length != 1)
            {
                throw new NoStatisticRecordFoundException();
            }

            bool isCumulative = false;
            if (si[0].MonitorType == 2)
            {
                isCumulative = true;
            }

            // latest uses the opposite TStamp order flag from refRow and earliest, which use the
            // same flag as getPreviousRecord.
            latest.OrderBy.Add(new SearchOrder("TStamp", true));
            refRow.OrderBy.Add(new SearchOrder("TStamp", false));
            earliest.OrderBy.Add(new SearchOrder("TStamp", false));

            StatisticLog[] statisticLogArray = (StatisticLog[])listData(
                StatisticLog.VIEW_NAME, latest, typeof(StatisticLog), DBConnection);

            bool atBoundary = false;
            if (statisticLogArray.Length == 0)
            {
                return 0;
            }

            // One row in range: it stands for both ends, and the result comes from comparing it
            // with the last row before from.
            if (statisticLogArray.Length == 1)
            {
                latestRecord = statisticLogArray[0];
                olderRecord = statisticLogArray[0];
                atBoundary = true;
            }
            else
            {
                // Two or more rows: refRow, bounded only by to, always finds at least one row
                // because latest already found rows below to, so index 0 exists.
                latestRecord = statisticLogArray[0];
                statisticLogArray = (StatisticLog[])listData(StatisticLog.VIEW_NAME, refRow, typeof(StatisticLog), DBConnection);
                olderRecord = statisticLogArray[0];
            }
            if (atBoundary)
            {
                statisticLogArray = (StatisticLog[])listData(
                    StatisticLog.VIEW_NAME, earliest, typeof(StatisticLog), DBConnection);
                // No row before from means the lone in-range value is returned as is. Example for
                // a cumulative instance: an in-range CumulativeValue of 150 with a prior row at
                // 100 gives 50; with no prior row it gives 150.
                if (statisticLogArray.Length != 1)
                {
                    if (isCumulative)
                    {
                        return olderRecord.CumulativeValue;
                    }
                    else
                    {
                        return olderRecord.StatisticValue;
                    }
                }
                else
                {
                    if (isCumulative)
                    {
                        return olderRecord.CumulativeValue - statisticLogArray[0].CumulativeValue;
                    }
                    else
                    {
                        return olderRecord.StatisticValue - statisticLogArray[0].StatisticValue;
                    }
                }
            }
            else
            {
                // Multi-row result: refRow's value minus the value of the first in-range row.
                if (isCumulative)
                {
                    return olderRecord.CumulativeValue - latestRecord.CumulativeValue;
                }
                else
                {
                    return olderRecord.StatisticValue - latestRecord.StatisticValue;
                }
            }
        }
        /// <summary>
        /// Builds one HistoricalStatisticItem per interval step between from and to for one OU or
        /// server. Only rows whose TimebitField carries a boundary flag for the requested unit are
        /// read; updatePreviousRecord sets these flags on the last row before an hour, day, week or
        /// month changes. Each slot takes the next such row if it falls in the slot's time frame;
        /// otherwise StatisticValue -1 marks the slot as empty. MonitorType 2 again selects
        /// CumulativeValue.
        /// </summary>
        private HistoricalStatisticList getHistoricalStatisticInfo(int id, StatisticInstanceKey stat, DateTime from, DateTime to,
            StatisticInterval interval, string level)
        {
            SearchObject statisticLogrow = new SearchObject();
            SearchObject StatisticInstanceRow = new SearchObject();
            SearchObject earliest = new SearchObject();



            IFormatProvider ciFr = new System.Globalization.CultureInfo("en-US", true);

            statisticLogrow.AddComparison(new Comparison("TStamp", CompareType.GREATEREQUAL, from.ToString("yyyy-MM-dd hh:mm:ss tt", ciFr)));
            statisticLogrow.AddComparison(new Comparison("TStamp", CompareType.LESS, to.ToString("yyyy-MM-dd hh:mm:ss tt", ciFr)));
            // Unlike the range query, earliest includes rows stamped exactly at to and has no
            // lower bound or boundary filter.
            earliest.AddComparison(new Comparison("TStamp", CompareType.LESSEQUAL, to.ToString("yyyy-MM-dd hh:mm:ss tt", ciFr)));


            // Each interval accepts the eight Boundary values whose name includes its unit, so a
            // row flagged for both day and hour is found by both a DAY and an HOUR query. The
            // eight comparisons are joined with OR.
            Comparison[] comps = new Comparison[8];
            if (interval.Equals(StatisticInterval.DAY))
            {
                comps[0] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.Day);
                comps[1] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.HourDay);
                comps[2] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.MonthDay);
                comps[3] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.MonthDayHour);
                comps[4] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.MonthWeekDay);
                comps[5] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.MonthWeekDayHour);
                comps[6] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.WeekDay);
                comps[7] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.WeekDayHour);
            }
            else if (interval.Equals(StatisticInterval.HOUR))
            {
                comps[0] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.Hour);
                comps[1] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.HourDay);
                comps[2] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.MonthDayHour);
                comps[3] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.MonthHour);
                comps[4] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.MonthWeekHour);
                comps[5] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.MonthWeekDayHour);
                comps[6] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.WeekDayHour);
                comps[7] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.WeekHour);
            }
            else if (interval.Equals(StatisticInterval.MONTH))
            {
                comps[0] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.Month);
                comps[1] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.MonthDay);
                comps[2] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.MonthDayHour);
                comps[3] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.MonthHour);
                comps[4] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.MonthWeek);
                comps[5] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.MonthWeekDay);
                comps[6] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.MonthWeekDayHour);
                comps[7] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.MonthWeekHour);
            }
            else if (interval.Equals(StatisticInterval.WEEK))
            {
                comps[0] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.MonthWeek);
                comps[1] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.MonthWeekDay);
                comps[2] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.MonthWeekDayHour);
                comps[3] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.MonthWeekHour);
                comps[4] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.Week);
                comps[5] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.WeekDay);
                comps[6] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.WeekDayHour);
                comps[7] = new Comparison("TimebitField", CompareType.EQUAL, Boundary.WeekHour);
            }
            CompositeComparison comp = new CompositeComparison(comps, CompositeComparison.ComparisonType.OR);

            //get the stats with the from and to dates that match the boundary.
            statisticLogrow.AddComparison(level, id);
            earliest.AddComparison(level, id);
            // Instance matching follows the same ID-or-MonitorName rule as getStatisticDiff, and
            // the instance lookup again ignores level and id.
            if (stat.isIDSet())
            {
                statisticLogrow.AddComparison("StatisticInstanceID", stat.ID);
                StatisticInstanceRow.AddComparison("StatisticInstanceID", stat.ID);
                earliest.AddComparison("StatisticInstanceID", stat.ID);
            }
            else
            {
                statisticLogrow.AddComparison("MonitorName", stat.MonitorName);
                StatisticInstanceRow.AddComparison("MonitorName", stat.MonitorName);
                earliest.AddComparison("MonitorName", stat.MonitorName);
            }
            StatisticInstanceRow.Limit = 1;

            StatisticInstanceData[] si = (StatisticInstanceData[])listData(
                StatisticInstanceData.VIEW_NAME, StatisticInstanceRow, typeof(StatisticInstanceData), DBConnection);
            if (si.Length != 1)
            {
                throw new NoStatisticRecordFoundException();
            }

            bool isCumulative = false;
            if (si[0].MonitorType == 2)
            {
                isCumulative = true;
            }

            // Boundary rows are ordered with the same TStamp flag as latest in getStatisticDiff;
            // the slot walk below relies on them arriving in slot order.
            statisticLogrow.OrderBy.Add(new SearchOrder("TStamp", true));
            statisticLogrow.AddComparison(comp);
            StatisticLog[] statLogs = (StatisticLog[])listData(
                StatisticLog.VIEW_NAME, statisticLogrow, typeof(StatisticLog), DBConnection);

            // One row at or before to, ordered with the same TStamp flag as getPreviousRecord; it
            // can supply a value for slots left after the boundary rows run out.
            earliest.Limit = 1;
            earliest.OrderBy.Add(new SearchOrder("TStamp", false));
            StatisticLog[] earliestStatisticLogs = (StatisticLog[])listData(
                StatisticLog.VIEW_NAME, earliest, typeof(StatisticLog), DBConnection);
            HistoricalStatisticItem[] historicalStatisticLog = null;
            bool addBubble = false;
            bool atBoundary = false;
            bool earliestAvailable = false;
            if (statLogs.Length > 0)
            {
                atBoundary = true;
            }
            if (earliestStatisticLogs.Length > 0)
            {
                earliestAvailable = true;
            }
            // addBubble is set when the earliest row is not already the last boundary row, so that
            // row can fill a slot after statLogs are used up. With no boundary rows at all,
            // earliest is the only possible source.
            if (atBoundary && earliestAvailable != false)
            {
                // Equal StatIDs mean the earliest row is the same as the last boundary row, so it
                // is not added a second time.
                if (earliestStatisticLogs[0].StatID == statLogs[statLogs.Length - 1].StatID)
                {
                    historicalStatisticLog = new HistoricalStatisticItem[statLogs.Length];
                    addBubble = false;
                }
                else
                {
                    historicalStatisticLog = new HistoricalStatisticItem[statLogs.Length + earliestStatisticLogs.Length];
                    addBubble = true;
                }
            }
            else if (atBoundary)
            {
                historicalStatisticLog = new HistoricalStatisticItem[statLogs.Length];
            }
            else
            {
                addBubble = true;
                historicalStatisticLog = new HistoricalStatisticItem[earliestStatisticLogs.Length];
            }

            HistoricalStatisticList historicalList = new HistoricalStatisticList ();
            // Copies the boundary rows in query order into the intermediate array; when addBubble
            // is set and earliest exists, the earliest row takes the final slot.
            for (int count = 0; count < statLogs.Length; count++)
            {
                historicalStatisticLog[count] = new HistoricalStatisticItem();
                historicalStatisticLog[count].from = statLogs[count].TStamp;
                if (isCumulative)
                {
                    historicalStatisticLog[count].StatisticValue = statLogs[count].CumulativeValue;
                }
                else
                {
                    historicalStatisticLog[count].StatisticValue = statLogs[count].StatisticValue;
                }
            }
            if (addBubble)
            {
                if (earliestAvailable)
                {
                    historicalStatisticLog[historicalStatisticLog.Length - 1] = new HistoricalStatisticItem();
                    historicalStatisticLog[historicalStatisticLog.Length - 1].from = earliestStatisticLogs[0].TStamp;
                    if (isCumulative)
                    {
                        historicalStatisticLog[historicalStatisticLog.Length - 1].StatisticValue = earliestStatisticLogs[0].CumulativeValue;
                    }
                    else
                    {
                        historicalStatisticLog[historicalStatisticLog.Length - 1].StatisticValue = earliestStatisticLogs[0].StatisticValue;
                    }
                }

            }

            historicalList.stats = historicalStatisticLog;
            historicalList.from = from;
            historicalList.to = to;
            // The slot walk starts at from and advances by one interval per slot.
            DateTime currentDate = from;
            int dateDiff = 0;
            DateTime week;
            DateTime month;
            // For WEEK the span is widened before counting: from is moved back by its weekday
            // number (Monday 1 to Sunday 7) and to is moved forward the same way, while
            // currentDate still starts at from. Example: from on a Wednesday goes back 3 days to a
            // Sunday, and to on the Wednesday 14 days later goes forward 3 to a Saturday; 20 days
            // divide to 2 weeks, so there are 2 slots.
            if (interval == StatisticInterval.WEEK)
            {
                week = currentDate.AddDays(ConvertDayOfWeekToInt(currentDate.DayOfWeek) * -1);
                month = to.AddDays(ConvertDayOfWeekToInt(to.DayOfWeek));
                dateDiff = getDateDiff(week, month, interval);
            }
            else
            {
                // Other intervals count whole units with getDateDiff; a count of zero yields an
                // empty stats array.
                dateDiff = getDateDiff(currentDate, to, interval);
            }
            int stepCounter = 0;
            {
                ciFr = new System.Globalization.CultureInfo("en-US", true);
                HistoricalStatisticItem[] sreturn = null;
                // There are dateDiff slots. stepCounter tracks the next unused boundary row, so
                // each row fills at most one slot.
                sreturn = new HistoricalStatisticItem[dateDiff];
                for (int count = 0; count < sreturn.Length; count++)
                {
                    sreturn[count] = new HistoricalStatisticItem();
                    if (stepCounter < statLogs.Length)
                    {
                        // A row fills the slot when isSameTimeFrame puts its TStamp in
                        // currentDate's frame, and the slot's from is then the row's own
                        // timestamp, not currentDate. Otherwise the row waits for a later slot and
                        // this one gets -1.
                        if (isSameTimeFrame(statLogs[stepCounter].TStamp, currentDate, interval))
                        {
                            sreturn[count].from = statLogs[stepCounter].TStamp;
                            if (isCumulative)
                            {
                                sreturn[count].StatisticValue = statLogs[stepCounter].CumulativeValue;
                            }
                            else
                            {
                                sreturn[count].StatisticValue = statLogs[stepCounter].StatisticValue;
                            }
                            sreturn[count].from = statLogs[stepCounter].TStamp;
                            ++stepCounter;
                        }
                        else
                        {
                            sreturn[count].StatisticValue = -1;
                            sreturn[count].from = currentDate;
                        }
                    }
                    else if (addBubble && earliestAvailable != false)
                    {
                        if (isSameTimeFrame(earliestStatisticLogs[0].TStamp, currentDate, interval))
                        {
                            sreturn[count] = new HistoricalStatisticItem();
                            sreturn[count].from = earliestStatisticLogs[0].TStamp;
                            if (isCumulative)
                            {
                                sreturn[count].StatisticValue = earliestStatisticLogs[0].CumulativeValue;
                            }
                            else
                            {
                                sreturn[count].StatisticValue = earliestStatisticLogs[0].StatisticValue;
                            }
                        }
                        else
                        {
                            sreturn[count].StatisticValue = -1;
                            sreturn[count].from = currentDate;
                        }
                    }
                    else
                    {
                        sreturn[count].StatisticValue = -1;
                        sreturn[count].from = currentDate;
                    }

                    // MONTH steps use AddMonths, which clamps to the last day of a shorter month,
                    // so a from on day 31 lands on that shorter month's last day and later steps
                    // keep the smaller day.
                    switch (interval)
                    {
                        case StatisticInterval.HOUR:
                            currentDate = currentDate.AddHours(1);
                            break;
                        case StatisticInterval.DAY:
                            currentDate = currentDate.AddDays(1);
                            break;
                        case StatisticInterval.WEEK:
                            currentDate = currentDate.AddDays(7);
                            break;
                        case StatisticInterval.MONTH:
                            currentDate = currentDate.AddMonths(1);
                            break;
                    }
                }

                // The per-slot array becomes the returned stats, alongside the caller's from and
                // to.
                historicalList.stats = sreturn;
            }
            return historicalList;
        }

        /// <summary>
        /// Finds every service component that has at least one statistic instance of this monitor,
        /// then collects organization values and then server values for it. Instances are
        /// deduplicated by ServiceComponentID, keeping the first instance seen, so a component
        /// shared by several instances is queried only once.
        /// </summary>
        private void collectServiceComponentsStatistics(String statisticName)
        {
            ServiceComponentInstanceData[] componentInstanceDataArray = ListServiceComponentInstances();
            StatisticInstanceData[] statDataArray;

            Hashtable isciHash = new Hashtable();
            for (int count = 0; count < componentInstanceDataArray.Length; count++)
            {
                // The lookup is keyed by the instance's ComponentID, while the deduplication key
                // is its ServiceComponentID.
                statDataArray = ListStatisticInstances(componentInstanceDataArray[count].ComponentID.ID, statisticName);
                for (int count2 = 0; count2 < statDataArray.Length; count2++)
                {
                    if (!isciHash.ContainsKey(componentInstanceDataArray[count].ServiceComponentID.ID))
                    {
                        isciHash.Add(componentInstanceDataArray[count].ServiceComponentID.ID, componentInstanceDataArray[count]);
                    }
                }
            }
            SDPMultipleException multipleException = new SDPMultipleException();

            // Hashtable value order is not defined, so the order in which components are processed
            // is not defined either.
            componentInstanceDataArray = (ServiceComponentInstanceData[])(new ArrayList(isciHash.Values).ToArray(typeof(ServiceComponentInstanceData)));

            for (int count = 0; count < componentInstanceDataArray.Length; count++)
            {
                // Organization rows are written and committed before the server rows of the same
                // component.
                collectOrgStatistics(componentInstanceDataArray[count], statisticName);
                collectServerStatistics(componentInstanceDataArray[count], statisticName);
            }
            if (multipleException.HasSubExns())
                throw multipleException;
        }

        /// <summary>
        /// Collects organization-level (MonitorLevel 1) values for one component and stores them.
        /// The site names of the component's virtual service components go to the plugin as
        /// parents, and the monitor names of the level-1 instances go as the statistics to fetch.
        /// siHash maps each monitor name back to its instance for insertStatistic. Each
        /// organization name the plugin returns is resolved to an OUID, which throws
        /// OrgDoesNotExistException if no OU has that name.
        /// </summary>
        private void collectOrgStatistics(ServiceComponentInstanceData scidata, String statisticName)
        {
            OrgStatisticMap orgStatistics = null;
            StatisticInstanceData[] organizationStatDataArray = null;
            Hashtable siHash = new Hashtable();

            String[] parents;
            ArrayList tempa = new ArrayList();
            organizationStatDataArray = ListStatisticInstances(scidata.ServiceComponentID.ID, statisticName, new MonitorLevel(1));
            VirtualServiceComponentData[] vscdata;
            ArrayList arrayList = new ArrayList();

            vscdata = ListVirtualServiceComponentData(scidata.ComponentID.ID);
            for (int count1 = 0; count1 < vscdata.Length; count1++)
            {
                tempa.Add(vscdata[count1].SiteName);
            }
            parents = (string[])tempa.ToArray(typeof(string));
            for (int count = 0; count < organizationStatDataArray.Length; count++)
            {
                if (organizationStatDataArray[count].MonitorLevel == 1)
                {
                    arrayList.Add(organizationStatDataArray[count].MonitorName);
                    // Hashtable.Add throws ArgumentException if two level-1 instances share a
                    // monitor name.
                    siHash.Add(organizationStatDataArray[count].MonitorName, organizationStatDataArray[count]);
                }
            }


            Minonex.WVH.ServiceBackendPlugin.IServiceComponentInstance service;

            service = SvcManager.GetServiceComponentInstance(scidata);


            // The plugin is called only when there is at least one name, inside a using block, so
            // the PluginImpersonation object is disposed as soon as the call returns or throws.
            using (new PluginImpersonation())
            {
                if (arrayList.Count > 0)
                {
                    orgStatistics = service.GetOrgStatistics(parents, (String[])arrayList.ToArray(typeof(string)));
                }
            }
            // Clears the queue before insertStatistic refills it, so rows from an earlier
            // component are not written again.
            organizationStatistics = null;
            if (orgStatistics != null && orgStatistics.Length > 0)
            {
                String[] fetchedStatisticNames;
                StatisticMap[] fetchedStatisticMaps;
                fetchedStatisticNames = orgStatistics.KeysArray();
                fetchedStatisticMaps = orgStatistics.ValueArray();
                for (int count1 = 0; count1 < fetchedStatisticNames.Length; count1++)
                {
                    insertStatistic(getOUID(fetchedStatisticNames[count1]), fetchedStatisticMaps[count1], siHash, new MonitorLevel(1));
                }

                StatisticLog[] orgStats = (StatisticLog[])OrganizationStatistics.ToArray(typeof(StatisticLog));


                if (orgStats.Length > 0)
                {
                    // All organization rows, and then every reseller roll-up row, are written in
                    // one transaction; a failed organization insert rolls the transaction back and
                    // throws.
                    this.BeginTransaction();
                    for (int count = 0; count < orgStats.Length; count++)
                    {
                        try
                        {
                            orgStats[count].insert(this.DBConnection, false, false);
                        }
                        catch (System.Exception e)
                        {
                            this.RollbackTransaction();
                            /* rethrow */
                            throw e;
                        }
                    }
                    // Reseller roll-ups are written inside the same transaction. An insert failure
                    // for one reseller is caught and that reseller's remaining rows are skipped.
                    // Its queue is cleared either way, so the next component starts each reseller
                    // from an empty set.
                    foreach (ResellerStatisticInfo resellerInfo in ResellerMap.Values)
                    {
                        try
                        {
                            foreach (StatisticLog resellerLog in resellerInfo.StatisticLogs.Values)
                            {
                                resellerLog.insert(this.DBConnection);
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                        resellerInfo.StatisticLogs.Clear();
                    }
                    this.CommitTransaction();
                }

            }
        }

        /// <summary>
        /// Server-level counterpart of collectOrgStatistics, using MonitorLevel 2 instances and the
        /// ResourceID column. The plugin returns a map from server name to statistics, and only the
        /// entry at index 0 is resolved with getServerID and inserted. There is no reseller
        /// roll-up, and a failed insert rolls back and rethrows.
        /// </summary>
        private void collectServerStatistics(ServiceComponentInstanceData scidata, String statisticName)
        {
            ServerStatisticMap serverStatisticMap = null;
            StatisticInstanceData[] serverStatsDataArray = null;
            Hashtable siHash = new Hashtable();

            serverStatsDataArray = ListStatisticInstances(scidata.ServiceComponentID.ID, statisticName, new MonitorLevel(2));

            ArrayList arrlist = new ArrayList();
            for (int count = 0; count < serverStatsDataArray.Length; count++)
            {
                if (serverStatsDataArray[count].MonitorLevel == 2)
                {
                    arrlist.Add(serverStatsDataArray[count].MonitorName.ToString());
                    siHash.Add(serverStatsDataArray[count].MonitorName, serverStatsDataArray[count]);
                }
            }
            // Resets the queue so only this component's server rows are written.
            serverStatistics = null;

            Minonex.WVH.ServiceBackendPlugin.IServiceComponentInstance service;

            service = SvcManager.GetServiceComponentInstance(scidata);

            using (new PluginImpersonation())
            {
                if (arrlist.Count > 0)
                {
                    serverStatisticMap = service.GetServerStatistics((string[])arrlist.ToArray(typeof(string)));
                }
            }
            if (serverStatisticMap != null && serverStatisticMap.Length > 0)
            {
                String[] fetchedServerStatisticName;
                StatisticMap[] fetchedServerStatisticMap;

                fetchedServerStatisticName = serverStatisticMap.KeysArray();
                fetchedServerStatisticMap = serverStatisticMap.ValueArray();
                insertStatistic(getServerID(fetchedServerStatisticName[0]), fetchedServerStatisticMap[0], siHash, new MonitorLevel(2));
                StatisticLog[] serverStats = (StatisticLog[])ServerStatistics.ToArray(typeof(StatisticLog));

                if (serverStats.Length > 0)
                {
                    this.BeginTransaction();
                    for (int count = 0; count < serverStats.Length; count++)
                    {
                        try
                        {
                            serverStats[count].insert(this.DBConnection, false, false);
                        }
                        catch (System.Exception e)
                        {
                            this.RollbackTransaction();
                            /* rethrow */
                            throw e;
                        }
                    }
                    this.CommitTransaction();
                }
            }
        }

        /// <summary>
        /// Turns each name/value pair of sm into a new StatisticLog. It uses the instance in h with
        /// that name, so every name in sm must be a key of h or tmpsi is null, and the latest
        /// stored row for the same OU or server and instance. The new row gets the next
        /// StatsCounter, a DiffValue and a running CumulativeValue. The previous row is stamped
        /// with boundary bits, and the new row is queued for the caller to insert.
        /// </summary>
        private void insertStatistic(int id, StatisticMap sm, Hashtable h, MonitorLevel mLevel)
        {
            StatisticLog currentRow;
            StatisticLog previousRow;

            string[] fetchedStatisticNames = sm.KeysArray();
            long[] fetchedStatisticValues = sm.ValueArray();

            for (int count2 = 0; count2 < fetchedStatisticNames.Length; count2++)
            {
                currentRow = new StatisticLog();
                currentRow.StatisticValue = fetchedStatisticValues[count2];

                StatisticInstanceData tmpsi = (StatisticInstanceData)h[fetchedStatisticNames[count2]];

                //Fill in the currentStatisticLog
                currentRow.ServiceComponentID = tmpsi.ServiceComponentID;
                currentRow.StatisticInstanceID = tmpsi.StatisticInstanceID;

                //pull back the previous stat
                previousRow = getPreviousRecord(id, new MonitorLevel(mLevel.Value), tmpsi.StatisticInstanceID);
                //We need to zero-out the timefield in order to guarantee the "current" Statistic Entry
                currentRow.TimeBitField = (int)0;

                //increment the statCounter.
                currentRow.StatsCounter = previousRow.StatsCounter + 1;

                //calculate the DiffValue
                if (tmpsi.MonitorType == 2)
                {
                    // MonitorType 2 readings are counters, so the diff is the change since the
                    // previous reading. A negative change is taken as a wrap and MaxValue is
                    // added. If that still exceeds MaxDiff, the raw value is used when below
                    // MaxDiff, else 0. Example with MaxValue 1000 and MaxDiff 500: 900 then 100
                    // gives 200; 200 then 100 gives 900, which is too large, so the diff is 100.
                    currentRow.DiffValue = currentRow.StatisticValue - previousRow.StatisticValue;
                    if (currentRow.DiffValue < 0)
                    {
                        currentRow.DiffValue = currentRow.DiffValue + (long)tmpsi.MaxValue;
                        if (currentRow.DiffValue > (long)tmpsi.MaxDiff)
                        {
                            if (currentRow.StatisticValue < (long)tmpsi.MaxDiff)
                            {
                                currentRow.DiffValue = (long)currentRow.StatisticValue;
                            }
                            else
                            {
                                currentRow.DiffValue = 0;
                            }
                        }
                    }
                }
                else
                {
                    // Other types treat each reading as the increment itself, so CumulativeValue
                    // becomes a running sum of readings.
                    currentRow.DiffValue = (long)currentRow.StatisticValue;
                }
                // Example: a previous cumulative of 500 plus a diff of 200 gives a new cumulative
                // of 700.
                currentRow.CumulativeValue = previousRow.CumulativeValue + currentRow.DiffValue;

                // Level 1 rows feed the reseller tree through the OU's parent; a parent of -1
                // means getParentOUID found no OU with this ID.
                if (mLevel.Value == 1)
                {
                    currentRow.OUID = id;
                    int parentOUID = getParentOUID(id);
                    if (parentOUID >= 0)
                    {
                        updateResellerTreeData(parentOUID, currentRow);
                    }
                    // updatePreviousRecord flags the previous row by comparing its TStamp with the
                    // current time. The new row is queued with TimeBitField 0 and is flagged only
                    // when a later reading arrives.
                    updatePreviousRecord(previousRow);
                    OrganizationStatistics.Add(currentRow);
                }
                else
                {
                    currentRow.ResourceID = id;
                    updatePreviousRecord(previousRow);                    
                    ServerStatistics.Add(currentRow);
                }
            }
        }

        /// <summary>
        /// Maps an OU name to its OUID through the OU view in the configuration database. With
        /// several matches the first is used; with none, OrgDoesNotExistException carries the name.
        /// </summary>
        private int getOUID(String name)
        {
            SearchObject so = new SearchObject();
            so.AddComparison("Name", name);

            OUData[] dataList = (OUData[])listData(OUData.VIEW_NAME, (DBManager.SearchString)so, typeof(OUData), configDBM);
            if (dataList.Length == 0)
            {
                throw new OrgDoesNotExistException(name);
            }
            return dataList[0].OUID.ID;
        }

        /// <summary>
        /// Same name lookup for system servers, throwing ServerDoesNotExistException with the name
        /// when nothing matches.
        /// </summary>
        private int getServerID(String name)
        {
            SearchObject so = new SearchObject();
            so.AddComparison("Name", name);

            SystemServerData[] dataList = (SystemServerData[])listData(
                            SystemServerData.VIEW_NAME, (DBManager.SearchString)so, typeof(SystemServerData), configDBM);
            if (dataList.Length == 0)
            {
                throw new ServerDoesNotExistException(name);
            }

            return dataList[0].SystemServerID.ID;
        }

        /// <summary>
        /// Adds one organization row into reseller ouid's pending row for the same statistic
        /// instance, then climbs to that reseller's parent with the same child row. Statistic and
        /// cumulative values are summed, while diff, counter, time bits and IDs are copied from the
        /// child. Example: children with CumulativeValue 40 and 60 leave the reseller row at 100.
        /// The walk stops when ouid is not in ResellerMap, its entry is null, or a reseller is its
        /// own parent.
        /// </summary>
        private void updateResellerTreeData(int ouid, StatisticLog statisticLog)
        {
            if (ResellerMap.ContainsKey(ouid))
            {
                if (ResellerMap[ouid] == null)
                    return;

                StatisticLog tempSL = (StatisticLog)((ResellerStatisticInfo)ResellerMap[ouid]).StatisticLogs[(int)statisticLog.StatisticInstanceID];

                if (tempSL == null)
                    tempSL = new StatisticLog();

                tempSL.CumulativeValue = tempSL.CumulativeValue + statisticLog.CumulativeValue;
                tempSL.StatisticValue = tempSL.StatisticValue + statisticLog.StatisticValue;
                tempSL.DiffValue = statisticLog.DiffValue;
                tempSL.OUID = ouid;
                tempSL.ServiceComponentID = statisticLog.ServiceComponentID;
                tempSL.StatisticInstanceID = statisticLog.StatisticInstanceID;
                tempSL.StatsCounter = statisticLog.StatsCounter;
                tempSL.TimeBitField = statisticLog.TimeBitField;
                if ((StatisticLog)((ResellerStatisticInfo)ResellerMap[ouid]).StatisticLogs[(int)statisticLog.StatisticInstanceID] == null)
                {
                    ((ResellerStatisticInfo)ResellerMap[ouid]).StatisticLogs.Add((int)tempSL.StatisticInstanceID, tempSL);
                }
                else
                {
                    ((ResellerStatisticInfo)ResellerMap[ouid]).StatisticLogs[(int)statisticLog.StatisticInstanceID] = tempSL;
                }
                // The reseller's own latest stored row gets boundary bits like an organization's
                // previous row; getPreviousRecord first seeds a zero row for the reseller if it
                // has none.
                StatisticLog row = getPreviousRecord(ouid, new MonitorLevel(1), statisticLog.StatisticInstanceID);
                updatePreviousRecord(row);
                if (((ResellerStatisticInfo)ResellerMap[ouid]).ParentResellerID == ouid)
                    return;
                // The child row is passed on, so each ancestor adds the same child values to its
                // own totals.
                updateResellerTreeData(((ResellerStatisticInfo)ResellerMap[ouid]).ParentResellerID, statisticLog);
            }
        }

        /// <summary>
        /// Lists all service component instances from the extended view, with no filter.
        /// </summary>
        private ServiceComponentInstanceData[] ListServiceComponentInstances()
        {
            return (ServiceComponentInstanceData[])listData(
                            ServiceComponentInstanceData.EXTENDED_VIEW_NAME, typeof(ServiceComponentInstanceData), configDBM);
        }

        /// <summary>
        /// Reads OU rows as ResellerData. Because totalCount is passed by reference, a count query
        /// runs alongside the select unless totalCount is -1, and the total is written back.
        /// </summary>
        private ResellerDataList ListResellers(SearchObject search)
        {
            ResellerDataList tmpList = new ResellerDataList();

            tmpList.resellers = (ResellerData[])listData(
                                 OUData.VIEW_NAME, search, typeof(ResellerData), ref tmpList.totalCount,
                                 false, configDBM);
            return tmpList;
        }

        /// <summary>
        /// Fills ResellerMap by walking Reseller-type OUs recursively. With a null key every
        /// reseller is listed; with a key, only resellers whose ParentOUID is that key. A reseller
        /// is added under its OUID with parentOUKey when its own call finds children, or as a leaf
        /// when none are found. The top call adds key 0 when there are no resellers at all.
        /// ParentOUID links must not form a cycle, since each call recurses into every child.
        /// </summary>
        private void GenerateResellerTree(OUKey resellerOUKey, OUKey parentOUKey)
        {
            ResellerDataList resellerList;
            SearchObject so = new SearchObject();
            int key = 0;
            if (resellerOUKey != null)
            {
                so.AddComparison("ParentOUID", resellerOUKey.ID);
            }
            so.AddComparison("Type", "Reseller");
            resellerList = ListResellers(so);
            if (resellerList.resellers.Length == 0)
            {
                if (resellerOUKey != null)
                {
                    key = resellerOUKey.ID;
                }
                if (ResellerMap.ContainsKey(key) == false)
                {
                    ResellerStatisticInfo tmprsi = new ResellerStatisticInfo(parentOUKey, null);
                    ResellerMap.Add(key, tmprsi);
                }
            }
            else
            {
                // The top-level search lists every reseller, so a reseller can be visited both
                // directly and again from its parent; the ContainsKey checks keep repeat visits
                // from adding a duplicate key, which Hashtable.Add would reject.
                foreach (ResellerData rd in resellerList.resellers)
                {
                    if ((resellerOUKey != null) && (!ResellerMap.ContainsKey(resellerOUKey.ID)))
                    {
                        ResellerStatisticInfo rsi = new ResellerStatisticInfo(parentOUKey, null);
                        ResellerMap.Add(resellerOUKey.ID, rsi);
                    }
                    GenerateResellerTree(rd.OUID, rd.ParentOUID);
                }
            }
        }
        /// <summary>
        /// Returns the ParentOUID of the first OU with this OUID, or -1 when there is none.
        /// </summary>
        private int getParentOUID(int id)
        {
            SearchObject so = new SearchObject();
            so.AddComparison("OUID", id);

            OUData[] ouData = (OUData[])listData(
                             OUData.VIEW_NAME, (DBManager.SearchString)so, typeof(OUData), configDBM);
            if (ouData.Length > 0)
            {
                return ouData[0].ParentOUID.ID;
            }
            return -1;
        }

        /// <summary>
        /// Returns virtual service components whose ServiceComponentID equals id;
        /// collectOrgStatistics passes the instance's ComponentID here.
        /// </summary>
        private VirtualServiceComponentData[] ListVirtualServiceComponentData(int id)
        {
            SearchObject search = new SearchObject();
            search.AddComparison("ServiceComponentID", id);
            return (VirtualServiceComponentData[])listData(VirtualServiceComponentData.VIEW_NAME, (DBManager.SearchString)search, typeof(VirtualServiceComponentData), configDBM);
        }

        /// <summary>
        /// Returns the latest stored row for one statistic instance of an OU (levels 1 and 3, OUID
        /// column) or a server (other levels, ResourceID column), ordered by TStamp with Limit 1.
        /// When none exists, a zero row is inserted first and the query is repeated, so the first
        /// real reading gets StatsCounter 1 and its diff and cumulative count from zero. If the
        /// repeat still finds nothing, a blank StatisticLog is returned.
        /// </summary>
        private StatisticLog getPreviousRecord(int ouid, MonitorLevel m, int statisticInstanceID)
        {
            StatisticLog[] previousStatisticLogs;
            StatisticLog previousStatisticLog = new StatisticLog();
            SearchObject statisticLogToset = new SearchObject();
            statisticLogToset.Limit = 1;
            statisticLogToset.OrderBy.Add(new SearchOrder("TStamp", false));
            if (m.Value == 1 || m.Value == 3)
            {
                statisticLogToset.AddComparison("OUID", ouid);
            }
            else
            {
                statisticLogToset.AddComparison("ResourceID", ouid);
            }
            statisticLogToset.AddComparison("StatisticInstanceID", statisticInstanceID);
            previousStatisticLogs = (StatisticLog[])listData(StatisticLog.VIEW_NAME, statisticLogToset,
                typeof(StatisticLog), DBConnection);
            if (previousStatisticLogs.Length == 0)
            {
                StatisticLog sl = new StatisticLog();
                if (m.Value == 1 || m.Value == 3)
                {
                    sl.OUID = ouid;
                }
                else
                {
                    sl.ResourceID = ouid;
                }
                sl.CumulativeValue = 0;
                sl.DiffValue = 0;
                sl.StatisticInstanceID = statisticInstanceID;
                sl.StatisticValue = 0;
                sl.StatsCounter = 0;
                sl.TimeBitField = 0;
                // Inside an outer transaction this only raises the depth, so the seed row commits
                // with the caller's work; at depth 0 it commits at once.
                this.BeginTransaction();
                sl.insert(this.DBConnection, false, false);
                this.CommitTransaction();
            }
            previousStatisticLogs = (StatisticLog[])listData(StatisticLog.VIEW_NAME, statisticLogToset,
                typeof(StatisticLog), DBConnection);
            if (previousStatisticLogs.Length > 0)
            {
                previousStatisticLog = previousStatisticLogs[0];
            }
            return previousStatisticLog;
        }

        /// <summary>
        /// Stamps a stored row with four boundary bits by comparing its TStamp with the current
        /// local time. dest[0] is month, [1] week, [2] day and [3] hour; the loop shifts them in
        /// that order, so month is worth 8, week 4, day 2 and hour 1. Example: a previous row in an
        /// earlier hour of today gives 1; one on an earlier day of the same month and week gives 3.
        /// </summary>
        private void updatePreviousRecord(StatisticLog row)
        {            
            // Only rows with a nonzero StatID are stamped and saved.
            if (row.StatID != 0)
            {
                DateTime now = new DateTime(DateTime.Now.Ticks);
                DateTime previous = (DateTime)row.TStamp;

                
                byte[] dest = { 0, 0, 0, 0 };
                dest.SetValue((byte)isHourBoundary(now, previous), 3);
                dest.SetValue((byte)isDayBoundary(now, previous), 2);
                dest.SetValue((byte)isWeekBoundary(now, previous), 1);
                dest.SetValue((byte)isMonthBoundary(now, previous), 0);
                int rebuilt = 0;
                for (int count = 0; count < dest.Length; count++)
                {
                    rebuilt = ((rebuilt << 1) | dest[count]);
                }
                row.TimeBitField = rebuilt;
                // A failing set is caught and dropped, so one row that cannot be updated does not
                // stop the collection.
                try
                {
                    row.set(DBConnection);
                }
                catch (System.Exception)
                {
                }
            }
        }
        /// <summary>
        /// HOUR uses the 24-hour "HH" format, so 01:00 and 13:00 on the same date compare as
        /// different frames.
        /// </summary>
        private bool isSameTimeFrame(DateTime from, DateTime to, StatisticInterval interval)
        {
            IFormatProvider ciFr = new System.Globalization.CultureInfo("en-US", true);

            if (interval.Equals(StatisticInterval.HOUR))
                return from.ToString("yyyy-MM-dd HH", ciFr) == to.ToString("yyyy-MM-dd HH", ciFr);

            if (interval.Equals(StatisticInterval.DAY))
                return from.ToString("yyyy-MM-dd", ciFr) == to.ToString("yyyy-MM-dd", ciFr);

            if (interval.Equals(StatisticInterval.MONTH))
                return from.ToString("yyyy-MM", ciFr) == to.ToString("yyyy-MM", ciFr);

            // For WEEK, the two dates must be under 7 days apart, and from's weekday number
            // (Monday 1 to Sunday 7) must not be below to's. Example: from on a Thursday (4) and
            // to on the Monday (1) three days earlier match; swapped, they do not, since 1 < 4.
            if (interval.Equals(StatisticInterval.WEEK))
            {
                int dd = getDateDiff(from, to, StatisticInterval.DAY);
                if (dd >= 7 || dd <= -7)
                {
                    return false;
                }
                else if (ConvertDayOfWeekToInt(from.DayOfWeek) < ConvertDayOfWeekToInt(to.DayOfWeek))
                {
                    return false;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns 1 when now falls in a later calendar hour than previous: a later hour on the
        /// same date, or any later day, month or year. Example: 10:59 then 11:00 on the same day
        /// gives 1; 11:05 then 11:40 gives 0.
        /// </summary>
        private int isHourBoundary(DateTime now, DateTime previous)
        {
            int yearDiff = now.Year - previous.Year;
            int monthDiff = now.Month - previous.Month;
            int dayDiff = now.Day - previous.Day;
            int hourDiff = now.Hour - previous.Hour;
            if (yearDiff == 0 &&
                monthDiff == 0 &&
                dayDiff == 0 &&
                hourDiff >= 1)
            {
                return 1;
            }
            else if (yearDiff == 0 &&
                monthDiff == 0 &&
                dayDiff >= 1)
            {
                return 1;
            }
            else if (yearDiff == 0 &&
                    monthDiff >= 1)
            {
                return 1;
            }
            else if (yearDiff >= 1)
            {
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// Same pattern one unit up: 1 for a later day, month or year, regardless of the hour.
        /// Example: 23:59 then 00:01 the next day gives 1.
        /// </summary>
        private int isDayBoundary(DateTime now, DateTime previous)
        {
            int yearDiff = now.Year - previous.Year;
            int monthDiff = now.Month - previous.Month;
            int dayDiff = now.Day - previous.Day;
            if (yearDiff == 0 &&
                monthDiff == 0 &&
                dayDiff >= 1)
            {
                return 1;
            }
            else if (yearDiff == 0 &&
                    monthDiff >= 1)
            {
                return 1;
            }
            else if (yearDiff >= 1)
            {
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// Returns 1 for a later month in the same year or for any later year.
        /// </summary>
        private int isMonthBoundary(DateTime now, DateTime previous)
        {
            int yearDiff = now.Year - previous.Year;
            int monthDiff = now.Month - previous.Month;
            if (yearDiff == 0 &&
                monthDiff >= 1)
            {
                return 1;
            }
            else if (yearDiff >= 1)
            {
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// Returns 1 when now is in a later Monday-to-Sunday week than previous. Being more than a
        /// year apart always counts. Within one year, a gap of more than one month, a gap of 7 or
        /// more days, or a weekday number that went down (Sunday 7 to Monday 1) counts. Across one
        /// year end, the day gap is counted through the old year's length. Example: day 365 of a
        /// non-leap year then day 2 gives a gap of 2, so only the weekday test decides.
        /// </summary>
        private int isWeekBoundary(DateTime now, DateTime previous)
        {
            int yearDiff = now.Year - previous.Year;
            int monthDiff = now.Month - previous.Month;
            int doyDiff = 0;
            if (yearDiff > 1)
            {
                return 1;
            }
            else if (yearDiff == 0)
            {
                doyDiff = now.DayOfYear - previous.DayOfYear;
                if (monthDiff > 1)
                {
                    return 1;
                }
                else if (doyDiff >= 7)
                {
                    return 1;
                }
                else if (ConvertDayOfWeekToInt(previous.DayOfWeek) > ConvertDayOfWeekToInt(now.DayOfWeek))
                {
                    return 1;
                }
            }
            else if (yearDiff == 1)
            {
                doyDiff = (DateTime.IsLeapYear(previous.Year) ? 366 : 365) - previous.DayOfYear + now.DayOfYear;
                if (doyDiff >= 7)
                {
                    return 1;
                }
                else if (ConvertDayOfWeekToInt(previous.DayOfWeek) > ConvertDayOfWeekToInt(now.DayOfWeek))
                {
                    return 1;
                }
            }
            return 0;
        }
        /// <summary>
        /// Numbers weekdays from Monday 1 to Sunday 7, so ordering comparisons treat Monday as the
        /// start of a week; 0 is returned only for a value outside the enum.
        /// </summary>
        private int ConvertDayOfWeekToInt(DayOfWeek dow)
        {
            switch (dow)
            {
                case DayOfWeek.Monday:
                    return 1;
                case DayOfWeek.Tuesday:
                    return 2;
                case DayOfWeek.Wednesday:
                    return 3;
                case DayOfWeek.Thursday:
                    return 4;
                case DayOfWeek.Friday:
                    return 5;
                case DayOfWeek.Saturday:
                    return 6;
                case DayOfWeek.Sunday:
                    return 7;
            }
            return 0;
        }
        /// <summary>
        /// Counts whole units from from to to. The FileTime tick difference (100 ns units) is
        /// reduced by long integer division before it reaches the double, so days and weeks are
        /// already truncated toward zero. Months ignore the day of month. Example: from 22:00 to
        /// 01:00 two calendar days later gives 27 hours, 1 day and 0 weeks.
        /// </summary>
        private int getDateDiff(DateTime from, DateTime to, StatisticInterval interval)
        {
            double weekFrac = (((to.ToFileTimeUtc() - from.ToFileTimeUtc()) / 10000L / 1000L / 60L / 60L / 24L) / 7);
            int weeks = (int)Math.Floor(weekFrac);
            double dayFrac = ((to.ToFileTimeUtc() - from.ToFileTimeUtc()) / 10000L / 1000L / 60L / 60L / 24L);
            int days = (int)Math.Floor(dayFrac);
            // Here the tick count is divided down to whole hours, giving the total hour count.
            double hourFrac = ((to.ToFileTimeUtc() - from.ToFileTimeUtc()) / 10000L / 1000L / 60L / 60L);
            int hours = (int)Math.Floor(hourFrac);
            int yearDiff = to.Year - from.Year;
            int monthDiff = 0;
            // Month example: from in November to February of the next year gives 2 + (12 - 11) =
            // 3; a year further on adds 12 more, giving 15.
            if (yearDiff == 0)
            {
                monthDiff = to.Month - from.Month;
            }
            if (yearDiff == 1)
            {
                monthDiff = to.Month + (12 - from.Month);
            }
            if (yearDiff > 1)
            {
                monthDiff = to.Month + (12 - from.Month) + ((yearDiff - 1) * 12);
            }
            switch (interval)
            {
                case StatisticInterval.HOUR:
                    return hours;
                case StatisticInterval.DAY:
                    return days;
                case StatisticInterval.WEEK:
                    return weeks;
                case StatisticInterval.MONTH:
                    return monthDiff;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Returns statistic instances for one component and monitor name at any level;
        /// collectServiceComponentsStatistics uses it to test whether a component has this monitor
        /// at all.
        /// </summary>
        private StatisticInstanceData[] ListStatisticInstances(int componentID, String statisticName)
        {
            SearchObject search = new SearchObject();
            search.AddComparison("ServiceComponentID", componentID);
            search.AddComparison("MonitorName", statisticName);
            return (StatisticInstanceData[])listData(StatisticInstanceData.VIEW_NAME, (DBManager.SearchString)search, typeof(StatisticInstanceData), DBConnection);
        }

        /// <summary>
        /// Same lookup restricted to one MonitorLevel; callers still re-check the level on each
        /// returned row.
        /// </summary>
        private StatisticInstanceData[] ListStatisticInstances(int componentID, String statisticName, MonitorLevel mLevel)
        {
            SearchObject search = new SearchObject();
            search.AddComparison("ServiceComponentID", componentID);
            search.AddComparison("MonitorLevel", mLevel.Value);
            search.AddComparison("MonitorName", statisticName);
            return (StatisticInstanceData[])listData(StatisticInstanceData.VIEW_NAME, (DBManager.SearchString)search, typeof(StatisticInstanceData), DBConnection);
        }
        #region metadata_access
        /// <summary>
        /// Unfiltered listing that goes through the where overload with a null filter.
        /// </summary>
        private System.Array listData(String tableName, Type type, DBManager dbmanager)
        {
            return listData(tableName, null, type, dbmanager);
        }

        /// <summary>
        /// Passes a count of -1, which means no count query is run.
        /// </summary>
        private System.Array listData(String tableName, DBManager.SearchString where, Type type, DBManager dbmanager)
        {
            int count = -1;
            return listData(tableName, where, type, ref count, false, dbmanager);
        }

        /// <summary>
        /// Runs one select against the given manager and returns its result array, which callers
        /// cast to the element type. forUpdate adds an UPDLOCK table hint. When count is not -1, a
        /// count query is batched with the select and its total is written back into count.
        /// </summary>
        private System.Array listData(String tableName, DBManager.SearchString where, Type type, ref int count, bool forUpdate, DBManager dbmanager)
        {
            DBManager.TableSpec table = new DBManager.TableSpec(tableName, forUpdate ? "(UPDLOCK)" : null);
            DataSelect select = new DataSelect(table, where, type);
            DBManager.CountSelect countSelect = null;

            if (count != -1)
            {
                countSelect = new DBManager.CountSelect(tableName, where);
                dbmanager.ExecuteBatch(countSelect, select);
                count = countSelect.count;
            }
            else
            {
                dbmanager.ExecuteBatch(select);
            }
            return select.result;
        }
        #endregion

        }

}
