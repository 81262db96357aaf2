/*
 * Records nested user actions as rows of an ActionLog table, writing each change through queued
 * requests on an AsyncDBManager and mirroring messages to LocalLog. Per-thread static state
 * carries the open action tree: a stack of row-ID variables whose bottom is the root row, plus the
 * user, OUIDs and transaction ID stamped on every row. Callers open a tree with BeginMainAction,
 * nest BeginAction/EndAction pairs and Log calls inside it, then close it with EndMainAction.
 * ExportState and ImportState copy that per-thread context so another thread can continue the same
 * tree.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Minonex;
using Minonex.WVH;
using Minonex.Lib;
using Minonex.Lib.DataBase;
using Minonex.Lib.Backend;

namespace Minonex.ProvEngine {
	public class PELogger : IActionLogger { 
		private AsyncDBManager db;
		private string tableName = "ActionLog";
		
		/// <summary>
		/// Each of these fields is per thread, so concurrent threads keep separate action trees
		/// while sharing one logger instance and database manager.
		/// </summary>
		[ThreadStatic]
		private static int nestlevel = -1;
		[ThreadStatic]
		private static int working_ouid;
		[ThreadStatic]
		private static int real_ouid;
		[ThreadStatic]
		private static string username;
		[ThreadStatic]
		private static DBManager.DBVar rootid;
		/// <summary>
		/// Holds DBManager.DBVar values for open rows, with the root row at the bottom and the
		/// innermost open action on top; an empty or null stack means no main action is open.
		/// </summary>
		[ThreadStatic]
		private static Stack stack;
		[ThreadStatic]
		private static Guid transactionid;
		[ThreadStatic]
		private static int activeNestLevel;
		
		/// <summary>
		/// Snapshot of the per-thread context; nestlevel and activeNestLevel are not part of it.
		/// </summary>
		public class PELoggerState {

			public int working_ouid;
			public int real_ouid;
			public string username;
			public DBManager.DBVar rootid;
			public Stack stack;
			public Guid transactionid;
			
		}
		
		public PELogger(AsyncDBManager db) {
			this.db = db;
		}

		/// <summary>
		/// The snapshot holds the same Stack object rather than a copy, so a thread that imports it
		/// pushes and pops on the exporter's stack.
		/// </summary>
		public object ExportState() {
			
			PELoggerState state = new PELoggerState();
			
			state.working_ouid = working_ouid;
			state.real_ouid = real_ouid;;
			state.username = username;
			state.rootid = rootid;
			state.stack = stack;
			state.transactionid = transactionid;
			
			return state;
		}

		/// <summary>
		/// Import 
		/// </summary>
		/// <param name="o">State object</param>
		/// <returns>void</returns>
		public void ImportState(object o) {
			
			// A null or foreign object fails the cast and raises SDPException instead of clearing
			// the thread's state.
			PELoggerState state = o as PELoggerState;
			if (state == null) {
				throw new SDPException("Logger: Error importing state", "Invalid state Object");
			}
			
			working_ouid = state.working_ouid;
			real_ouid = state.real_ouid;;
			username = state.username;
			rootid = state.rootid;
			stack = state.stack;
			transactionid = state.transactionid;
		}

		/// <summary>
		/// Doubles each semicolon and joins the parts with single semicolons, so the separators
		/// stay distinguishable; for example description "a;b" with args "x" and null gives
		/// "a;;b;x;null".
		/// </summary>
		public static string MeshArgs(string description, params string[] args) {
			string message = description.Replace(";", ";;");
			foreach (string arg in args) {
				message += ";";
				if (arg == null) {
					message += "null";
				} else {
					message += arg.Replace(";", ";;");
				}
			}
			return message;
		}

		private void internalLogError(string message) {
			// When a main action is open the error also becomes an Error row, which escalates the
			// LogLevel of every open ancestor.
			if (stack != null && stack.Count > 0) {
				Log(LogLevel.Error, "!!!! " + message + " !!!!");
			}
			internalLocalLog(LogLevel.Error, message);
		}
		private void internalLocalLog(string message) {
			internalLocalLog(LogLevel.Verbose, message);
		}
		private void internalLocalLog(string message, params string[] args) {
			internalLocalLog(LogLevel.Verbose, message, args);
		}
		private void internalLocalLog(LogLevel level, string message, params string[] args) {
			// Prefixes local messages with the root row's variable so lines from one tree can be
			// grouped.
			object RootID = (rootid != null)? rootid.Var : "RootIDUnavailable";
			LocalLog.Log(level, "(" + RootID + ") " + message, args);
		}

		public void BeginMainAction(string username, int working_uid, int real_uid, Guid actionID, int nestlevel, string description, params string[] args) {
			// Stores the given level in activeNestLevel, then continues as the overload without a
			// nest level.
			activeNestLevel = nestlevel;
			BeginMainAction(username, working_uid, real_uid, actionID, description, args);
		}
		
		public void BeginMainAction(string username, int working_uid, int real_uid, Guid actionID, string description, params string[] args) {
			if (stack == null) {
				stack = new Stack();
			}
			// A second main action cannot start while one is open; the call is logged as an error
			// and ignored.
			if (stack.Count != 0) {
				internalLogError("Calling BeginMainAction() without calling EndMainAction()");
				return;
			}
			string Description = MeshArgs (description, args);
            
			Hashtable HashSave = new Hashtable ();
			HashSave.Add ("UserName", username);
			HashSave.Add ("Description", TruncateExcessChar (Description));
			HashSave.Add ("StartTime", DateTime.Now.ToUniversalTime());
			HashSave.Add ("LogLevel", (int)LogLevel.Verbose);
			HashSave.Add ("OUID", real_uid);
			HashSave.Add ("WorkingOUID", working_uid);
			HashSave.Add ("TransactionID", actionID);
			
			DBManager.SaveInsert req1 = new DBManager.SaveInsert (tableName, HashSave);
			// Queued together with the insert, this sets the new row's RootID to its own ID
			// through LastInsertID, so the root row points at itself.
			DBManager.Update req2 = new DBManager.Update (tableName, new DBManager.SetString("RootID", DBManager.LastInsertID), new DBManager.SearchString("ID", DBManager.LastInsertID));
			
			try {
				db.QueueRequests (req1, req2);
			} catch(Exception ex) {
				ExHandler (ex);
			}
			
			// The insert's variable becomes both the stack bottom and rootid, which later rows use
			// as their RootID.
			DBManager.DBVar var = req1.var;
			internalLocalLog (description, args);
			stack.Push (var);

			real_ouid = real_uid;
			working_ouid = working_uid;
			rootid = var;
			transactionid = actionID;
			PELogger.username = username;
		}
		
		public void EndMainAction() {
			if (stack == null || stack.Count == 0) {
				internalLogError("Calling EndMainAction() without calling BeginMainAction()");
				return;
			}
			if (stack.Count > 1) {
				internalLogError("Calling EndMainAction() without calling EndAction() enough");
			}
			
			// Reset to point to RootID
			DBManager.DBVar var = null;
			// Remove all items in the stack
			while(stack.Count > 0) {
				var = (DBManager.DBVar)stack.Pop ();
			}

			internalLocalLog("EndMainAction");
			
			object[] SearchRoot = new object[2] {"ID", var};
			object[] EndTime = new object[2] {"EndTime", DateTime.Now.ToUniversalTime()};
			try {
				db.QueueRequests(new DBManager.Update (tableName, EndTime, SearchRoot));
			} catch (Exception ex) {
				ExHandler (ex);
			}
			// transactionid is not cleared, so GetGuid still returns the last transaction after
			// the tree ends.
			username = "";
			rootid = null;
		}

		/* 
		 * For provisioning only.  Custom ResetMainActionDescription to pass args for management. RFE #6388
		 * Needed to reset description to have APSType for new sub resource actionLogs.
		 */
		public void ResetMainActionDescription(string description, params string[] args){
			if (stack == null || stack.Count == 0) {
				return;
			}
			// Targets the root row through rootid rather than the stack top; nothing happens when
			// no main action is open.
			object[] SearchRoot = new object[2] {"ID", rootid};
			object[] NewDesc = new object[2] { "Description", MeshArgs(description, args) };
			try {
				db.QueueRequests(new DBManager.Update (tableName, NewDesc, SearchRoot));
			} catch (Exception ex) {
				ExHandler (ex);
			}
		}
		/*
		 * For provisioning only.  Updates any field in the actionlog.
		 * Needed to reset certain fields for failure to have APSType for new sub resource actionLogs.
		 */
		public void SetMainActionField (string field, object value) {
			if (stack == null || stack.Count == 0) {
				return;
			}
			object[] SearchRoot = new object[2] {"ID", rootid};
			// The field name goes straight into the update, so it must name an ActionLog column.
			object[] ChangeField = new object[2] { field, value };
			try {
				db.QueueRequests(new DBManager.Update (tableName, ChangeField, SearchRoot));
			} catch (Exception ex) {
				ExHandler (ex);
			}
		}

		public void BeginAction(LogLevel level, string description, params string[] args) {
			// The counter grows before any check, including calls that are rejected below.
			activeNestLevel++;
			if (nestlevel > 0 && activeNestLevel > nestlevel) {
				return;
			}
			if (level == LogLevel.Debug) {
				internalLogError("Can't BeginAction() with LogLevel.Debug");
				return;
			}
			if (stack != null) {
				// Without an open main action the call is ignored and nothing is pushed.
				if (stack.Count == 0) {
					return;
				}
				DBManager.DBVar var = internalLog (level, description, args);
				stack.Push (var);
			}
		}

		public void EndAction() {
			if (nestlevel > 0 && activeNestLevel > nestlevel) {
				activeNestLevel--;
				return;
			}
			activeNestLevel--;
			// A count of one means only the root is left, which EndAction never pops; the root is
			// closed by EndMainAction.
			if (stack == null || stack.Count <= 1) {
				internalLogError("Calling EndAction() without calling BeginAction()");
				return;
			}
			internalLocalLog(LogLevel.Debug, "EndAction");
			DBManager.DBVar var = (DBManager.DBVar)stack.Pop ();

			object[] Search = new object[2] { "ID", var };
			object[] Save = new object[2] { "EndTime", DateTime.Now.ToUniversalTime() };
			try {
				db.QueueRequests(new DBManager.Update (tableName, Save, Search));
			} catch(Exception ex) {
				ExHandler (ex);
			}
		}

		private DBManager.DBVar internalLog(LogLevel level, string Description, params string[] args) {
			// Beyond the depth limit no row is written and a detached DBVar is returned, yet an
			// Error still marks the open ancestors.
			if (nestlevel > 0 && stack.Count > nestlevel) {
				if (level == LogLevel.Error) {
					UpdateLogLevelOfParents(level);
				}
				return new DBManager.DBVar();
			}
			internalLocalLog (Description, args);
			// With no open main action the message only reaches LocalLog and null is returned.
			if (stack == null || stack.Count == 0) {
				return null;
			}

			Hashtable entry = new Hashtable ();
			entry.Add ("UserName", username);
			entry.Add ("Description", TruncateExcessChar (MeshArgs (Description, args)));
			entry.Add ("StartTime", DateTime.Now.ToUniversalTime());
			entry.Add ("LogLevel", (int)level);
			// The parent is the innermost open action at call time, so the row hangs under
			// whatever BeginAction last pushed.
			entry.Add ("ParentID", (DBManager.DBVar)(stack.Peek ()));
			entry.Add ("RootID", (DBManager.DBVar)rootid);
			entry.Add ("WorkingOUID", working_ouid);
			entry.Add ("OUID", real_ouid);
			entry.Add ("TransactionID",transactionid);

			DBManager.SaveInsert req = new DBManager.SaveInsert (tableName, entry);
			try {
				db.QueueRequests(req);
			} catch(Exception ex) {
				ExHandler (ex);
			}
			
			if (level == LogLevel.Error) {
				UpdateLogLevelOfParents(level);
			}

			return req.var;
		}

		public void Log(LogLevel level, string Description, params string[] args) {
			internalLog (level, Description, args);
		}

		/// <summary>
		/// Gathers every open row on the stack, from innermost to root, and sets LogLevel on all of
		/// them in one update whose search value is that list.
		/// </summary>
		private void UpdateLogLevelOfParents(LogLevel level) {
			ArrayList vars = new ArrayList();
			foreach (DBManager.DBVar var in stack) {
				vars.Add(var);
			}
			
			if (vars.Count > 0) {
				object[] Search = new object[2] { "ID", vars };
				object[] Save = new object[2] { "LogLevel", (int)level };
				DBManager.Update req = new DBManager.Update (tableName, Save, Search);
				try {
					db.QueueRequests(req);
				} catch(Exception ex) {
					ExHandler (ex);
				}
			}
		}

		/// <summary>
		/// Changes the description of the innermost open row, which is the root when no BeginAction
		/// is open.
		/// </summary>
		public void UpdateDescriptionOfParent(string Description, params string[] args) {
			if (stack == null || stack.Count == 0) {
				return;
			}
			DBManager.DBVar var = (DBManager.DBVar)stack.Peek ();

			object[] Search = new object[2] { "ID", var };
			object[] Save = new object[2] { "Description", MeshArgs(Description, args) };
			DBManager.Update req = new DBManager.Update (tableName, Save, Search);
			try {
				db.QueueRequests(req);
			} catch(Exception ex) {
				ExHandler (ex);
			}
		}
		
		/// <summary>
		/// Failures in queuing are swallowed so logging never breaks the caller; if even local
		/// logging throws, both messages go to Trace.
		/// </summary>
		private void ExHandler(Exception ex) {
			try {
				internalLocalLog(LogLevel.Error, ex.ToString());
			} catch (Exception ex1) {
				System.Diagnostics.Trace.WriteLine("Fatal Logging Exception: " + ex.Message + "\nLogException:" + ex1.Message);
			}
		}
    
      private string TruncateExcessChar(string Description) {
        // Keeps descriptions at 500 characters or fewer: a longer one is cut to 485 characters and
        // gets the 15-character " ...(Truncated)" suffix, giving exactly 500.
        if (Description.Length > 500) {
          Description = Description.Substring (0, 500 - 15);
          Description += " ...(Truncated)";
        }
        return Description;
      }
      
		/// <summary>
		/// Returns this thread's transaction ID from the last BeginMainAction or ImportState.
		/// </summary>
		public Guid GetGuid() {
			return transactionid;
		}
	}
}
