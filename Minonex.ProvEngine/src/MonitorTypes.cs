using System;
using System.Collections;
using Minonex.Lib.DataBase;
using Minonex.WVH;

namespace Minonex.ProvEngine
{
	/// <summary>
	/// Unit of time
	/// </summary>
	internal class Interval
	{
		/// <summary>
		/// Count of units; what one unit means is given by Unit, so Span 3 with HOURS is three
		/// hours.
		/// </summary>
		public long Span;
		public long Unit;

		public Interval(long span, UOM uom)
		{
			this.Span = span;
			// Stores the UOM value as given; the range check lives only in the UOM.Value setter,
			// which the UOM constructor does not call.
			this.Unit = uom.Value;
		}
	}

	/// <summary>
	/// Unit codes 1 to 5 for Interval; a struct, so a default UOM holds 0 rather than MINUTES.
	/// </summary>
	internal struct UOM
	{
		public const int MINUTES	= 1;
		public const int HOURS		= 2;
		public const int DAYS	 	= 3;
		public const int WEEKS		= 4;
		public const int MONTHS		= 5;

		int currentUOM;

		/// <summary>
		/// Takes i as is, with no range check, so new UOM(9).Value returns 9.
		/// </summary>
		public UOM(int i) {
			this.currentUOM = i;
		}

		public int Value {
			get {
				return currentUOM;
			}

			set {
				// Any value outside 1..5 falls back to MINUTES instead of throwing, so setting 0
				// or 6 yields 1.
				if (value < MINUTES || value > MONTHS) 
				{
					currentUOM = MINUTES;
				}
				else
				{
					currentUOM = value;
				}
			}
		}
	}
	
	/// <summary>
	/// captures which's range of monitor to use
	/// </summary>
	internal struct MonitorLevel
	{
		public const int ORGANIZATION	= 1;
		public const int SERVER			= 2;
		public const int RESELLER		= 3;

		int currentValue;

		public int Value	{
			get { return currentValue; }
		}

		/// <summary>
		/// Any value outside 1..3 falls back to ORGANIZATION, so a MonitorLevel built this way
		/// always holds a valid level.
		/// </summary>
		public MonitorLevel (int i) {
			if (i >= ORGANIZATION && i <= RESELLER) {
				this.currentValue = i;
			}
			else {
				this.currentValue = ORGANIZATION;
			}
		}
	}

	/// <summary>
	/// captures the monitor type
	/// </summary>
	internal struct MonitorType {
		
		public const int SNAPSHOT		= 1;
		public const int ACCUMULATIVE	= 2;

		int currentValue;

		public int Value	{
			get { return currentValue;}
		}

		/// <summary>
		/// Any value other than 1 or 2 falls back to SNAPSHOT.
		/// </summary>
		public MonitorType (int i) {
			if (i >= SNAPSHOT && i <= ACCUMULATIVE) {
				this.currentValue = i;
			}
			else {
				this.currentValue = SNAPSHOT;
			}
		}
	}








	// 
	// ResellerStatisticInfo Class:
	// Sample Reseller is a class created to model all
	// the statistiic of one single sample reseller
	// 
	//
	internal class ResellerStatisticInfo
	{
		// Part of the StatisticInfo: ParentResellerID
		public int			ParentResellerID;


		// hashtable containing all the logs of the different statistic
		// instance.
		private Hashtable	statisticLogs;
		/// <summary>
		/// Created on first use, so the constructors and Add never see a null table.
		/// </summary>
		public Hashtable	StatisticLogs
		{
			get
			{
				if (statisticLogs == null)
				{
					statisticLogs = new Hashtable();
				}

				return statisticLogs;
			}
		}

		// Constructuctors
		public ResellerStatisticInfo(OUKey parentOUKey)
		{
			// With no parent key, the parent reseller ID defaults to 1.
			if (parentOUKey == null)
			{
				ParentResellerID = 1;
			}
			else
			{
				ParentResellerID		= parentOUKey.ID;
			}

		}


		public ResellerStatisticInfo(OUKey	parentOUKey, StatisticLog[] logs )
		{
			if (parentOUKey == null)
			{
				ParentResellerID		= 1;
			}
			else
			{
				ParentResellerID		= parentOUKey.ID;
			}

			// now see whether the other logs have anything 
			if (logs != null)
			{
				// Keyed by StatisticInstanceID; on a duplicate ID the first log wins and later
				// ones are dropped silently.
				for(int i = 0 ; i < logs.Length ; i++)
				{
					// Assumpion: only one statistic can exist on the same date
					// hence notear all the date is meaningless here
					if (!StatisticLogs.ContainsKey(logs[i].StatisticInstanceID))
					{
						StatisticLogs.Add(logs[i].StatisticInstanceID, logs[i]);
					}
				}
			}

		}


		public void Add (StatisticLog	StatisticLog)
		{
			// Same first-wins rule as the constructor: a log whose instance ID is already held is
			// ignored.
			if (!StatisticLogs.ContainsKey(StatisticLog.StatisticInstanceID))
			{
				StatisticLogs.Add(
					StatisticLog.StatisticInstanceID, 
					StatisticLog);
			}
		}







	}

	/// <summary>
	/// The values act as bit flags: Hour 1, Day 2, Week 4, Month 8, and each combined name is their
	/// sum, so WeekDayHour is 4 + 2 + 1 = 7.
	/// </summary>
	public class Boundary
	{
		public static readonly int Hour				= 1;
		public static readonly int Day				= 2;
		public static readonly int HourDay			= 3;
		public static readonly int Week				= 4;
		public static readonly int WeekHour			= 5;
		public static readonly int WeekDay			= 6;
		public static readonly int WeekDayHour		= 7;
		public static readonly int Month			= 8;
		public static readonly int MonthHour		= 9;
		public static readonly int MonthDay			= 10;
		public static readonly int MonthDayHour		= 11;
		public static readonly int MonthWeek		= 12;
		public static readonly int MonthWeekHour	= 13;
		public static readonly int MonthWeekDay		= 14;
		public static readonly int MonthWeekDayHour	= 15;

		public Boundary()
		{
		}
	}
}
