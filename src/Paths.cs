/*
 * Static Init works out the writable folders the game uses under a platform root, once, and
 * creates them on disk; the other members read these values. On iOS the root is the temporary
 * cache path; elsewhere, or if that path is empty, it is the persistent data path. GetAssetPath
 * needs Init to have run, because it looks for a file first in the downloaded assets folder and
 * then falls back to the streaming assets folder.
 */
using UnityEngine;
using XLua;

public class Paths
{
	public const string PACKED_SPRITE_PATH = "Assets/Content/Artwork/Emoji/";

	public static string rootPath
	{
		get;
		private set;
	}

	public static string projectName
	{
		get;
		private set;
	} = "";

	public static string applicationPath
	{
		get;
		private set;
	} = "";

	[BlackList]
	public static string streamingAssetPath
	{
		get;
		private set;
	}

	[BlackList]
	public static string assetsPath
	{
		get;
		private set;
	}

	public static string screenShotPath
	{
		get;
		private set;
	}

	[BlackList]
	public static string logPath
	{
		get;
		private set;
	}

	[BlackList]
	public static string LuaPath
	{
		get;
		private set;
	}

	[BlackList]
	public static string LuaExtention
	{
		get;
		private set;
	}

	public static string headIconPath
	{
		get;
		private set;
	}

	[BlackList]
	public static string archivePath
	{
		get;
		private set;
	}

	private static bool bInited = false;
	public static void Init()
	{
		// Later calls return at once, so the paths set by the first call never change.
		if (bInited) return;

		bInited = true;
		applicationPath = Application.dataPath.Replace("\\", "/");
		if (!string.IsNullOrEmpty(Application.temporaryCachePath) && Util.runtimePlatform == BuildPlatform.IOS)
		{
			rootPath = Application.temporaryCachePath;
		}
		if (string.IsNullOrEmpty(rootPath) && !string.IsNullOrEmpty(Application.persistentDataPath))
		{
			rootPath = Application.persistentDataPath;
		}

		streamingAssetPath = Application.streamingAssetsPath + "/";

		assetsPath = string.Concat(rootPath, "/assets/");
		FileSystem.CreatePath(assetsPath);

		screenShotPath = string.Concat(rootPath, "/screen/");
		FileSystem.CreatePath(screenShotPath);

		logPath = string.Concat(rootPath, "/logs/");
		FileSystem.CreatePath(logPath);

		headIconPath = string.Concat(rootPath, "/icons/");
		FileSystem.CreatePath(headIconPath);

		string token = Util.Md5("tmp");
		// The file name is a hash of a fixed string, so it is the same on every run.
		archivePath = string.Format("{0}/{1}.apk", rootPath, token);

		LuaPath = "Assets/Scripts/LuaGen/";
		LuaExtention = ".bytes";
	}

	[BlackList]
	public static string GetDiskRootPath()
	{
		return "";
	}

	/// <summary>
	/// for loading inner assets
	/// </summary>
	public static string GetAssetPath(string filePath)
	{
		// init
		string assetPath = string.Empty;

		// patch res first
		assetPath = string.Concat(assetsPath, filePath);
		if (!System.IO.File.Exists(assetPath))
		{
			// The fallback is returned without checking that the file exists; for "ui/main.ab"
			// missing under rootPath/assets/, the result is streamingAssetsPath + "/ui/main.ab".
			assetPath = string.Concat(streamingAssetPath, filePath);
		}

		// return value
		return assetPath;
	}

	public static bool IsPackedSprite(string file)
	{
		if (file.StartsWith(Paths.PACKED_SPRITE_PATH))
			return true;
		return false;
	}
}
