/*
 * Runs the startup update: it checks the network and server state, checks whether the app build is
 * out of date, prepares local asset records, then downloads and decompresses asset bundles whose
 * hashes changed. Each step hands off to the next step through a web request callback or a
 * coroutine started on GameManager. The steps share m_Retry, m_UpdateServerUrl, the m_NeedDownload
 * and m_SuccessDownload lists, and the name-to-hash map m_BackupBundleBrief, which is persisted in
 * backup_file. Init must run before StartUpdate because it builds both file paths. Every path ends
 * in UpdateFinished, which either invokes onUpdateFinished or shows a failure window whose buttons
 * continue the flow.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using UnityEngine.Networking;
using LitJson;

public class UpdateManager : Singleton<UpdateManager>
{
	/// <summary>
	/// Appended to the request timestamp and hashed with MD5 to build the sign parameter in
	/// CheckServerState.
	/// </summary>
	public static readonly string GAME_SECRET = "YOUR_GAME_SECRET";

	#region 数据结构
	/// <summary>
	/// Common reply envelope; CheckServerState treats e == 0 as success, and the typed payload
	/// lives in d on subclasses.
	/// </summary>
	internal class FDataBase
	{
		public int e;
		public string m = "";
	}

	internal class FServerStateData: FDataBase
	{
		public FEntrance d;
	}

	/// <summary>
	/// Parsed from FEntrance.status with Enum.TryParse, which also accepts numeric strings: "0"
	/// gives Maintenance and "1" gives Entrance, while "5" parses to a value matching neither and
	/// ends as server_maintenance.
	/// </summary>
	internal enum EServerState
	{
		Maintenance,
		Entrance,
	}

	internal class FEntrance
	{
		public string status = "0";
		public bool whitelist;
	}

	/// <summary>
	/// Serialized to JSON as the version request body, so the field names are the JSON keys.
	/// </summary>
	internal class FGetVersionParam
	{
		public string platform;
		public string bundle_id;
		public string channel;
	}

	internal class FVersionData : FDataBase
	{
		public FServerVersion d;
	}

	/// <summary>
	/// url is the app package location, version is the server build number as text, ip and port are
	/// copied to Util, and update_server is the base of the asset URLs.
	/// </summary>
	internal class FServerVersion
	{
		public string url;
		public string version;
		public string ip;
		public string port;
		public string update_server;
	}
	#endregion
	public int latest_app_version
	{
		get;
		private set;
	}
    public const string ASSETS_BRIEF_FILE = "bm.data";
	/// <summary>
	/// backup_file stores the installed name-to-hash map; bm_data_file stores the decompressed
	/// bundle list.
	/// </summary>
	string backup_file = string.Empty;
	string bm_data_file = string.Empty;
	/// <summary>
	/// Filled by CollectUpdateAssets with new or changed bundles; StartDownload and GetBundleInfo
	/// read it.
	/// </summary>
	List<BundleBrief> m_NeedDownload = new List<BundleBrief>();
	List<string> m_SuccessDownload = new List<string>();
	/// <summary>
	/// Max is the starting step, and it is shown again in offline mode.
	/// </summary>
	EUpdateStep m_UpdateStep = EUpdateStep.Max;

	public delegate void UpdateFinish();
	public UpdateFinish onUpdateFinished;

	/// <summary>
	/// Stays 0 until CheckUpdateAssets reads the remote version file; a successful finish stores it
	/// as the local asset version.
	/// </summary>
	private int latest_asset_version = 0;

	string ApplicationDownloadUrl = "";
	string m_UpdateServerUrl = "";

	/// <summary>
	/// Shared by CheckServerState and CheckApplicationVersion, so their retries count against one
	/// budget of MAX_RETRY_TIMES.
	/// </summary>
	int m_Retry = 0;
	const int MAX_RETRY_TIMES = 4;
	const int RETRY_INTERVAL = 1;
	const int DEVICE_SERVER_STATE_TYPE = 2;
	/// <summary>
	/// Resolves the two record files under Paths.assetsPath with forward slashes and resets the
	/// step and retry state.
	/// </summary>
	public override void Init()
	{
		backup_file = Path.Combine(Paths.assetsPath, "47af772cc4a4ef1532fc4a701b9ea210").Replace("\\","/");
		bm_data_file = Path.Combine(Paths.assetsPath, "558d92ccbd792b972abcd7474e9d96dc").Replace("\\","/");
		m_Retry = 0;
		m_UpdateStep = EUpdateStep.Max;
		UI_Update.SetUpdateStateText(m_UpdateStep);
		Debug.Log(SystemInfo.deviceName + "  " + MobileInterface.GetDeviceId());
    }

    /// <summary>
    /// Nulls both lists, so the instance cannot run another update afterwards.
    /// </summary>
    public override void Dispose()
    {
		m_SuccessDownload.Clear();
		m_SuccessDownload = null;
		m_NeedDownload.Clear();
		m_NeedDownload = null;
        if(appDownloader!=null)
		{
			appDownloader.Dispose();
		}
        base.Dispose();
    }

    /// <summary>
    /// Entry point; with no network it fails at once without sending any request.
    /// </summary>
    public void StartUpdate()
	{
		if(MobileInterface.GetNetState() == ENetState.invalid)
		{
			UpdateFinished(EUpdateResult.bind_server_failure);
		}
		else
		{
			CheckServerState();
		}
    }

    void CheckServerState()
    {
        // Offline mode skips both server calls and goes straight to Prepare.
        if (Definition.OfflineMode)
        {
            m_UpdateStep = EUpdateStep.Max;
            UI_Update.SetUpdateStateText(m_UpdateStep);
			m_Retry = 0;
            MonoSingleton<GameManager>.Instance.StartCoroutine(Prepare());
            return;
        }
        long timestamp = Util.GetTimeStamp(false);
        // The sign is the lowercase MD5 of the timestamp text followed by the secret; for
        // timestamp 12345 the hashed text is "12345" plus GAME_SECRET.
        string sign = Util.Md5(timestamp + GAME_SECRET).ToLower();
        WebRequestManager.Request(string.Format("{0}timestamps={1}&signs={2}&type={3}&deviceid={4}", Definition.API_SERVER_STATE, timestamp, sign, DEVICE_SERVER_STATE_TYPE, MobileInterface.GetDeviceId()), "", delegate (string rsp)
        {
            Debug.Log(rsp);
            WebRequestManager.Reply reply = JsonMapper.ToObject<WebRequestManager.Reply>(rsp);
            // Transport success needs an empty error and errcode 200; msg holds a second JSON
            // document with the server state.
            if (string.IsNullOrEmpty(reply.error) && reply.errcode == 200)
            {
                FServerStateData server_info = JsonMapper.ToObject<FServerStateData>(reply.msg);
                if (server_info.e == 0)
                {
                    FEntrance info = server_info.d;
                    EServerState state;
                    if (!System.Enum.TryParse<EServerState>(info.status, out state))
                        state = EServerState.Maintenance;

                    // Entry is allowed when the server is open, or during maintenance for a
                    // whitelisted device.
                    if (state == EServerState.Entrance || (state == EServerState.Maintenance && info.whitelist))
                    {
                        m_UpdateStep = EUpdateStep.Prestart;
                        UI_Update.SetUpdateStateText(m_UpdateStep);
						m_Retry = 0;
                        CheckApplicationVersion();
                    }
                    else
                    {
                        UpdateFinished(EUpdateResult.server_maintenance);
                    }
                }
                else
                {
                    UpdateFinished(EUpdateResult.bind_server_failure);
                }
            }
            else
            {
                // Retries immediately and recursively with no delay, so there are at most five
                // requests in total before bind_server_failure.
                if (m_Retry < MAX_RETRY_TIMES)
                {
                    m_Retry++;
                    CheckServerState();
                    return;
                }
                UpdateFinished(EUpdateResult.bind_server_failure);
            }
        });
    }
	void CheckApplicationVersion()
	{
		m_UpdateStep = EUpdateStep.Prestart;
        UI_Update.SetUpdateStateText(m_UpdateStep);
		FGetVersionParam param = new FGetVersionParam();
		param.platform = Util.runtimePlatform.ToString().ToLower();
		param.channel = MobileInterface.GetChannel();
		param.bundle_id = Application.identifier;
		string param_data = JsonMapper.ToJson(param);
		Debug.Log(param_data);
		WebRequestManager.Request(Definition.API_GET_VERSION, param_data, delegate(string rsp)
		{
			WebRequestManager.Reply reply = JsonMapper.ToObject<WebRequestManager.Reply>(rsp);
			// Cleared so that a reply without data leaves OnClickUpgradeApplication with an empty
			// URL.
			ApplicationDownloadUrl = "";
			int serverBuildVersion = 0;
			// A non-200 code falls through with serverBuildVersion 0, so the comparison below
			// takes the Prepare branch.
			if(reply.errcode == 200)
			{
				if(string.IsNullOrEmpty(reply.error))
				{
					FServerVersion v = JsonMapper.ToObject<FVersionData>(reply.msg).d;
					if(v != null)
					{
						ApplicationDownloadUrl = v.url;
						// A version that fails to parse leaves serverBuildVersion at 0.
						int.TryParse(v.version, out serverBuildVersion);
						Util.serverIP = v.ip;
						Util.serverPort = v.port;
						// Asset base URL has the form update_server/platform/appVersion, for
						// example "{update_server}/android/1.2.0".
						m_UpdateServerUrl = string.Format("{0}/{1}/{2}", v.update_server, Util.runtimePlatform.ToString().ToLower(), MobileInterface.GetApplicationVersion());
						Debug.LogWarningFormat("download url:: {0}", v.url);
						Debug.LogWarningFormat("update server:: {0}" ,m_UpdateServerUrl);
						Debug.LogWarningFormat( "server build version {0}",serverBuildVersion);
					}
					else
					{
						Debug.Log("server version is null");
					}
				}
				else
				{
					// A reply error here restarts the whole chain from CheckServerState, using the
					// shared retry counter.
					if(m_Retry < MAX_RETRY_TIMES)
					{
						m_Retry ++;
						CheckServerState();
						return;
					}
					UpdateFinished(EUpdateResult.bind_server_failure);
					return;
				}
			}
			int version = MobileInterface.GetBuildVersion();
			// Without bundles the local version is set equal to the server's, so the upgrade
			// branch cannot be taken.
			if(Singleton<GameMacro>.Instance.IsWithBundle == false)
			{
				version = serverBuildVersion;
			}
			Debug.LogFormat("cur_version={0} server_build_version={1}", version, serverBuildVersion);
			// For example, local build 12 against server build 13 asks for an app upgrade; 13
			// against 13 continues to Prepare.
			if(version < serverBuildVersion)
			{
				//如果更新了APP，需要将标记首次先启动的数值清空，否则可能导致资源无法拷贝
				PlayerPrefs.DeleteKey(KEY_IS_FIRST_LAUNCH);
				PlayerPrefs.Save();
				UpdateFinished(EUpdateResult.upgrade_application);
			}
			else
			{
				// Removes any package left at archivePath by an earlier app download.
				FileSystem.DeleteFile(Paths.archivePath);
				MonoSingleton<GameManager>.Instance.StartCoroutine(Prepare());
			}
		});
	}

	const string KEY_GAME_VERSION = "game_version";
	const string KEY_IS_FIRST_LAUNCH = "is_first_launch";
	const string KEY_BUILD_VERSION = "game_build";
	/// <summary>
	/// True when the installed build is newer than the stored game_version, or when the
	/// first-launch flag was never set to 0 (it defaults to 1).
	/// </summary>
	bool isFirstLaunch
	{
		get
		{
			int game_version = PlayerPrefs.GetInt(KEY_GAME_VERSION, 0);
			if(MobileInterface.GetBuildVersion() > game_version)
			{
				return true;
			}
			return PlayerPrefs.GetInt(KEY_IS_FIRST_LAUNCH, 1) == 1;
		}
	}
	IEnumerator Prepare()
	{
		// Builds without bundles have no asset records to prepare, so they succeed at once.
		if(!Singleton<GameMacro>.Instance.IsWithBundle)
		{
			UpdateFinished(EUpdateResult.success);
			yield break;
		}
		bool bDecompressBM = false;
		// On first launch the assets folder is emptied or created, the launch keys are stored, and
		// the local asset version is seeded from the bundled "version" resource; backup_file is
		// deleted so the block below rebuilds it.
		if(isFirstLaunch)
		{
			if(FileSystem.ExistDir(Paths.assetsPath))
			{
				FileSystem.ClearPath(Paths.assetsPath);
			}
			else
			{
				FileSystem.CreatePath(Paths.assetsPath);
			}
			PlayerPrefs.SetInt(KEY_IS_FIRST_LAUNCH, 0);
			PlayerPrefs.SetInt(KEY_GAME_VERSION, MobileInterface.GetBuildVersion());
			FUpdateInfo info = JsonMapper.ToObject<FUpdateInfo>(Resources.Load<TextAsset>(APPLICATION_VERSION_FILE).text);
			PlayerPrefs.SetInt(KEY_BUILD_VERSION, info.asset_version);
			FileSystem.DeleteFile(backup_file);
			bDecompressBM = true;
		}

		// Rebuilds the records whenever either file is missing, not only on first launch.
		if(!FileSystem.Exists(backup_file)
			|| !FileSystem.Exists(bm_data_file))
		{
			string file_bm = Paths.GetAssetPath("558d92ccbd792b972abcd7474e9d96dc");
			UnityWebRequest request = UnityWebRequest.Get(file_bm);
			yield return request.SendWebRequest();
			if(!string.IsNullOrEmpty(request.error))
			{
				Debug.LogErrorFormat("{0} is not exist in streaming asset path", file_bm);
				request.Dispose();
				UpdateFinished(EUpdateResult.app_not_valid);
				yield break;
			}
			byte[] data = request.downloadHandler.data;
			// The bundle list is extracted to bm_data_file only on first launch; the same data is
			// always extracted to backup_file for conversion.
			if(bDecompressBM)
			{
				var task = new FDecompressLzmaSingleFileTask(bm_data_file, data, false);
				task.Decompress();
			}

			// The list is decompressed, read, deleted, and rewritten as name-to-hash JSON; a
			// duplicate bundle name would make Add throw.
			var backup_task = new FDecompressLzmaSingleFileTask(backup_file, data,false);
			backup_task.Decompress();
			data = null;

			string states = FileSystem.ReadFile(backup_file);
			FileSystem.DeleteFile(backup_file);
			List<BundleBrief> brief = JsonMapper.ToObject<List<BundleBrief>>(states);
			m_BackupBundleBrief = new Dictionary<string, string>();
			foreach(BundleBrief b in brief)
			{
				m_BackupBundleBrief.Add(b.name, b.hash);
			}
			FileSystem.ReplaceFile(backup_file, JsonMapper.ToJson(m_BackupBundleBrief));

			// The map is cleared after saving; CollectUpdateAssets reloads it from disk.
			m_BackupBundleBrief.Clear();
			request.Dispose();
		}
		if(Singleton<GameMacro>.Instance.IsSkipUpdate || Definition.OfflineMode)
		{
			UpdateFinished(EUpdateResult.success);
		}
		else
		{
			MonoSingleton<GameManager>.Instance.StartCoroutine(CheckUpdateAssets());
		}
	}

	const string APPLICATION_VERSION_FILE = "version";
	/// <summary>
	/// Fetches the remote version file with a timestamp query, making at most MAX_RETRY_TIMES
	/// attempts with RETRY_INTERVAL seconds between them.
	/// </summary>
	IEnumerator CheckUpdateAssets()
	{
		string url = string.Format("{0}/{1}?{2}", m_UpdateServerUrl, APPLICATION_VERSION_FILE, Util.GetTimeStamp(false));
		int count = 0;
		bool got = false;
		WaitForSeconds wait = new WaitForSeconds(RETRY_INTERVAL);
		while(true)
		{
			count ++;
			UnityWebRequest request = UnityWebRequest.Get(url);
			yield return request.SendWebRequest();
			if(string.IsNullOrEmpty(request.error))
			{
				FUpdateInfo info = JsonMapper.ToObject<FUpdateInfo>(request.downloadHandler.text);
				latest_asset_version = info.asset_version;
				latest_app_version = info.app_version;
				got = true;
				request.Dispose();
				break;
			}
			else
			{
				Debug.LogErrorFormat("Failed to download {0}. reason:{1}", url, request.error);
				request.Dispose();
				if(count >= MAX_RETRY_TIMES)
				{
					break;
				}
				yield return wait;
			}
		}
		if(got)
		{
			int local_version = PlayerPrefs.GetInt(KEY_BUILD_VERSION, 0);
			// Equal versions succeed; a newer remote version collects bundles; an older remote
			// version only logs a warning and succeeds.
			if(local_version == latest_asset_version)
			{
				UpdateFinished(EUpdateResult.success);
			}
			else
			{
				if(latest_asset_version > local_version)
				{
					MonoSingleton<GameManager>.Instance.StartCoroutine(CollectUpdateAssets());
				}
				else
				{
					Debug.LogWarning("dlc file is not latest. please upload");
					UpdateFinished(EUpdateResult.success);
				}
			}
		}
		else
		{
			UpdateFinished(EUpdateResult.bind_server_failure);
		}
	}

	IEnumerator CollectUpdateAssets()
	{
		string url = string.Format("{0}/{1}?{2}", m_UpdateServerUrl, "558d92ccbd792b972abcd7474e9d96dc", Util.GetTimeStamp(false));
		int count = 0;
		List<BundleBrief> newStates = null;
		// count starts at 0 and the test is <=, which allows up to five attempts.
		while(count <= MAX_RETRY_TIMES)
		{
			UnityWebRequest request = UnityWebRequest.Get(url);
			yield return request.SendWebRequest();
			if(string.IsNullOrEmpty(request.error))
			{
				// The downloaded compressed list replaces bm_data_file and is then parsed from
				// that file.
				new FDecompressLzmaSingleFileTask(bm_data_file, request.downloadHandler.data,false).Decompress();
				newStates = JsonMapper.ToObject<List<BundleBrief>>(File.ReadAllText(bm_data_file));
				request.Dispose();
				break;
			}
			else
			{
				request.Dispose();
				count++;
				yield return new WaitForSeconds(RETRY_INTERVAL);
				Debug.LogWarningFormat("cant connect to update server. retry {0} after {1} seconds", count, RETRY_INTERVAL);
			}
		}
		if(newStates == null)
		{
			UpdateFinished(EUpdateResult.bind_server_failure);
			yield break;
		}

		 var backup = FileSystem.ReadFile(backup_file);
		
		m_BackupBundleBrief = JsonMapper.ToObject<Dictionary<string, string>>(backup);
		BundleBrief state = null;
		Dictionary<string, string> need_delete = new Dictionary<string, string>();
		// Saved bundles missing from the new list have their hash-named file deleted; removal from
		// the map waits for the next loop, because changing a Dictionary while enumerating it
		// throws.
		foreach(KeyValuePair<string, string> s in m_BackupBundleBrief)
		{
			state = null;
			foreach(BundleBrief brief in newStates)
			{
				if(s.Key == brief.name)
				{
					state = brief;
					break;
				}
			}
			if(state == null)
			{
				FileSystem.DeleteFile(Path.Combine(Paths.assetsPath, s.Value));
				need_delete.Add(s.Key, s.Value);
			}
		}
		foreach(KeyValuePair<string, string> delete in need_delete)
		{
			m_BackupBundleBrief.Remove(delete.Key);
		}
		need_delete.Clear();
		need_delete = null;
		// A bundle is queued when its saved hash differs or its name is not saved; for example,
		// "ui" saved as a1 and listed as b2 is downloaded, while an equal hash is skipped.
		foreach(BundleBrief s in newStates)
		{
			state = s;
			foreach(KeyValuePair<string, string> info in m_BackupBundleBrief)
			{
				if(state.name == info.Key)
				{
					if(state.hash != info.Value)
					{
						Debug.LogFormat("will download {0} hash={1} old hash={2}", state.name, state.hash, info.Value);
						m_NeedDownload.Add(state);
					}
					state = null;
					break;
				}
			}
			if(state != null)
			{
				Debug.LogFormat("will download {0}", state.name);
				m_NeedDownload.Add(state);
			}
		}
		// Saves the pruned map before any download, so deleted bundles stay out of the record even
		// if the update stops here.
		SaveBackupFile();
		Debug.LogFormat("Need download {0} " ,m_NeedDownload.Count);

		// Free storage is checked against the uncompressed total; the compressed total drives the
		// Wi-Fi check and the progress display.
		int size = 0;
		int zip_size = 0;
		foreach(BundleBrief brief in m_NeedDownload)
		{
			size += brief.size;
			zip_size += brief.zip_size;
		}
		if(MobileInterface.GetAvailableExternalStorageSize() < (ulong)size)
		{
			UpdateFinished(EUpdateResult.disk_not_enough);
			yield break;
		}
		total_compression_size_mb = Util.Byte2Mb(zip_size);
		// 50 MB or more of compressed data on a non-Wi-Fi connection asks the user; continuing
		// starts StartDownload with the list already built.
		if(total_compression_size_mb >= 50 && MobileInterface.GetNetState() != ENetState.wifi)
		{
			UpdateFinished(EUpdateResult.use_wifi);
			yield break;
		}
		MonoSingleton<GameManager>.Instance.StartCoroutine(StartDownload());
	}

	float total_compression_size_mb;
	int download_size;
	const int size_of_mb = 1048576;
	/// <summary>
	/// Creates one downloader per bundle, writing {hash}.tmp under the assets path, then polls
	/// every 0.06 s until every downloader has finished or been dropped.
	/// </summary>
	IEnumerator StartDownload()
	{
		Debug.Log("Start download dlc assets");
		m_UpdateStep = EUpdateStep.Downlading;
		m_SuccessDownload = new List<string>();
		m_SuccessDownload.Clear();
		List<DownLoader> downloaders = new List<DownLoader>();
		string url = string.Empty;
		string file_path = string.Empty;
		BundleBrief brief = null;
		for(int i = 0; i < m_NeedDownload.Count; i++)
		{
			brief = m_NeedDownload[i];
			url = string.Format("{0}/{1}?{2}", m_UpdateServerUrl, brief.hash, Util.GetTimeStamp(false).ToString());
			file_path = Path.Combine(Paths.assetsPath, string.Format("{0}.tmp", brief.hash)).Replace("\\","/");
			DownLoader downloader = new DownLoader(url, file_path, brief.size, false, 0, null, false);
			downloader.fileHashCode = brief.hash;
			downloaders.Add(downloader);
		}
		long completed_size = 0;
		long downloaded_size = 0;
		WaitForSeconds wait = new WaitForSeconds(0.06f);
		UI_Update.SetUpdateStateText(m_UpdateStep);
		int exceptionCount = 0;
		while(downloaders.Count > 0)
		{
			downloaded_size = 0;
			// Iterating backwards keeps RemoveAt from skipping the next entry.
			for(int i = downloaders.Count - 1; i >= 0 ; i--)
			{
				switch(downloaders[i].state)
				{
					case EDownLoadState.Waiting:
						continue;
					case EDownLoadState.Downloading:
						downloaded_size += downloaders[i].downloadSize;
						break;
					case EDownLoadState.Exception:
						// A downloader whose retries are used up is dropped without adding its
						// hash to m_SuccessDownload, which StartDecompress later detects.
						if(downloaders[i].Retry() == false)
						{
							Debug.LogWarningFormat("{0} hash={1}", downloaders[i].errmsg, downloaders[i].filePath);
							exceptionCount++;
							downloaders[i].Dispose();
							downloaders.RemoveAt(i);
						}
						else
						{
							Debug.LogFormat("retry download {0}", downloaders[i].filePath);
						}
						break;
					case EDownLoadState.Finshed:
						completed_size += downloaders[i].fileSize;
						m_SuccessDownload.Add(downloaders[i].fileHashCode);
						downloaders[i].Dispose();
						downloaders.RemoveAt(i);
						break;
				}
			}
			// completed_size keeps growing across polls, and finished downloaders are removed, so
			// no bytes are counted twice.
			downloaded_size += completed_size;
			UI_Update.SetUpdateStateText(m_UpdateStep, Util.Byte2Mb(downloaded_size), total_compression_size_mb);
			yield return wait;
		}
		downloaders.Clear();
		MonoSingleton<GameManager>.Instance.StartCoroutine(StartDecompress());
    }

	IEnumerator StartDecompress()
	{
		float total = m_SuccessDownload.Count;
		float decompressed = 0;
		float decompressing = 0;
		m_UpdateStep = EUpdateStep.Installing;
		UI_Update.SetUpdateStateText(m_UpdateStep, decompressed / total);
		// The counts are compared before the loop below drains m_SuccessDownload.
		bool is_success = m_SuccessDownload.Count == m_NeedDownload.Count;
		WaitForSeconds wait = new WaitForSeconds(0.03f);
		List<FDecompressLzmaTaskBase> decompressTasks = new List<FDecompressLzmaTaskBase>();
		string save_path = string.Empty;
		foreach(string hash in m_SuccessDownload)
		{
			save_path = Path.Combine(Paths.assetsPath, hash).Replace("\\","/");
			// Each {hash}.tmp is decompressed into a file named by the hash.
			FDecompressLzmaSingleFileTask task = new FDecompressLzmaSingleFileTask(string.Format("{0}.tmp", save_path), save_path, true);
			task.Decompress();
			decompressTasks.Add(task);
		}
		
		while(m_SuccessDownload.Count > 0)
		{
			decompressing = 0;
			CheckDecompressedFile(ref decompressTasks, ref decompressed, ref decompressing);
			// Progress counts whole finished files plus the partial percent of running tasks,
			// divided by the number of downloads.
			UI_Update.SetUpdateStateText(m_UpdateStep, (decompressed + decompressing) / total);
			yield return wait;
		}
		SaveBackupFile();
		// Fails if any download was dropped or any decompression reported an error.
		if(!is_success || decompressed < total)
		{
			UpdateFinished(EUpdateResult.download_failure);
		}
		else
		{
			UpdateFinished(EUpdateResult.success);
		}
	}

	Dictionary<string, string> m_BackupBundleBrief;
	/// <summary>
	/// Finished tasks leave both the task list and m_SuccessDownload, whether or not they
	/// succeeded, which is what ends the wait loop; on success the map gains the bundle's new hash
	/// and is saved at once, so completed bundles survive an interruption.
	/// </summary>
	void CheckDecompressedFile(ref List<FDecompressLzmaTaskBase> tasks, ref float decompressed, ref float decompressing)
	{
		for(int i = tasks.Count -1; i >= 0; i--)
		{
			if(tasks[i].isFinished)
			{
				if(string.IsNullOrEmpty(tasks[i].errmsg))
				{
					BundleBrief brief = GetBundleInfo(tasks[i].name);
					if(brief != null)
					{
						decompressed += 1f;
						if(!m_BackupBundleBrief.ContainsKey(brief.name))
						{
							m_BackupBundleBrief.Add(brief.name, brief.hash);
						}
						else
						{
							m_BackupBundleBrief[brief.name] = brief.hash;
						}
						SaveBackupFile();
					}
				}
				m_SuccessDownload.Remove(tasks[i].name);
				tasks.RemoveAt(i);
			}
			else
			{
				decompressing += tasks[i].percent;
			}
		}
	}
	/// <summary>
	/// Linear search of m_NeedDownload matching either the hash or the name; returns null when
	/// nothing matches.
	/// </summary>
	BundleBrief GetBundleInfo(string name)
	{
		foreach(BundleBrief brief in m_NeedDownload)
		{
			if(brief.hash.Equals(name) || brief.name.Equals(name))
			{
				return brief;
			}
		}
		return null;
	}

	/// <summary>
	/// Does nothing until Prepare or CollectUpdateAssets assigns the map; otherwise it overwrites
	/// the whole file.
	/// </summary>
	void SaveBackupFile()
	{
		if(m_BackupBundleBrief == null) return;
		string states = JsonMapper.ToJson(m_BackupBundleBrief);
		FileSystem.ReplaceFile(backup_file, states);
	}

	/// <summary>
	/// Waits for the end of the frame and then acts on the result: success stores the asset version
	/// and invokes onUpdateFinished, which must be assigned first; every other case opens a failure
	/// window with button callbacks.
	/// </summary>
	IEnumerator _UpdateFinished(EUpdateResult result, params object[] param)
	{
		yield return new WaitForEndOfFrame();
		switch(result)
		{
			case EUpdateResult.success:
				m_UpdateStep = EUpdateStep.InitialGame;
				UI_Update.SetUpdateStateText(m_UpdateStep);
				PlayerPrefs.SetInt(KEY_BUILD_VERSION, latest_asset_version);
				onUpdateFinished.Invoke();
				Debug.LogFormat("updated to version:: {0}.{1}", latest_app_version, PlayerPrefs.GetInt(KEY_BUILD_VERSION));
				break;
			case EUpdateResult.bind_server_failure:
				UI_Update.ShowFailureWindow(result, OnClickRetry);
				break;
			case EUpdateResult.disk_not_enough:
				UI_Update.ShowFailureWindow(result, OnExitApplication);
				break;
			case EUpdateResult.upgrade_application:
				UI_Update.SetUpdateStateText(EUpdateStep.Max);
				UI_Update.ShowFailureWindow(result, OnClickUpgradeApplication);
				break;
			case EUpdateResult.use_wifi:
				UI_Update.ShowFailureWindow(result, OnClickContinueDownload, OnClickOpenWifi);
				break;
            case EUpdateResult.download_failure:
				UI_Update.ShowFailureWindow(result, OnExitApplication);
				break;
			case EUpdateResult.invalid_app_url:
				UI_Update.ShowFailureWindow(result, OnExitApplication);
				break;
			case EUpdateResult.app_not_valid:
				UI_Update.ShowFailureWindow(result, OnExitApplication);
				break;
		}
	}

	/// <summary>
	/// Callers return right after this call, so nothing else in the chain runs after a result.
	/// </summary>
	void UpdateFinished(EUpdateResult result)
	{
		MonoSingleton<GameManager>.Instance.StartCoroutine(_UpdateFinished(result));
	}

	void OnClickRetry()
	{
			Util.ExitApplication();
	}

	void OnExitApplication()
	{
		Util.ExitApplication();
	}

	DownLoader appDownloader;
	/// <summary>
	/// An empty package URL reports invalid_app_url; otherwise the download goes to archivePath,
	/// and its handler drives progress and installation.
	/// </summary>
	void OnClickUpgradeApplication()
	{
		if(string.IsNullOrEmpty(ApplicationDownloadUrl))
		{
			UpdateFinished(EUpdateResult.invalid_app_url);
			return;
		}
		m_UpdateStep = EUpdateStep.Downlading;
		UI_Update.SetUpdateStateText(m_UpdateStep, 0, 1);
		
		appDownloader = new DownLoader(ApplicationDownloadUrl, Paths.archivePath, 1, true, 0, null, true);
		appDownloader.handler = OnDownloadApplicationStateChanged;
	}

	/// <summary>
	/// Shows the install step and waits 0.2 s before installing; success or an already-installed
	/// package continues into Prepare, and the other errors open failure windows.
	/// </summary>
	IEnumerator InstallApk()
	{
		m_UpdateStep = EUpdateStep.InstallApk;
		UI_Update.SetUpdateStateText(m_UpdateStep);
		yield return new WaitForSeconds(0.2f);
		switch((EInstallError)MobileInterface.InstallApplication(Paths.archivePath))
		{
			case EInstallError.Success:
			case EInstallError.HasInstalled:
				MonoSingleton<GameManager>.Instance.StartCoroutine(Prepare());
				break;
			case EInstallError.VersionSmaller:
				UpdateFinished(EUpdateResult.app_not_valid);
				break;
			case EInstallError.PathInvalid:
				m_Retry = 0;
				UpdateFinished(EUpdateResult.invalid_app_url);
				break;
			case EInstallError.BadApplication:
				UpdateFinished(EUpdateResult.app_not_valid);
				break;
			case EInstallError.NotGranted:
				UpdateFinished(EUpdateResult.app_not_valid);
				break;
		}
	}

	/// <summary>
	/// Downloaded bytes are shown in MB against the file size in MB; Finished starts the install,
	/// and other states are ignored.
	/// </summary>
	void OnDownloadApplicationStateChanged(DownLoader downloader)
	{
		switch(downloader.state)
		{
			case EDownLoadState.Downloading:
				UI_Update.SetUpdateStateText(m_UpdateStep, Util.Byte2Mb(appDownloader.downloadSize), appDownloader.fileSizeMb);
				break;
			case EDownLoadState.Finshed:
				MonoSingleton<GameManager>.Instance.StartCoroutine(InstallApk());
				break;
		}
	}
	void OnClickContinueDownload()
	{
		MonoSingleton<GameManager>.Instance.StartCoroutine(StartDownload());
	}

	void OnClickOpenWifi()
	{
		
	}
}
