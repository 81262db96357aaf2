using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;

namespace Minonex.Lib.DataBase
{
	/// <summary>
	/// Runs queued statements in order on a background thread with its own connection, so the
	/// caller (the action log) never waits for the database. A batch that fails is written to the
	/// trace and dropped; the next batch opens a new connection.
	/// </summary>
	public class AsyncDBManager
	{
		readonly string server, database;
		readonly Queue queue = new Queue();
		Thread worker;

		public AsyncDBManager(string server, string database)
		{
			this.server = server;
			this.database = database;
		}

		public void QueueRequests(params DBManager.SQLStatement[] statements)
		{
			lock (queue)
			{
				queue.Enqueue(statements);
				if (worker == null)
				{
					worker = new Thread(Run);
					worker.IsBackground = true;
					worker.Name = "AsyncDBManager " + database;
					worker.Start();
				}
				Monitor.Pulse(queue);
			}
		}

		void Run()
		{
			DBManager db = null;
			while (true)
			{
				DBManager.SQLStatement[] batch;
				lock (queue)
				{
					while (queue.Count == 0) Monitor.Wait(queue);
					batch = (DBManager.SQLStatement[])queue.Dequeue();
				}
				try
				{
					if (db == null) db = new DBManager(server, database);
					db.ExecuteBatch(batch);
				}
				catch (Exception e)
				{
					Trace.WriteLine("AsyncDBManager(" + database + "): " + e.Message);
					if (db != null) db.Dispose();
					db = null;
				}
			}
		}
	}
}
