/*
 * Starts a scene change as a coroutine. It adds the track quality suffix to track and tutorial
 * scene names, records the previous and current scene names in PlayerPrefs, and frees unused
 * assets. It then instantiates a loader prefab from one of three sources chosen by
 * CONST.UI_LOADER_TYPE. Each loader path ends in Initialize, which loads the dummy scene and
 * clears the static loading guard so the next request can start.
 */
using UnityEngine;
using System.Collections;

public class LevelLoading : MonoBehaviour 
{
	/// <summary>
	/// Static, so it is shared by every LevelLoading instance; it holds the final scene name,
	/// including any quality suffix.
	/// </summary>
	private static string m_levelName = string.Empty;
	/// <summary>
	/// Static guard set when a load begins and cleared only in Initialize; a call made while it is
	/// true only prints a message and yields.
	/// </summary>
	private static bool isLoading;
		
	public static LevelLoading INSTANCE;		
	private WWW www;
	
	private void Awake()
	{
		INSTANCE = this;
	}
	
	public IEnumerator LoadLevelByName(string levelName)
	{
		// Reset on every call so that Initialize can run again for this request.
		isInit = false;
		if(!isLoading)
		{
			isLoading = true;
					
			if(levelName.Contains("track_") || levelName.Contains("tutorial"))
			{
				// Only names containing "track_" or "tutorial" get the suffix, so the scene name
				// saved below already includes it.
				levelName += QUALITY_SPECS.GetTrackQualitySuffix();
			}
			
			m_levelName = levelName;
			
			GameManager.Instance.GamePrevState = GameManager.Instance.GameState;
			
			// Save prev level
			PlayerPrefs.SetString(CONST.KEY_PREV_SCENE, Application.loadedLevelName);
			
			System.GC.Collect();
		    // Yielding the unload operation makes the coroutine wait until unused assets are
		    // released before it creates the loader.
		    yield return Resources.UnloadUnusedAssets();

			// Save current level
			PlayerPrefs.SetString(CONST.KEY_CURRENT_SCENE, m_levelName);
			
			switch(CONST.UI_LOADER_TYPE)
			{
				case eUIResourceLoader.ResourcesDirectory : CreateLoaderFromResources(); break;
				// The streaming path is asynchronous, so Initialize runs only after the download
				// coroutine finishes; the other two paths run it immediately.
				case eUIResourceLoader.StreamingDirectory : StartCoroutine(CreateLoaderFromStreaming()); break;
				case eUIResourceLoader.LocalAssetBundleDirectory : CreateLoaderFromLocalAssetBundle(); break;
			}
		}
		else
		{
			print("Critical Loading Bug!!!");
			yield return 0;
		}
	}
	
	private void CreateLoaderFromResources()
	{
		string assetPath = CONST.UI_PREFAB_BASE_RESOURCES_PATH + "LOADER_" + CONST.GetResolutionText(UIType.UIInvalid) + GAME_SETTINGS.PrefabLanguageSuffix;
		Instantiate(Resources.Load(assetPath));	
		// Initialize right now, because there won't be any UI loading
		Initialize();
	}
	
	private void CreateLoaderFromLocalAssetBundle()
	{
		string assetPath = CONST.UI_PREFAB_BASE_LOCAL_PATH + "LOADER_" + CONST.GetResolutionText(UIType.UIInvalid) + GAME_SETTINGS.PrefabLanguageSuffix;
        string bundlePath = assetPath + ".unity3d";
		AssetBundle bundle = AssetBundle.LoadFromFile(bundlePath);
        Instantiate(bundle.mainAsset);
        bundle.Unload(false);
		// Initialize right now, because there won't be any UI loading
		Initialize();
	}
	
	private IEnumerator CreateLoaderFromStreaming()
	{
		string assetPath = CONST.UI_PREFAB_BASE_STREAMING_PATH + "LOADER_" + CONST.GetResolutionText(UIType.UIInvalid) + GAME_SETTINGS.PrefabLanguageSuffix;
		string file = assetPath + ".unity3d";
		www = new WWW(file);
		yield return www;
		Instantiate(www.assetBundle.mainAsset);
		www.assetBundle.Unload(false);
		www.Dispose();
		www = null;
		// Initialize right now, because there won't be any UI loading
		Initialize();
	}
	
	private bool isInit = false;
	private void Initialize()
	{	
		if (isInit)
			return;
		// isInit keeps the dummy scene from being loaded twice for one request.
		Application.LoadLevel(CONST.DUMMY_SCENE);
		isInit = true;
		isLoading = false;
	}

    private void OnApplicationPause(bool pause)
    {
        if(pause)
        {
            PlayerPrefsExt.Save();
        }
    }
}
