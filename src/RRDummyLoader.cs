/*
 * Loads the scene name saved under CONST.KEY_CURRENT_SCENE, or CONST.MAIN_MENU if none is saved,
 * after collecting garbage and unloading unused assets.
 */
using UnityEngine;
using System.Collections;

public class RRDummyLoader : MonoBehaviour
{
    /// <summary>
    /// Keeps Update from starting the load twice.
    /// </summary>
    bool isLoading = false;

	// Use this for initialization
	void Start()
    {
        
    }
	
	// Update is called once per frame
	void Update()
    {
        if(!isLoading)
        {
            isLoading = true;
            string currentScene = PlayerPrefs.GetString(CONST.KEY_CURRENT_SCENE, CONST.MAIN_MENU);
            StartCoroutine(LoadLevelByName(currentScene));
        }
    }


    public IEnumerator LoadLevelByName(string levelName)
    {
        System.GC.Collect();

        yield return Resources.UnloadUnusedAssets();
        Application.LoadLevel(levelName);
    }
}
