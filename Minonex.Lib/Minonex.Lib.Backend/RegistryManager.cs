using System;
using System.Collections;
using System.Reflection;
using Microsoft.Win32;

namespace Minonex.Lib.Backend
{
	public static class RegistryManager
	{
		/// <summary>
		/// Held while a key is open: Mono's registry keeps one handler per key for all its openers and
		/// drops it when any of them closes the key, so a read beside another thread's close finds nothing.
		/// </summary>
		public static readonly object Sync = new object();

		/// <summary>
		/// Called once when a process starts (the web app's Global). Mono's registry finds a key's
		/// handler in a table that holds all open keys of one path as one, so that any opener's close
		/// drops the handler the others read through, and they read nothing. Afterwards the table
		/// holds each open key apart, and a handler is dropped when the last key open on it closes.
		/// </summary>
		public static void KeepOpenKeysReadable()
		{
			Type handler = typeof(RegistryKey).Assembly.GetType("Microsoft.Win32.KeyHandler");
			FieldInfo keys = handler == null ? null : handler.GetField("key_to_handler", BindingFlags.NonPublic | BindingFlags.Static);
			if (keys == null) return;	// not Mono's registry
			lock (handler)
				if (!(keys.GetValue(null) is OpenKeys)) keys.SetValue(null, new OpenKeys((Hashtable)keys.GetValue(null)));
		}

		/// <summary>Open keys and their handlers, a key by itself; held weakly, as a key never closed is dropped once collected.
		/// Mono reads and changes the table only under its own lock.</summary>
		class OpenKeys : Hashtable
		{
			readonly ArrayList keys = new ArrayList(), handlers = new ArrayList();

			public OpenKeys(Hashtable open) { foreach (DictionaryEntry e in open) this[e.Key] = e.Value; }

			void Purge()
			{
				for (int i = keys.Count - 1; i >= 0; i--)
					if (!((WeakReference)keys[i]).IsAlive) { keys.RemoveAt(i); handlers.RemoveAt(i); }
			}

			int IndexOf(object key)
			{
				Purge();
				for (int i = 0; i < keys.Count; i++)
					if (((WeakReference)keys[i]).Target == key) return i;
				return -1;
			}

			public override object this[object key]
			{
				get { int i = IndexOf(key); return i < 0 ? null : handlers[i]; }
				set { int i = IndexOf(key); if (i >= 0) handlers[i] = value; else { keys.Add(new WeakReference(key)); handlers.Add(value); } }
			}

			public override void Remove(object key) { int i = IndexOf(key); if (i >= 0) { keys.RemoveAt(i); handlers.RemoveAt(i); } }

			public override IDictionaryEnumerator GetEnumerator()
			{
				Hashtable open = new Hashtable();
				Purge();
				for (int i = 0; i < keys.Count; i++) { object key = ((WeakReference)keys[i]).Target; if (key != null) open[key] = handlers[i]; }
				return open.GetEnumerator();
			}
		}

		/// <summary>The value as text, or null when the key or the value is missing.</summary>
		public static string GetValue(RegistryKey hive, string subkey, string name)
		{
			lock (Sync)
			using (RegistryKey key = hive.OpenSubKey(subkey, false))
			{
				object value = key == null ? null : key.GetValue(name);
				return value == null ? null : value.ToString();
			}
		}

		/// <summary>The key's values and, as nested tables, its subkeys, by name; null when the key is missing.</summary>
		public static Hashtable Registry2Hashtable(RegistryKey hive, string subkey)
		{
			lock (Sync)
			using (RegistryKey key = hive.OpenSubKey(subkey, false))
			{
				if (key == null) return null;
				Hashtable table = new Hashtable();
				foreach (string name in key.GetValueNames()) table[name] = key.GetValue(name);
				foreach (string name in key.GetSubKeyNames()) table[name] = Registry2Hashtable(key, name);
				return table;
			}
		}
	}
}
