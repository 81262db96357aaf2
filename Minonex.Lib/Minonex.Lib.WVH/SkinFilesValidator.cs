using System;
using System.IO;
using System.IO.Compression;

namespace Minonex.Lib.WVH
{
	/// <summary>Checks the files a skin is uploaded with.</summary>
	public class SkinFilesValidator
	{
		static readonly string[] IMAGES = { ".gif", ".jpg", ".jpeg", ".png", ".bmp", ".ico" };

		/// <summary>True when every file the zip archive holds is an image (by its extension).</summary>
		public bool ZipContainsOnlyImages(string zipfile)
		{
			using (ZipArchive zip = ZipFile.OpenRead(zipfile))
				foreach (ZipArchiveEntry entry in zip.Entries)
					if (entry.Name != "" && Array.IndexOf(IMAGES, Path.GetExtension(entry.Name).ToLowerInvariant()) < 0)
						return false;
			return true;
		}
	}
}
