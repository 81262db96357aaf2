using Minonex.Lib;
using System;
using System.Diagnostics;

namespace Minonex.Lib.WVH
{
	/// <summary>Times a stretch of work; Print writes the elapsed time and a note to the local log.</summary>
	public class HiResTimer : IDisposable
	{
		readonly Stopwatch watch = Stopwatch.StartNew();
		readonly string label;

		public HiResTimer() : this("") {}
		public HiResTimer(string label) { this.label = label; }

		public void Print(string note)
		{
			LocalLog.Info("{0} [{1} ms] {2}", label, watch.Elapsed.TotalMilliseconds.ToString("0.0"), note);
		}

		public void Dispose()
		{
			watch.Stop();
		}
	}

	/// <summary>Notes the beginning of a piece of work on a timer, and its end when disposed.</summary>
	public class BeginEndReport : IDisposable
	{
		readonly HiResTimer timer;
		readonly string what;

		public BeginEndReport(HiResTimer timer, string format, params object[] args)
		{
			this.timer = timer ?? new HiResTimer();
			what = string.Format(format, args);
			this.timer.Print("Begin " + what);
		}

		public void Dispose()
		{
			timer.Print("End " + what);
		}
	}
}
