/*
 * Downloads and caches asset bundles and their dependencies, loads single assets from bundles or
 * Resources, and hands out pooled instances of loaded prefabs. The startup coroutine first reads a
 * JSON bundle list that maps bundle names to paths, then the manifest bundle, and only then
 * bundles and their dependencies, because URL building and dependency lookup need both. Every
 * download sets the shared downloadDone flag and parks the calling coroutine until the callback
 * raises it, so only one download can be in flight at a time. Downloaded bundles register each of
 * their asset names in assetInfoList, which later asset loads search by lowercased name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AssetSystem : MonoBehaviour
{
	/// <summary>
	/// One entry of the downloaded bundle list, stored by bundle name; version is the list's single
	/// top-level version and is copied into every entry.
	/// </summary>
	public class AssetBundleInfo
	{
		public string path;
		public string version;
	}

	public class LoadedAssetBundle						// cached bundle contents
	{
		public AssetBundle assetBundle = null;
		public string url = string.Empty;
		public LoadedAssetBundle()
		{
		}
	}

	/// <summary>
	/// Cache entry per asset key: the loaded asset plus the pool that holds its instantiated
	/// copies.
	/// </summary>
	public class LoadedAsset
	{
		public Object asset = null;
		public ObjectPool objectPool = new ObjectPool();
	}

	public enum LoadAssetMode
	{
		RESOURCES = 0,
		BUNDLES = 1,
	}

	/// <summary>
	/// Set in Awake and cleared in OnDestroy only if it still points at this component.
	/// </summary>
	public static AssetSystem instance = null;
	public string assetBundlesFolderUrl;
	public string assetBundleInfoFile;
	public Dictionary<string, AssetBundleInfo> assetBundleInfoList = new Dictionary<string, AssetBundleInfo>();		// json
	public Dictionary<string, LoadedAssetBundle> loadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();	// cache by bundle
	/// <summary>
	/// Keys are compared after the lookup lowercases the name, so only asset names stored in
	/// lowercase can be found.
	/// </summary>
	public Dictionary<string, LoadedAssetBundle> assetInfoList = new Dictionary<string, LoadedAssetBundle>();		// asset -> bundle
	public Dictionary<string, LoadedAsset> loadedAssets = new Dictionary<string, LoadedAsset>();					// cache by asset

	public AssetBundleManifest assetBundleSingleManifest = null;
	/// <summary>
	/// Shared by every download coroutine as the done signal; starting a second download before the
	/// first finishes would let either callback release both waits.
	/// </summary>
	private bool downloadDone = false;
	/// <summary>
	/// Maps a request URL to its bundle name so the shared callback can tell which bundle arrived;
	/// the entry is added before sending and removed after the wait.
	/// </summary>
	private Dictionary<string, string> downloadAssetBundleTmp = new Dictionary<string, string>();
	public static float downloadTime = 0.0f;

	////////////////////////////////////////////////////////////////////////

	static string getStreamingAssetsUrl()
	{
		return Application.streamingAssetsPath;
	}

	static string getRuntimePlatformFolder()
	{
		// Fixed folder name that is placed into the base bundle URL.
		return "Android";
	}

	public static string getBundleAssetExtension(System.Type type)
	{
		// Only GameObject has an extension here (".prefab"); every other type gets an empty
		// string.
		if(type == typeof(GameObject))
		{
			return ".prefab";
		}
		return string.Empty;
	}

	/// <summary>
	/// Returns an empty string when the name is not in the downloaded list, which callers treat as
	/// failure; e.g. folder "F" and path "a/b.unity3d" give "F/a/b.unity3d".
	/// </summary>
	string makeAssetBundleUrl(string assetBundleName)		// like a 'AssetBundles/common/effects.unity3d'
	{
		if (!assetBundleInfoList.ContainsKey(assetBundleName))
		{
			return string.Empty;
		}
		if (assetBundleInfoList[assetBundleName] == null)
		{
			return string.Empty;
		}
		string url = assetBundlesFolderUrl + "/" + assetBundleInfoList[assetBundleName].path;
		return url;
	}

	/// <summary>
	/// Returns null both for an unknown name and for a key mapped to null.
	/// </summary>
	LoadedAssetBundle searchLoadedAssetBundleByAssetName(string assetName)	// searched from all loaded bundle files
	{
		string key = assetName.ToLower();
		if (!assetInfoList.ContainsKey(key))
		{
			return null;
		}
		LoadedAssetBundle abi = assetInfoList[key];
		if (abi == null)
		{
			return null;
		}
		return abi;
	}

	public void cleanCache()
	{
		Caching.CleanCache();
	}

	////////////////////////////////////////////////////////////////////////
	// 初期化


	// CDNに置いてあるAssetBundleのリストをJSON形式で取得

	void downloadAssetBundleListCallback(WWW www)
	{
		string json = www.text;
		// Expects a top-level "version" and a "bundles" array of objects with "name" and "path";
		// entries missing either are skipped, and Dictionary.Add throws if a name is already
		// present, including on a second run of the list download.
		SimpleJSON.JSONNode value = SimpleJSON.JSONNode.Parse(json);

		// JSONを解析（固定構造）

		string version = (string)value["version"];
		SimpleJSON.JSONNode assetBundleArray = value["bundles"];
		for (int i = 0; i < assetBundleArray.Count; ++i)
		{
			SimpleJSON.JSONNode assetBundleItem = assetBundleArray[i];
			string name = (string)assetBundleItem["name"];
			string path = (string)assetBundleItem["path"];
			if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(path))
			{
				AssetBundleInfo abi = new AssetBundleInfo();
				abi.path = path;
				abi.version = version;
				assetBundleInfoList.Add(name, abi);
			}
		}
		downloadDone = true;
	}

	public IEnumerator downloadAssetBundleList()
	{
		string url = assetBundlesFolderUrl + "/" + assetBundleInfoFile;

		if(string.IsNullOrEmpty(url))
		{
			Debug.Log("Error");
			yield break;
		}

		// dlStart

		downloadDone = false;
		// The callback fills assetBundleInfoList and raises downloadDone, which ends the wait
		// below.
		WWWSystem.send(url as string, null, downloadAssetBundleListCallback);
		while(!downloadDone) yield return null;
	}

	////////////////////////////////////////////////////////////////////////

	void downloadAssetBundleCallback(WWW www)
	{
		// The URL must still be in downloadAssetBundleTmp; the callers add it right before
		// sending.
		string assetBundleName = downloadAssetBundleTmp[www.url];
		// On a failed bundle downloadDone is still set, so the coroutine waiting on this download
		// moves on without it.
		if(www.assetBundle == null)
		{
			Debug.Log("Error");
			downloadDone = true;
			return;
		}

		// save loaded bundle

		LoadedAssetBundle lab = new LoadedAssetBundle();
		lab.assetBundle = www.assetBundle;
		lab.url = www.url;
		// Indexer assignment replaces any earlier entry for the same bundle name rather than
		// throwing.
		loadedAssetBundles[assetBundleName] = lab;

		// add assetName - LoadedAssetBundle

		string[] assetNames = www.assetBundle.GetAllAssetNames();
		foreach(string assetName in assetNames)
		{
			// Dictionary.Add throws when two bundles contain the same asset name, so names must be
			// unique across all loaded bundles.
			assetInfoList.Add(assetName, lab);		// dup is NG
		}

		// dlFin

		downloadDone = true;
	}

	public IEnumerator downloadAssetBundleManifest()		// この処理が走る前にassetBundleInfoListが準備できている必要がある。
	{
		// create assetBundleInfoList from manifest

		string assetBundleName = "AssetBundleManifest";
		string assetName = "assetbundlemanifest";
		string url = makeAssetBundleUrl(assetBundleName);

		if(string.IsNullOrEmpty(url))
		{
			Debug.LogError("Error");
			yield break;
		}

		// dlStart

		downloadAssetBundleTmp[url] = assetBundleName;
		downloadDone = false;
		// Plain send with no hash, unlike the content bundles, which go through the cached path
		// keyed by manifest hash.
		WWWSystem.send(url as string, null, downloadAssetBundleCallback);
		while(!downloadDone) yield return null;
		downloadAssetBundleTmp.Remove(url);

		// AssetBundleManifest Produce Done !
		// so can use AssetBundleInfo for load assetbundle

		LoadedAssetBundle lab = searchLoadedAssetBundleByAssetName(assetName);
		if(lab == null)
		{
			Debug.LogError("Error");
			yield break;
		}
		AssetBundle ab = lab.assetBundle;
		AssetBundleRequest abr = ab.LoadAssetAsync(assetName, typeof(AssetBundleManifest));
		yield return abr;
		// Every later dependency and hash lookup reads this field; it stays null if loading
		// failed.
		assetBundleSingleManifest = abr.asset as AssetBundleManifest;

		if(assetBundleSingleManifest == null)
		{
			Debug.LogError("Error");
			yield break;
		}
	}

	public IEnumerator downloadAssetBundleAndAllDependencies(string assetBundleName)
	{
		// Bundle names in the manifest are lowercase, so a name with capitals is rejected instead
		// of missing every lookup.
		if(assetBundleName != assetBundleName.ToLower())
		{
			Debug.LogError("Error");
			yield break;
		}
		if(assetBundleSingleManifest == null)
		{
			Debug.LogError("downloadAssetBundleAndAllDependencies failed (manifest not found)");
			yield break;
		}

		// load done check

		if(loadedAssetBundles.ContainsKey(assetBundleName) && loadedAssetBundles[assetBundleName] != null && loadedAssetBundles[assetBundleName].assetBundle != null)
		{
			yield break;
		}

		// collect dependencies

		string[] assetBundleNames = assetBundleSingleManifest.GetAllDependencies(assetBundleName);

		// load all dependencies

		for(int i=0; i<assetBundleNames.Length; i++)
		{
			if(loadedAssetBundles.ContainsKey(assetBundleNames[i]) && loadedAssetBundles[assetBundleNames[i]] != null && loadedAssetBundles[assetBundleNames[i]].assetBundle != null)
			{
				continue;
			}
			string url = makeAssetBundleUrl(assetBundleNames[i]);
			if(string.IsNullOrEmpty(url))
			{
				Debug.LogError("downloadAssetBundleAndAllDependencies failed (dependencies): " + assetBundleNames[i]);
				// A dependency missing from the list stops the whole call; bundles already
				// downloaded stay cached.
				yield break;
			}

			// dlStart

			downloadAssetBundleTmp[url] = assetBundleNames[i];
			downloadDone = false;
				// The manifest hash lets the cached download reuse a stored copy when the hash
				// matches.
				Hash128 hash = assetBundleSingleManifest.GetAssetBundleHash(assetBundleNames[i]);
				WWWSystem.cachedAndSend(url as string, hash, downloadAssetBundleCallback);
			while(!downloadDone) yield return null;
			downloadAssetBundleTmp.Remove(url);
		}

		// load assetbundle

		{
			string url = makeAssetBundleUrl(assetBundleName);
			if(string.IsNullOrEmpty(url))
			{
				Debug.LogError("downloadAssetBundleAndAllDependencies failed : " + assetBundleName);
				yield break;
			}

			// dlStart

			downloadAssetBundleTmp[url] = assetBundleName;
			downloadDone = false;
				Hash128 hash = assetBundleSingleManifest.GetAssetBundleHash(assetBundleName);
				WWWSystem.cachedAndSend(url as string, hash, downloadAssetBundleCallback);
			while(!downloadDone) yield return null;
			downloadAssetBundleTmp.Remove(url);
		}
	}

	////////////////////////////////////////////////////////////////////////
	// assetLoad

	public Object loadBundleAsset(string assetName, System.Type type)
	{
		// search assetbundle

		LoadedAssetBundle lab = searchLoadedAssetBundleByAssetName(assetName);
		if(lab == null)
		{
			return null;
		}

		// load file from assetbundle

		AssetBundle ab = lab.assetBundle;
		// Synchronous load; returns null if the bundle has no asset of that name and type.
		return ab.LoadAsset(assetName, type);
	}

	/// <summary>
	/// Returns null when no loaded bundle holds the name, so callers must download the owning
	/// bundle first.
	/// </summary>
	public LoadAssetRequest loadBundleAssetAsync(string assetName, System.Type type)
	{
		LoadAssetRequest lar = null;

		// search assetbundle

		LoadedAssetBundle lab = searchLoadedAssetBundleByAssetName(assetName);
		if(lab == null)
		{
			return null;
		}

		// load file from assetbundle

		AssetBundle ab = lab.assetBundle;
		lar = new LoadAssetRequest();
		lar.assetBundleRequest = ab.LoadAssetAsync(assetName, type);
		if(lar.assetBundleRequest == null)
		{
			return null;
		}
		return lar;
	}

	////////////////////////////////////////////////////////////////////////

	void registerLoadedAsset(string key, Object asset)
	{
		string lkey = key.ToLower();
		// An existing entry with a live asset is kept along with its pool; otherwise a fresh entry
		// with an empty pool replaces it.
		if(loadedAssets.ContainsKey(lkey) && loadedAssets[lkey].asset != null)
		{
			return;
		}
		LoadedAsset la = new LoadedAsset();
		la.asset = asset;
		loadedAssets[lkey] = la;
	}

	public TClass preLoadAsset<TClass>(string key, LoadAssetMode mode = LoadAssetMode.RESOURCES) where TClass : class 	// generic wraps
	{
		return preLoadAsset(key, typeof(TClass), mode) as TClass;
	}

	/// <summary>
	/// Loads once per lowercased key and returns the cached object on later calls; in BUNDLES mode
	/// the key must be a bundle asset path, in RESOURCES mode a Resources path.
	/// </summary>
	public Object preLoadAsset(string key, System.Type type, LoadAssetMode mode = LoadAssetMode.RESOURCES)
	{
		string path = key;

		// already loaded

		Object asset = getLoadedAsset(key);
		// UnityEngine.Object converts to false for null and for destroyed objects, so a destroyed
		// cached asset is loaded again.
		if(asset)
		{
			return asset;
		}

		// start load

		switch(mode)
		{
		case LoadAssetMode.RESOURCES: asset = Resources.Load(path, type); break;
		case LoadAssetMode.BUNDLES: asset = loadBundleAsset(path, type); break;
		default: break;
		}

		// fin load

		if(asset == null)
		{
			Debug.Log("Resources Load Failed");
			return null;
		}

		// way register asset

		registerLoadedAsset(key, asset);

		return asset;
	}

	/// <summary>
	/// Coroutine form of preLoadAsset; it yields nothing back, so callers read the result with
	/// getLoadedAsset afterwards.
	/// </summary>
	public IEnumerator preLoadAssetAsync(string key, System.Type type, LoadAssetMode mode = LoadAssetMode.RESOURCES)
	{
		string path = key;

		// already loaded

		Object asset = getLoadedAsset(key);
		if(asset)
		{
			yield break;
		}

		// start load

		switch(mode)
		{
		case LoadAssetMode.RESOURCES:
			{
				ResourceRequest rr = Resources.LoadAsync(path, type);
				yield return rr;
				asset = rr.asset;
			}
			break;

		case LoadAssetMode.BUNDLES:
			{
				LoadAssetRequest lar = loadBundleAssetAsync(path, type);
				yield return lar;
				asset = lar.asset;
			}
			break;
		}

		// fin load

		if(asset == null)
		{
			Debug.Log("preLoadAssetAsync Failed");
			yield break;
		}

		// way register asset

		registerLoadedAsset(key, asset);
	}

	////////////////////////////////////////////////////////////////////////
	// common useful wrapper

	public Object getLoadedAsset(string key)
	{
		// Keys are case-insensitive because every store and lookup lowercases them.
		string lkey = key.ToLower();
		if(!loadedAssets.ContainsKey(lkey))
		{
			return null;
		}
		return loadedAssets[lkey].asset;
	}

	public TClass getLoadedAsset<TClass>(string key) where TClass : class		// generic wraps
	{
		string lkey = key.ToLower();
		if(!loadedAssets.ContainsKey(lkey))
		{
			return null;
		}
		return loadedAssets[lkey].asset as TClass;
	}

	ObjectPool getObjectPool(string key)
	{
		string lkey = key.ToLower();
		if(!loadedAssets.ContainsKey(lkey))
		{
			return null;
		}

		return loadedAssets[lkey].objectPool;
	}

	/// <summary>
	/// Tops the pool up with new copies until at least count are free; e.g. count 1 with one free
	/// copy creates nothing.
	/// </summary>
	void poolObjects(string key, int count)
	{
		Object o = getLoadedAsset(key);

		ObjectPool pool = getObjectPool(key);
		while(pool.freeCount < count)
		{
			GameObject g = Object.Instantiate(o) as GameObject;
			// A copy that already carries ObjectPoolable ends the top-up without registering it.
			if(g.GetComponent<ObjectPoolable>() != null)
			{
				return;
			}
			ObjectPoolable p = g.AddComponent<ObjectPoolable>();

			// way add

			pool.register(p);
		}
	}

	/// <summary>
	/// Always loads from Resources, then takes one free copy from the pool after making sure one
	/// exists.
	/// </summary>
	public GameObject Instantiate(string key)
	{
		// load prefab

		preLoadAsset(key, typeof(GameObject), LoadAssetMode.RESOURCES);

		// prepare pool

		poolObjects(key, 1);

		// alloc pooled gameobject

		ObjectPool pool = getObjectPool(key);
		ObjectPoolable item = pool.allocate();

		return item.gameObject;
	}

	/// <summary>
	/// Same as Instantiate(key), then places the allocated copy at the given position and rotation.
	/// </summary>
	public GameObject Instantiate(string key, Vector3 position, Quaternion rotation)
	{
		// load prefab

		preLoadAsset(key, typeof(GameObject), LoadAssetMode.RESOURCES);

		// prepare pool

		poolObjects(key, 1);

		// alloc pooled gameobject

		ObjectPool pool = getObjectPool(key);
		ObjectPoolable item = pool.allocate();
		item.gameObject.transform.position = position;
		item.gameObject.transform.rotation = rotation;

		return item.gameObject;
	}

	/// <summary>
	/// Objects without a pool are destroyed by Unity; pooled ones are returned to their pool
	/// instead.
	/// </summary>
	public void Destroy(GameObject obj, float t = 0.0f)
	{
		ObjectPoolable item = obj.GetComponent<ObjectPoolable>();

		// not pooled object

		if(item == null || item.objectPool == null)			// not pooled object.
		{
			Object.Destroy(obj, t);
			return;
		}

		// pooled object

		if(0.0f < t)
		{
			// A positive delay only marks the item with the time and returns, without freeing it
			// now.
			item.delayFreeGameObject = true;
			item.delayFreeGameObjectTime = t;
		}
		else
		{
			ObjectPool pool = item.objectPool;
			pool.free(item);
		}
	}

	////////////////////////////////////////////////////////////////////////

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		// forced reload (all/none) if scene load

		foreach(LoadedAsset t in loadedAssets.Values) {
			// Clearing cached references makes getLoadedAsset report them as missing, so the next
			// use loads them again.
			t.asset = null;
		}
		foreach(LoadedAssetBundle t in loadedAssetBundles.Values) {
			if(t.assetBundle != null) {
				// Unload(false) releases bundle data but leaves objects already loaded from it
				// alive.
				t.assetBundle.Unload(false);
			}
		}
		if(instance == this)
		{
			instance = null;
		}
	}

	////////////////////////////////////////////////////////////////////////
	// initial entry

	IEnumerator downloadAssetBundles()
	{
		// The base URL depends on the game mode; any mode not tested here uses the last branch.
		if (SceneSystem.GAME_MODE == SceneSystem.GAME_MODE_PRODUCTION)
		{
			assetBundlesFolderUrl = "https://resource.example/" + AssetSystem.getRuntimePlatformFolder() + "/AssetBundles";
		}
		else if (SceneSystem.GAME_MODE == SceneSystem.GAME_MODE_STAGING)
		{
			assetBundlesFolderUrl = "https://staging.resource.example/" + AssetSystem.getRuntimePlatformFolder() + "/AssetBundles";
		}
		else if (SceneSystem.GAME_MODE == SceneSystem.GAME_MODE_REVIEW2)
		{
			assetBundlesFolderUrl = "https://review2.resource.example/" + AssetSystem.getRuntimePlatformFolder() + "/AssetBundles";
		}
		else
		{
			assetBundlesFolderUrl = "https://develop.resource.example/" + AssetSystem.getRuntimePlatformFolder() + "/AssetBundles";
		}

		string ver = SystemInfomation.BundleVesion;
		// The list file path includes the app bundle version, so each build reads its own list.
		assetBundleInfoFile = ver + "/list.txt";

		// wait for init

		yield return null;


		// download from asset bundle url

		UITitleScreen titleScreen = UISystem.instance.panelTitleScreen;
		// Fixed bundles loaded at startup; a font bundle for the saved language is appended below.
		List<string> loadBundleList = new List<string>() {
			"sound/sounddata.unity3d",			// SE&BGM
			"data/localize_dl.unity3d",			// Localize
			"data/license.unity3d",				// 楽曲ライセンス情報
			"titanassault/ui/map01.unity3d",	// map01(World Map) for Android
			"titanassault/effects.unity3d",		// MapParticle
		};
		// Prefabs preloaded from Resources so their first use needs no synchronous load.
		string[] loadResourcesList = {
			"Prefabs/misc/GameObject (marker)",
			"Prefabs/ui/Panel (healthBar)",
			"Prefabs/structures/Models/Obj_Destroyed02",
			"Prefabs/ui/Panel (statusDisplay)",
			"Prefabs/effects/Particle System (light)",
			"Prefabs/misc/GameObject (gold)",
			"Prefabs/misc/GameObject (crystal)",
		};
		
        // Only one font bundle is added; all three Chinese settings share the same bundle.
        if (SystemLanguage.Japanese.ToString() == LocalSaveData.settingsLocalize) {
			// 日本語の場合は追加ダウンロードしてアセットを参照
			loadBundleList.Add ("fonts/jp.unity3d");
        } else if (SystemLanguage.Korean.ToString() == LocalSaveData.settingsLocalize) {
            // 韓国語の場合は追加ダウンロードしてアセットを参照
            loadBundleList.Add ("fonts/ko.unity3d");
        } else if (SystemLanguage.Chinese.ToString() == LocalSaveData.settingsLocalize) {
            // 中国語の場合は追加ダウンロードしてアセットを参照
            loadBundleList.Add ("fonts/zh_cn.unity3d");
        } else if (SystemLanguage.ChineseSimplified.ToString() == LocalSaveData.settingsLocalize) {
            // 中国語の場合は追加ダウンロードしてアセットを参照
            loadBundleList.Add ("fonts/zh_cn.unity3d");
        } else if (SystemLanguage.ChineseTraditional.ToString() == LocalSaveData.settingsLocalize) {
            // 中国語の場合は追加ダウンロードしてアセットを参照
            loadBundleList.Add ("fonts/zh_cn.unity3d");
		}

		// progress ...
		float loadMax = loadBundleList.Count + 2/*list&manifest*/ + loadResourcesList.Length;
		float loadCount = 0;
		titleScreen.setLoadingBarVisible(true);

		// process list json of asset bundles

		yield return StartCoroutine(downloadAssetBundleList());
		++loadCount;
		titleScreen.setLoadingBarFill(loadCount / loadMax);

		// process manifest of all asset bundles

		yield return StartCoroutine(downloadAssetBundleManifest());
		++loadCount;
		titleScreen.setLoadingBarFill(loadCount / loadMax);


		// load resources

		foreach(string path in loadResourcesList)
		{
			yield return StartCoroutine(preLoadAssetAsync(path, typeof(GameObject), LoadAssetMode.RESOURCES));
			++loadCount;
			titleScreen.setLoadingBarFill(loadCount / loadMax);
		}


		// load assets

		foreach(string path in loadBundleList)
		{
			yield return StartCoroutine(downloadAssetBundleAndAllDependencies(path));
			++loadCount;
			titleScreen.setLoadingBarFill(loadCount / loadMax);
		}

		// after load depends

		SoundSystem ss = SceneSystem.WORLD.GetComponent<SoundSystem>();
		LoadAssetRequest soundDataReq = loadBundleAssetAsync("Assets/AssetBundles/Sound/SoundData.asset", typeof(SoundData));
		yield return soundDataReq;
		SoundData soundData = soundDataReq.asset as SoundData;
		ss.setSoundData(soundData);

		LoadAssetRequest localizeReq = loadBundleAssetAsync("Assets/AssetBundles/Data/Localize_DL.txt", typeof(TextAsset));
		yield return localizeReq;
		TextAsset localizeText = localizeReq.asset as TextAsset;
		// Overwrites the built-in localized text with the downloaded text asset.
		Localizable.overwriteLocalizeText(localizeText.text);

		titleScreen.setLoadingBarFillRealtive(1.0f);
		yield return new WaitForSeconds (0.5f);
		titleScreen.setLoadingBarVisible(false);

		// go next step

		SceneSystem.SCENE = SceneSystem.SCENE_INITIAL;
	}

	/// <summary>
	/// Entry point that runs the full startup download sequence as a coroutine on this component.
	/// </summary>
	public void startDownloadAssetBundles()
	{
		StartCoroutine(downloadAssetBundles());
	}
}
