// Stand-in for the Google Play OBB downloader plug-in (Android expansion files): looks in the folder named by env OBB_DIR, fetches nothing (no network).
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public class GooglePlayDownloader
{
	/// <summary>The expansion-file folder (env OBB_DIR), or null when unset or missing.</summary>
	public static string GetExpansionFilePath()
	{
		string dir = Environment.GetEnvironmentVariable("OBB_DIR");
		return !string.IsNullOrEmpty(dir) && Directory.Exists(dir) ? dir : null;
	}

	public static string GetMainOBBPath(string expansionFilePath) { return Find(expansionFilePath, "main."); }
	public static string GetPatchOBBPath(string expansionFilePath) { return Find(expansionFilePath, "patch."); }

	public static void FetchOBB()
	{
		Engine.Write("[ExpansionFiles] FetchOBB: no store to fetch from (no network)");
	}

	/// <summary>The first file (by name) "prefix*.obb" in the folder, or null.</summary>
	static string Find(string dir, string prefix)
	{
		if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
			return null;
		return Directory.GetFiles(dir)
			.Where(f => { string n = Path.GetFileName(f); return n.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && n.EndsWith(".obb", StringComparison.OrdinalIgnoreCase); })
			.OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
	}
}
