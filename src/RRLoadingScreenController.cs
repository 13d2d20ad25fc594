using UnityEngine;
using System.Collections;

public class RRLoadingScreenController : MonoBehaviour {
    private SpriteText m_titleText;
    private SpriteText m_tipsText;
    private Transform m_logo;
    private static int TOTAL_LOADER = 5;
    private static int TOTAL_TIPS = 12;
    private GameObject loadingPrefab;
    private WWW www;
    private bool isInit = false;
    private void Awake()
    {
        // Keeps the loading screen alive while the next scene loads.
        DontDestroyOnLoad(gameObject);
        int loaderIndex = PlayerPrefsExt.GetInt(CONST.KEY_LOADING_INDEX, 0);
        // Advances the rotation: a stored 4 gives (4 + 1) % 5 = 0, and the default 0 gives 1. The
        // new index is saved only after a prefab has been instantiated.
        loaderIndex = (loaderIndex + 1) % TOTAL_LOADER;

        // If the loader type matches none of these cases, no prefab is created and Initialize
        // never runs.
        switch (CONST.UI_LOADER_TYPE)
        {
            case eUIResourceLoader.ResourcesDirectory:
                CreateFromResources(loaderIndex);
                break;
            case eUIResourceLoader.StreamingDirectory:
                StartCoroutine(CreateFromStreaming(loaderIndex));
                break;
            case eUIResourceLoader.LocalAssetBundleDirectory:
                CreateFromLocalAssetBundle(loaderIndex);
                break;
        }

    }


    private void Start()
    {
    }

    public void OnDestroy()
    {

    }

    void OnScreenResize()
    {
        CONST.RefreshScreenRatio();

        // The streaming coroutine may not have instantiated the prefab yet, hence the null check.
        if (loadingPrefab != null && loadingPrefab.transform != null)
        {
            loadingPrefab.transform.localScale = new Vector3(CONST.WIDTH_RATIO, CONST.HEIGHT_RATIO, 1);
        }
    }

    protected void CreateFromResources(int index)
    {
        // The path is the base path, then LOADING_SCREEN_, the index, an underscore, the
        // resolution text and the language suffix.
        string uiResourcePath = CONST.UI_PREFAB_BASE_RESOURCES_PATH
                                 + "LOADING_SCREEN_"
                                 + index + "_"
                                 + CONST.GetResolutionText(UIType.UIInvalid)
                                 + GAME_SETTINGS.PrefabLanguageSuffix;

        loadingPrefab = Instantiate(Resources.Load(uiResourcePath)) as GameObject;
        loadingPrefab.transform.parent = this.transform;
        m_titleText = loadingPrefab.transform.FindChild("UIDecorationLayer/UITopBar/UITitle").gameObject.GetComponent<SpriteText>();
        m_tipsText = loadingPrefab.transform.FindChild("UIDecorationLayer/UIBotBar/UITipsVALUE").gameObject.GetComponent<SpriteText>();
        m_logo = loadingPrefab.transform.FindChild("UILogo");

        PlayerPrefsExt.SetInt(CONST.KEY_LOADING_INDEX, index);

        loadingPrefab.transform.localScale = new Vector3(CONST.WIDTH_RATIO, CONST.HEIGHT_RATIO, 1);

        Initialize();
    }

    protected void CreateFromLocalAssetBundle(int index)
    {
        string uiResourcePath = CONST.UI_PREFAB_BASE_LOCAL_PATH
                                + "LOADING_SCREEN_" + index
                                + "_" + CONST.GetResolutionText(UIType.UIInvalid)
                                + GAME_SETTINGS.PrefabLanguageSuffix;

        string uiResourceFilePath = uiResourcePath + ".unity3d";

        AssetBundle assetBundle = AssetBundle.LoadFromFile(uiResourceFilePath);
        loadingPrefab = Instantiate(assetBundle.mainAsset) as GameObject;
        // Passing false frees the bundle's data but keeps the instance just created from it.
        assetBundle.Unload(false);
        loadingPrefab.transform.parent = this.transform;
        m_titleText = loadingPrefab.transform.FindChild("UIDecorationLayer/UITopBar/UITitle").gameObject.GetComponent<SpriteText>();
        m_tipsText = loadingPrefab.transform.FindChild("UIDecorationLayer/UIBotBar/UITipsVALUE").gameObject.GetComponent<SpriteText>();
        m_logo = loadingPrefab.transform.FindChild("UILogo");

        PlayerPrefsExt.SetInt(CONST.KEY_LOADING_INDEX, index);

        loadingPrefab.transform.localScale = new Vector3(CONST.WIDTH_RATIO, CONST.HEIGHT_RATIO, 1);

        Initialize();
    }

    protected IEnumerator CreateFromStreaming(int index)
    {
        string uiResourcePath = CONST.UI_PREFAB_BASE_STREAMING_PATH
                                + "LOADING_SCREEN_" + index + "_"
                                + CONST.GetResolutionText(UIType.UIInvalid)
                                + GAME_SETTINGS.PrefabLanguageSuffix;

        string uiResourceFilePath = uiResourcePath + ".unity3d";

        www = new WWW(uiResourceFilePath);
        // Execution resumes here only once the download has completed.
        yield return www;
        loadingPrefab = Instantiate(www.assetBundle.mainAsset) as GameObject;
        loadingPrefab.transform.parent = this.transform;

        www.assetBundle.Unload(false);
        www.Dispose();
        www = null;

        m_titleText = loadingPrefab.transform.FindChild("UIDecorationLayer/UITopBar/UITitle").gameObject.GetComponent<SpriteText>();
        m_tipsText = loadingPrefab.transform.FindChild("UIDecorationLayer/UIBotBar/UITipsVALUE").gameObject.GetComponent<SpriteText>();
        m_logo = loadingPrefab.transform.FindChild("UILogo");

        PlayerPrefsExt.SetInt(CONST.KEY_LOADING_INDEX, index);

        loadingPrefab.transform.localScale = new Vector3(CONST.WIDTH_RATIO, CONST.HEIGHT_RATIO, 1);

        Initialize();
    }

    public void Initialize()
    {
        // Initialize is public, so repeated calls after the first do nothing.
        if (isInit)
        {
            return;
        }

        //Get A RANDOM TIPS
        Random.seed = Time.frameCount;
        // The upper bound is exclusive, so keys run from tips_text0 to tips_text11.
        int index = Random.Range(0, TOTAL_TIPS);
        m_tipsText.Text = Language.Get("tips_text" + index).ToUpper();
        m_titleText.Text = Language.Get("loading_loading").ToUpper();

        // The logo is hidden whenever the mediation controller reports that it is implemented.
        if(m_logo != null && RRMediation.RRMediationController.INSTANCE.IsImplemented())
        {
            m_logo.gameObject.SetActive(false);
        }

        isInit = true;

        // Requires a scene object named LOADER_CAM with a Camera component.
        var loader_cam = GameObject.Find("LOADER_CAM").GetComponent<Camera>();

        foreach (var s in loadingPrefab.GetComponentsInChildren<PackedSprite>())
        {
            s.RenderCamera = loader_cam;

        }

        // Cameras with higher depth render later, so 99 draws the loading screen over cameras with
        // lower depth.
        loader_cam.depth = 99;
    }
}
