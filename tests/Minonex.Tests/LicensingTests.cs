/*
 * Exercises the licence manager's key checks, expiry test, call-home schedule and grace period
 * against the Key registry entry, plus one call home to a local licence server. Set records each
 * value's state before a test first changes it, and Dispose writes those states back, so values a
 * test clears or plants, such as "elstime", "time" or "CPInstallPath", don't outlast it.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Minonex.WVH;
using QuaviRa;
using Xunit;

namespace Minonex.Tests
{
	// 015's licence rules through its own code, on HKLM\SOFTWARE\Minonex\WEBppliance of Mono's
	// registry; the values a test sets are put back afterwards.
	public class LicensingTests : IDisposable
	{
		const string Key = @"SOFTWARE\Minonex\WEBppliance";
		/// <summary>
		/// Holds each value's state from before this test first changed it, null where the value
		/// was absent. Only the first Set of a name records, so later Sets can't overwrite the
		/// original.
		/// </summary>
		readonly Hashtable saved = new Hashtable();
		readonly NewLicenseManager manager = new NewLicenseManager();

		void Set(string name, object value)
		{
			using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Key))
			{
				if (!saved.ContainsKey(name))
					saved[name] = k.GetValue(name);
				if (value == null) k.DeleteValue(name, false);
				else k.SetValue(name, value);
			}
		}

		public void Dispose()
		{
			// Set finds every name already in saved, so it puts the old value back, or deletes it
			// where it was null, without changing saved while it is enumerated.
			foreach (DictionaryEntry e in saved)
				Set((string)e.Key, e.Value);
		}

		object Call(string method, params object[] args)
		{
			// Unwrapping the reflection wrapper lets Assert.Throws and callers see the private
			// method's own exception.
			try { return typeof(NewLicenseManager).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manager, args); }
			catch (TargetInvocationException e) { throw e.InnerException; }
		}

		[Fact]
		public void MalformedKeysAreRejected()
		{
			Assert.Throws<InValidMLKException>(() => new Base32Decoder { PaddingBits = 5 }.DecodeData("ABC1-DEF"));
			Assert.Throws<InValidMLKException>(() => new MLKDecryptor().DecryptData(new byte[4]));

			// Well-formed letters whose serial does not check out: refused with the invalid-key message.
			License lic = manager.GetMLKDecryptor("ABCD2345EFGH6789JKLMNPQRSTUVWXYZ");
			// A well-formed key that fails its check is answered in the License, with code 1,
			// rather than by an exception.
			Assert.Equal(1, lic.ResponseCode);
			Assert.Equal("MSGID_9035A07", lic.ResponseMessage);
		}

		[Fact]
		public void ExpiryIsAgainstNow()
		{
			Assert.True((bool)Call("isLicenseExpired", DateTime.UtcNow.AddHours(-1).ToString()));
			Assert.False((bool)Call("isLicenseExpired", DateTime.UtcNow.AddDays(3).ToString()));
		}

		static License Activated(int hoursAgo)
		{
			License lic = new License();
			lic.ActivationDate = DateTime.UtcNow.AddHours(-hoursAgo).ToString();
			// Phase 1: 48 h, a call every 24 h; phase 2: the next 96 h, every 24 h; phases 3 and 4 empty.
			lic.PhaseTable = new Hashtable { { "period1", "48" }, { "frequency1", "24" }, { "period2", "96" }, { "frequency2", "24" },
				{ "period3", "0" }, { "frequency3", "24" }, { "period4", "0" }, { "frequency4", "24" } };
			return lic;
		}

		[Fact]
		public void CallTimeIsTheLatestPastSlotNotYetCalled()
		{
			Set("elstime", null);
			// Ten hours in, the first slot at +24 h hasn't come, so no call is due.
			License early = Activated(10);
			Call("IsTimeToCall", early);
			Assert.False(early.IsCallTime);

			License due = Activated(100);
			Call("IsTimeToCall", due);
			Assert.True(due.IsCallTime);
			// Slots at +24, +48, +72, +96 … hours: the one due is +96.
			Assert.Equal(Convert.ToDateTime(due.ActivationDate).AddHours(96).ToString(), due.FailedTime);

			// Once that slot is recorded as called, it is not due again.
			Set("elstime", due.FailedTime);
			License again = Activated(100);
			// Reusing the first activation text keeps the slot identical to the recorded elstime;
			// a fresh Activated(100) reads UtcNow again and could land a second later.
			again.ActivationDate = due.ActivationDate;
			Call("IsTimeToCall", again);
			Assert.False(again.IsCallTime);
		}

		[Fact]
		public void GracePeriodStartsOnceAndCountsDown()
		{
			Set("time", null);
			License none = new License { GracePeriod = 7 };
			manager.IsProductInGracePeriod(ref none);
			Assert.False(none.IsGracePeriod);

			// CreateGracePeriod writes a start only when none exists, so the second call keeps the
			// first; on the start day all 7 days remain.
			Call("CreateGracePeriod");
			string start = (string)Registry.LocalMachine.OpenSubKey(Key).GetValue("time");
			Call("CreateGracePeriod");
			Assert.Equal(start, (string)Registry.LocalMachine.OpenSubKey(Key).GetValue("time"));
			License today = new License { GracePeriod = 7 };
			manager.IsProductInGracePeriod(ref today);
			Assert.True(today.IsGracePeriod);
			Assert.Equal(7, today.GracePeriodTime);

			double now = DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
			// Starts are stored as seconds since 1970. Starting 2.5 days ago leaves 4.5 of 7 days,
			// which the manager reports as 5.
			Set("time", (now - 2.5 * 86400).ToString());
			License inside = new License { GracePeriod = 7 };
			manager.IsProductInGracePeriod(ref inside);
			Assert.Equal(5, inside.GracePeriodTime);
			Assert.False(inside.isGracePeriodTimeOver);

			Set("time", (now - 10 * 86400).ToString());
			License over = new License { GracePeriod = 7 };
			manager.IsProductInGracePeriod(ref over);
			Assert.True(over.IsGracePeriod);
			Assert.True(over.isGracePeriodTimeOver);
		}

		[Fact]
		public void TheLicenceServerStandInRefusesTheCallHome()
		{
			// CPInstallPath points at a fresh folder, ending in a slash, that holds a copy of
			// QuaviRa.xml under bin. The finally block deletes the folder, and Dispose restores
			// the value.
			string cp = Path.Combine(Path.GetTempPath(), "cp-" + Guid.NewGuid().ToString("N")) + "/";
			Directory.CreateDirectory(cp + "bin");
			File.Copy(Path.Combine(Harness.Bin, "QuaviRa.xml"), cp + "bin/QuaviRa.xml");
			Set("CPInstallPath", cp);
			try
			{
				using (ELSStandIn.ElsStandIn els = new ELSStandIn.ElsStandIn(Harness.ElsPort))
				{
					License lic = new License();
					// The local server on Harness.ElsPort takes exactly one call and refuses it;
					// CallHome throws, yet still leaves code 2, no data and the refusal text in
					// lic.
					Assert.Throws<ELSTimeOutException>(() => new ELSConnector().CallHome(lic));
					Assert.Equal(1, els.Calls);
					Assert.Equal(2, lic.ResponseCode);
					Assert.Null(lic.ResponseData);
					Assert.StartsWith(ELSStandIn.ElsStandIn.Refusal, lic.ResponseMessage);
				}
			}
			finally { Directory.Delete(cp, true); }
		}
	}
}
