/*
 * Provides an immediate-mode debug panel for a race: buttons to quick-load any track with the
 * current quality suffix, re-apply texture quality per device class, force a finish or win, and
 * nudge the camera near clip plane. It can also list and toggle renderers grouped by shared
 * material, and pause and step through the player's recording snapshots. Each window method draws
 * its contents from top to bottom, advancing a local y offset per control, and acts on the frame a
 * button is clicked. Start destroys the component on its first frame, and Update and OnGUI draw
 * nothing, so this class opens no window by itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class DEBUG_MENU : MonoBehaviour
{
    /// <summary>
    /// Window rectangles are x, y, width, height in screen pixels; the quality and material windows
    /// share the same position.
    /// </summary>
    Rect m_mainmenuWindow = new Rect(10, 60, 160, 400);
    Rect m_runningWindow = new Rect(10, 110, 160, 150);
    Rect m_qualityWindow = new Rect(210, 10, 160, 200);
    Rect m_materialWindow = new Rect(210, 10, 160, 600);
    Rect m_recordingWindow = new Rect(400,0,200,100);
    bool m_isActive = false;

    CHEATS m_cheats;

    /// <summary>
    /// Snapshot count captured when the recording was paused; it is the upper bound for stepping
    /// forward with &gt;&gt;.
    /// </summary>
    int snapsAtPause = 0;
    /// <summary>
    /// Orders GameObjects by name ignoring case; both arguments must be GameObjects, since any
    /// other object becomes null after the cast and the name lookup throws.
    /// </summary>
    public class GameObjectSorter : IComparer 
    {
            
        int IComparer.Compare( System.Object x, System.Object y)  
        {
            return new CaseInsensitiveComparer().Compare((x as GameObject).name, (y as GameObject).name);
        }
    }

    float debugTimer;
	protected void Start () 
    {
            Debug.Log("Removing debug menu from release build...");
            // Passing this destroys only this component; the GameObject and its other components
            // stay.
            DestroyObject(this);
	}
	
	protected void Update () 
    {
	}

	protected void OnGUI()
	{
	}

	private void ShowMainMenuUI(int winID) 
    {
            float y = 0;
		    if (GUI.Button(new Rect(5, y, 150, 25), "Validate Textures" ))
            {
                TRACKS_QUALITY.ValidateTextureExistance();            
            }
            // Small gap below the validate button; each loop pass then adds 25 before drawing, so
            // the track buttons stack one row apart.
            y += 5;
            // One button per track value from 0 up to but not including eTrack.MAX, so the enum
            // values must be consecutive from zero.
            for (int i=0;i<(int)eTrack.MAX;i++)
            {
                y += 25;
                eTrack track = (eTrack)i;
                if (GUI.Button(new Rect(5, y, 150, 25), "quickload " + track))
                {
                    string scene = TRACKS.GetSceneNameFromTrack(track);
                    // The game state is set from the plain scene name before loading, while the
                    // scene actually loaded carries the device quality suffix.
                    GameManager.Instance.GameState = GameManager.GetLevelState(scene);
                    Application.LoadLevel(scene + QUALITY_SPECS.GetTrackQualitySuffix());
                }
            }
	}

    private void ShowTextureQualityUI(int winID)
    {
            float y = 15;
            // Walks every device class from AndroidSlowDevice to HighEndDevice inclusive by
            // incrementing the enum, which relies on those values being consecutive.
            for (eDeviceClassDMO dmo = eDeviceClassDMO.AndroidSlowDevice;dmo <= eDeviceClassDMO.HighEndDevice; ++dmo)
            {
                y += 25;
                if(GUI.Button(new Rect(5,y,150,25), dmo.ToString()))
                {
                    int iTrack = TRACKS.GetCurrentNumberInTrackName();
                    GameObject rootEnv = GameObject.Find("rootenv");
                    if(!rootEnv)
                    {
                        Debug.LogError("Cannot find rootenv in this level!");
                    }
                    // The current track number is reduced by one before being passed, so number 3
                    // becomes index 2.
                    TRACKS_QUALITY.ApplyTrackQuality(dmo,ref rootEnv, iTrack-1);
                }
            }
        
    }

    void GameRunningGUI(int winID)
    {
            float y = 20;
		    if (GUI.Button(new Rect(5,y,150,25), "Force finish"))
                GameController.GetInstance().GetPlayer().OnFinishRace();
            y+=25;
            if (GUI.Button(new Rect(5, y, 150, 25), "Force win"))
            {
                // Cheat flags are set before finishing so the handling inside OnFinishRace already
                // sees them.
                CHEATS.s_superPoints = true;
                CHEATS.s_easyAchievements = true;
                GameController.GetInstance().GetPlayer().OnFinishRace();
            }
            y += 25;
            if (GUI.Button(new Rect(5, y, 150, 25), "Stop timer")) {
                Timer timer = FindObjectOfType(typeof(Timer)) as Timer;
                if(timer != null) 	timer.stopTime();
            }
            y += 25;
            // The label shows the current near plane with two decimals; each click moves it by
            // 0.1.
            if (GUI.Button(new Rect(5, y, 150, 25), "Near+ " + string.Format("{0:F2}",Camera.main.nearClipPlane)))
                Camera.main.nearClipPlane+=0.1f;
            y += 25;
			if (GUI.Button(new Rect(5, y, 150, 25), "Near- " + string.Format("{0:F2}", Camera.main.nearClipPlane)))
				Camera.main.nearClipPlane-=0.1f;
    }

    private int skipIndex = 0;
    private List<Renderer> m_arRenderers = new List<Renderer>();

    /// <summary>
    /// Rebuilds the list from every active Renderer, dropping ones without a shared material and
    /// duplicates, and scrolls back to the top.
    /// </summary>
    private void RefreshMaterialList()
    {
        m_arRenderers.Clear();
        skipIndex = 0;
        Object[] arRenderObjects = Object.FindObjectsOfType(typeof(Renderer));
        
        foreach (Renderer r in arRenderObjects)
        {
            if (r == null || !r.sharedMaterial || m_arRenderers.Contains(r))
                continue;
            m_arRenderers.Add(r);
        }
        // Sorting by material name puts renderers that share a material next to each other, which
        // ShowMaterialUI needs to draw one button per material run.
        m_arRenderers.Sort(CompareSharedMaterials);
    }

    private void ShowMaterialUI(int winID)
    {

        float y = 15;
        if (GUI.Button(new Rect(5, y, 150, 25), "UP"))
        {
            // UP and DOWN move the scroll position by one entry, kept between 0 and the list
            // count.
            skipIndex = Mathf.Max(skipIndex - 1, 0);
        }
        y += 25;
        if (GUI.Button(new Rect(5, y, 150, 25), "DOWN"))
        {
            skipIndex = Mathf.Min(skipIndex + 1, m_arRenderers.Count);
        }
        y += 25;
        if (GUI.Button(new Rect(5, y, 150, 25), "REFRESH"))
        {
            RefreshMaterialList();
        }
        y += 10;
        int iCurIdx = 0;
        string strPrevName = string.Empty;
        foreach (Renderer r in m_arRenderers)
        {
            ++iCurIdx;
            // Entries before the scroll position are skipped, as are renderers destroyed or whose
            // material is gone since the last refresh.
            if (iCurIdx <= skipIndex || !r || !r.sharedMaterial)
                continue;

            // Red marks a disabled renderer's group.
            GUI.contentColor = (r.enabled ? Color.white : Color.red);
            // Only the first renderer of each run of equal material names gets a button, because
            // the list is sorted by that name.
            if (r.sharedMaterial.name != strPrevName)
            {
                y += 25;
                if (GUI.Button(new Rect(5, y, 150, 25), r.sharedMaterial.name))
                {
                    // The new state is the opposite of the clicked entry's state and goes to every
                    // renderer with that material name, so a mixed group becomes uniform: first
                    // disabled and the rest enabled means all end up enabled.
                    bool bEnabled = r.enabled;
                    foreach (Renderer r2 in m_arRenderers)
                    {
                        if (r2 && r2.sharedMaterial && r2.sharedMaterial.name == r.sharedMaterial.name)
                        {
                            r2.enabled = !bEnabled;
                        }
                    }
                    y += 25;
                }
                strPrevName = r.sharedMaterial.name;
            }
        }
    }

    /// <summary>
    /// Both renderers must have a shared material, which RefreshMaterialList ensures at sort time.
    /// </summary>
    private static int CompareSharedMaterials(Renderer x, Renderer y)
    {
        return x.sharedMaterial.name.CompareTo(y.sharedMaterial.name);
    }

    /// <summary>
    /// Time scale used when resuming from pause, and the divisor for the record time while paused.
    /// </summary>
    float resumeTimeScale = Timer.RACE_TIME_SCALE;

    void ShowRecordingInfo(int winID)
    {

        float y = 15;

        GUI.Label(new Rect(5, y, 150, 30), "Recording: " + GameController.GetInstance().GetPlayer().recRef.CurrentReplay.m_nbSnaps + "/" + Recorder.MAXSNAP);
        y += 15;

        // Record time is divided by the current time scale, or by resumeTimeScale while paused so it
        // never divides by zero; 10 seconds recorded at time scale 2 shows as 5.
        GUI.Label(new Rect(5, y, 150, 30), "Record Time: " + GameUtil.getFormattedTime(GameController.GetInstance().GetPlayer().recRef.TotalRecordTime / (Time.timeScale == 0 ? resumeTimeScale : Time.timeScale), false));
        // The score is read only when at least one snapshot exists.
        if (GameController.GetInstance().GetPlayer().recRef.CurrentReplay.m_nbSnaps > 0)
        {
            y += 15;
            GUI.Label(new Rect(5, y, 150, 30), "Record Score: " + GameController.GetInstance().GetPlayer().recRef.GetLastPlaybackSnapshot().score);
        }
        y += 15;

        // While paused, the snapshot count acts as a playhead: << and >> move it, and on every GUI
        // call the snapshot before it is applied and the camera is forced to follow. <<, the
        // play/pause button and >> share one row at x 5, 40 and 75.
        if (GameController.GetInstance().GetPlayer().recRef.State == eRecorderState.state_paused)
        {
            if (GUI.Button(new Rect(5, y, 30, 20), "<<"))
            {
                int val = GameController.GetInstance().GetPlayer().recRef.CurrentReplay.m_nbSnaps;
                // Floors at zero.
                GameController.GetInstance().GetPlayer().recRef.CurrentReplay.m_nbSnaps = ((val - 1) < 0 ? 0 : val - 1);
            }
            else if (GUI.Button(new Rect(75, y, 30, 20), ">>"))
            {
                int val = GameController.GetInstance().GetPlayer().recRef.CurrentReplay.m_nbSnaps;
                // Capped at the count captured on pause; paused at 40, a click from 39 gives 40
                // and further clicks stay at 40.
                GameController.GetInstance().GetPlayer().recRef.CurrentReplay.m_nbSnaps = ((val + 1) >= snapsAtPause ? snapsAtPause : val + 1);
            }

            // m_nbSnaps is a count, so the applied snapshot index is one less; a count of 40
            // applies snapshot 39.
            GameController.GetInstance().GetPlayer().recRef.ApplySnap(GameController.GetInstance().GetPlayer().recRef.CurrentReplay.m_nbSnaps - 1);
            Camera.main.GetComponent<CameraFollow>().ForceUpdate();
        }
        if (Time.timeScale == 0)
        {
            if (GUI.Button(new Rect(40, y, 30, 20), ">"))
            {
                // Resuming sets the time scale to resumeTimeScale rather than 1, then restarts
                // recording.
                Time.timeScale = resumeTimeScale;
                GameController.GetInstance().GetPlayer().recRef.resumeRecording();
            }
        }
        else
        {
            if (GUI.Button(new Rect(40, y, 30, 20), "||"))
            {
                Time.timeScale = 0;
                GameController.GetInstance().GetPlayer().recRef.pause();
                // Remembers how many snapshots existed at the pause, to bound forward stepping.
                snapsAtPause = GameController.GetInstance().GetPlayer().recRef.CurrentReplay.m_nbSnaps;
            }
        }
    }
}
