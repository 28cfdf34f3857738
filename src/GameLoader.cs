using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvbeDor;

/// <summary>
/// The start, carried by the start scene. It starts the services, loads the meta data from disk
/// and the game state (once per run), connects to the servers (BasicGameLoader), fetches the
/// localization and the resources that the server's configuration offers and the device lacks,
/// then enters the quest map, which SceneService reaches through the transition scene. A failed
/// connection still enters the game, which reconnects where it needs the server. The first loader
/// stays for the whole run (Instance); when the start scene loads again (a restart, or to fetch
/// resources), its new loader hands over to the first, which starts over, and goes away.
/// </summary>
public class GameLoader : BasicGameLoader, IDownloader
{
	private static GameLoader s_instance;

	private MetaManager m_metaDataManager;
	private GameStateManager m_gameStateManager;
	private bool m_loading;

	public static GameLoader Instance
	{
		get { return s_instance; }
	}

	public MetaManager MetaDataManager
	{
		get { return m_metaDataManager; }
	}

	public GameStateManager GameStateManager
	{
		get { return m_gameStateManager; }
	}

	void Awake()
	{
		if (s_instance != null && s_instance != this)
		{
			s_instance.StartLoading();
			Destroy(gameObject);
			return;
		}
		s_instance = this;
		DontDestroyOnLoad(gameObject);

		Service.Init();
		m_metaDataManager = new GameMetaManager();
		m_gameStateManager = gameObject.AddComponent<GameStateManager>();
	}

	void Start()
	{
		if (s_instance == this)
		{
			StartLoading();
		}
	}

	private void StartLoading()
	{
		if (!m_loading)
		{
			m_loading = true;
			this.StartTask(Loading());
		}
	}

	private IEnumerator Loading()
	{
		// PlayerService applies the saved preferences and language.
		Service.Add<PlayerService>();
		Service.Add<ResourceService>();
		Service.Add<HttpService>();
		Service.Add<ServerService>();

		// The units of the game state read the meta data as they load.
		m_metaDataManager.LoadFromDisk();
		if (m_gameStateManager.GamePlayer == null)
		{
			m_gameStateManager.LoadGameState();
		}
		yield return null;

		InitializeGame();
		while (m_connecting)
		{
			yield return null;
		}
		if (m_connected)
		{
			yield return this.StartTask(Downloading()).UntilDone;
		}

		// A scene load still running (the one that brought the start scene back) would drop ours.
		while (GameStatus.LoadingScene)
		{
			yield return null;
		}
		m_loading = false;
		Service.Get<SceneService>().EnterQuestScene();
		AnalyticsManager.trackLogin();
	}

	/// <summary>
	/// The localization file and the missing global asset bundles, from the configuration's
	/// dlc_base_url; bundles come LZMA-packed, as the game ships them, into
	/// LocalPath.DLCPath + "global_assets/&lt;device&gt;/". Each file's version is saved once it has arrived.
	/// </summary>
	private IEnumerator Downloading()
	{
		if (m_config == null || string.IsNullOrEmpty(m_config.dlc_base_url))
		{
			yield break;
		}
		if (!string.IsNullOrEmpty(m_config.localization_file_name))
		{
			yield return this.StartTask(new TextDownloader().CheckAndDownloadLocalization(m_config.dlc_base_url, m_config.localization_file_name)).UntilDone;
			// A fetched sheet replaces the tables; the current language takes up its new one.
			Text.ChangeLanguage(Text.Language);
		}
		ResourceService resources = Service.Get<ResourceService>();
		string folder = "global_assets/" + EvbeDorUtilities.GetDeviceTypeKey() + "/";
		foreach (Dictionary<string, object> resource in resources.GetMissingResources(resources.GetFullPackage()))
		{
			string name = (string)resource["name"];
			Downloader downloader = new Downloader(m_config.dlc_base_url + folder + name, LocalPath.DLCPath + folder, name, (int)resource["version"], this);
			yield return downloader.StartDownload(true).UntilDone;
		}
	}

	public void DownloadSuccess(Downloader downloader, WWW www, string path)
	{
		D.Log("Downloaded " + downloader.GetUrl() + " into " + path + ", version " + downloader.GetTag());
		Service.Get<ResourceService>().SaveAssetVersionLocally(downloader.GetFileName(), downloader.GetTag());
	}

	public void DownloadFailed(Downloader downloader, WWW www)
	{
		D.Warn("Download failed: " + downloader.GetUrl() + " " + www.error);
	}
}
