using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Minonex.Lib.Backend;

namespace MinonexBackendLib
{
	/// <summary>
	/// The service back ends' helpers: IIS applications and metabase properties (through
	/// MetabaseManager), folder copies and objects kept in files.
	/// </summary>
	public class MinonexServiceBackend
	{
		/// <summary>Makes the metabase node at path (e.g. IIS://Localhost/w3svc/1/ROOT/app) an application named name.</summary>
		public void CreateApplication(string path, string name)
		{
			MetabaseManager.CreateApplication(path, name);
		}

		public Hashtable GetMetaProperties(string path, string[] names)
		{
			return MetabaseManager.GetProperties(path, names);
		}

		public void SetMetaProperties(string path, Hashtable properties)
		{
			MetabaseManager.SetProperties(path, properties);
		}

		/// <summary>Copies the folder source with all it holds to target (made where missing; files there are overwritten), leaving out the names in exclude.</summary>
		public void RecursiveDirectoryCopy(string source, string target, string[] exclude)
		{
			Directory.CreateDirectory(target);
			foreach (string f in Directory.GetFiles(source))
				if (exclude == null || System.Array.IndexOf(exclude, Path.GetFileName(f)) < 0)
					File.Copy(f, Path.Combine(target, Path.GetFileName(f)), true);
			foreach (string d in Directory.GetDirectories(source))
				if (exclude == null || System.Array.IndexOf(exclude, Path.GetFileName(d)) < 0)
					RecursiveDirectoryCopy(d, Path.Combine(target, Path.GetFileName(d)), exclude);
		}

		public void SerializeToFile(string file, object obj)
		{
			using (FileStream s = File.Create(file)) new BinaryFormatter().Serialize(s, obj);
		}

		public object DeserializeFromFile(string file)
		{
			using (FileStream s = File.OpenRead(file)) return new BinaryFormatter().Deserialize(s);
		}
	}
}
