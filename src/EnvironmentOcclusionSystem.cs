/*
 * Shows only the track sections around the player's car and switches the rest off, checking every
 * twentieth frame, and in tournaments also keeps colliders on around the rival car. At start the
 * environment is walked once to build a list of EnvironmentSection entries, each holding a
 * section's visual children, its ground and wall colliders and its reference points. Each frame
 * every section steps its fade by turning a share of its children on or off. On checked frames a
 * downward raycast under each car finds the section it stands on; the player's section picks which
 * sections are shown, and the rival's marks which colliders must stay on.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One track section: its visual root, its two mesh colliders and its reference points. The visible
/// flag is the target state, and the private percent is how far the children have caught up with
/// it.
/// </summary>
public class EnvironmentSection
{
    public List<Vector3>    centerPositions         = new List<Vector3>();
    public GameObject       section;
    public MeshCollider     groundCol;
    public MeshCollider     wallCol;
    public bool             isVisible               = true;
    public float            currentDistance;

    const float             m_visibleChildrenPercentPerFrame = .2f;
    float                   m_visibleChildrenPercent;

    public void Update()
    {
        // The cast truncates, so with 10 children and a percent of 0.45 this counts 4 children as
        // shown; a section with no children counts 0 and matches both checks below, so it never
        // changes.
        int nVisibleChildrenCount = (int) (m_visibleChildrenPercent * section.transform.childCount);

        // Fading in adds 0.2 per frame and turns on the first percent times childCount children in
        // order: with 10 children, the first frame turns on children 0 and 1, and all 10 are on
        // after five frames.
        if(isVisible && nVisibleChildrenCount != section.transform.childCount)
        {
            m_visibleChildrenPercent = Mathf.Clamp01(m_visibleChildrenPercent + m_visibleChildrenPercentPerFrame);

            for(int i = 0; i < m_visibleChildrenPercent * section.transform.childCount; i++)
            {
                Transform pChild = section.transform.GetChild(i);

                if( pChild.gameObject.activeSelf != isVisible )
                    pChild.gameObject.SetActive( isVisible );
            }
        }
        else if(!isVisible && nVisibleChildrenCount > 0)
        {
            // Fading out turns children off from index 0 upward: with 10 children, a percent that
            // drops from 1 to 0.8 turns off children 0 and 1.
            m_visibleChildrenPercent = Mathf.Clamp01(m_visibleChildrenPercent - m_visibleChildrenPercentPerFrame);

            for (int i = 0; i < section.transform.childCount - m_visibleChildrenPercent * section.transform.childCount; i++)
            {
                Transform pChild = section.transform.GetChild(i);

                if (pChild.gameObject.activeSelf != isVisible)
                    pChild.gameObject.SetActive(isVisible);
            }
        }
    }

    /// <summary>
    /// Without force only the target flag changes and Update does the fade over the next frames.
    /// With force every child is switched at once and the percent is set to match, so Update then
    /// finds nothing left to do.
    /// </summary>
    public void SetVisible(bool isVisible, bool force)
    {
        this.isVisible = isVisible;

        if(force)
        {
            for (int i = 0; i < section.transform.childCount; i++)
            {
                section.transform.GetChild(i).gameObject.SetActive(isVisible);
            }

            m_visibleChildrenPercent = isVisible ? 1f : 0f;
        }
    }

    /// <summary>
    /// Turns whole collider objects on or off, so a car over a section whose colliders are off has
    /// nothing there to hit.
    /// </summary>
    public void SetCollidersActive(bool isActive)
    {
        groundCol.gameObject.SetActive(isActive);
        wallCol.gameObject.SetActive(isActive);
    }
}

public class EnvironmentOcclusionSystem : MonoBehaviour
{
    public const string     ENVIRONMENT_NAME                = "environment";
    /// <summary>
    /// Names are built from 1-based numbers: section 3 is "section_03", and its colliders are
    /// "ground_0003_col" and "wall_0003_col".
    /// </summary>
    public const string     SECTION_NAME                    = "section_{0:D2}";
    public const string     SECTIONMARKER_NAME              = "_marker_{0:D2}";
    public const string     SECTIONGROUND_NAME              = "ground_{0:D4}_col";
    public const string     SECTIONWALL_NAME                = "wall_{0:D4}_col";
    /// <summary>
    /// Number of sections on each side of the chosen one that stay shown, and that keep their
    /// colliders on around the rival.
    /// </summary>
    const int               ACTIVE_NEIGHBOURS_SECTIONS      = 1;
    const int               ACTIVE_NEIGHBOURS_COLLISIONS    = 1;

    const int               FRAME_SKIP = 20;

    private carBase                 m_refObject;
    private carBase                 m_refObjectCol;
    private GameObject              m_environment;
    private List<EnvironmentSection> m_sections;
    private int                     m_curVisibleSection         = -1;
    private int                     m_lastColSection         = -1;
    private int                     m_curFrameSkip;
    private bool                    m_isInit;

    /// <summary>
    /// Indexed by the integer value of the current game state; only the states marked true run the
    /// position-based occlusion in Update.
    /// </summary>
    static bool[] m_arIsAutoOccludedGameState =
        new bool[] {
        false,      // GameIntro,
        false,      // GameIntroFade, 
        false,      // GameCountDownFade,
        false,      // GameCountDownStart,
        true,       // GameCountDown,
        true,       // GameRunning,
        true,       // GamePaused,
        true,       // GameFinished,
        true,       // GameEnding,
        true,       // GameReplay,
        true,       // (no state),
    };

    #region PUBLIC INTERFACE
    /// <summary>
    /// ParseEnvironment runs first, so the sections exist before any car lookup. If the player car,
    /// or the rival car in a tournament, is missing, the component removes itself.
    /// </summary>
    public void Initialize()
    {
        m_sections = new List<EnvironmentSection>();
        m_isInit = ParseEnvironment();

        GameObject playerObject = GameObject.Find(CAR_SPECS.CARNAME_PLAYER);
        m_refObject = playerObject != null ? playerObject.GetComponent<carBase>() : null;

        if( m_refObject == null)
        {
            Debug.LogError(string.Format("Cannot find object named [{0}] in the scene!", CAR_SPECS.CARNAME_PLAYER), gameObject);
            Destroy(this);
            return;
        }
        
        if( GameManager.Instance.PlayMode == ePlayMode.playmode_tournament)
        {
            GameObject aiObject = GameObject.Find(CAR_SPECS.CARNAME_AI);
            m_refObjectCol = aiObject != null ? aiObject.GetComponent<carBase>() : null;

            if( m_refObjectCol == null)
            {
                Debug.LogError(string.Format("Cannot find object named [{0}] in the scene!", CAR_SPECS.CARNAME_AI), gameObject);
                Destroy(this);
                return;
            }
        }
    }

    public EnvironmentSection GetSection(int sectionIdx)
    {
        return m_sections[sectionIdx];
    }

    /// <summary>
    /// When the suspension quality isn't none and a wheel is on the ground, the number in the last
    /// ground collider the car touched is used and no raycast is needed; any other case falls back
    /// to the raycast.
    /// </summary>
    public int GetSectionUnder(carBase car)
    {
        // get the section from the ground col id if it exists
        if (QUALITY_SPECS.GetSuspensionQuality(car.GetDriver()) != QUALITY_SPECS.eSuspensionQualityType.none &&
            car.HasWheelOnGround() &&
            car.lastCollider &&
            car.lastCollider.gameObject.name.StartsWith("ground_") )
        {
            // The result is the 1-based number from the collider name, such as 3 for
            // "ground_0003_col", not an index into the section list.
            return GameUtil.GetNumberBetweenCharacters(car.lastCollider.gameObject.name, '_', '_');
        }

        // else raycast for it, return -1 if not found
        return GetSectionUnder(car.gameObject);
    }

    /// <summary>
    /// Casts 100 units straight down from 5 units above the object, against layer 10 only. It
    /// returns -1 before a successful parse, on no hit, or when the hit object isn't named
    /// "ground_".
    /// </summary>
    public int GetSectionUnder(GameObject refObject)
    {
        RaycastHit hit;

        if( m_isInit &&
            Physics.Raycast(refObject.transform.position + Vector3.up * 5.0f, Vector3.down, out hit, 100.0f, 1 << 10) )
        {
            if( hit.collider.gameObject.name.StartsWith("ground_"))
            {
                return GameUtil.GetNumberBetweenCharacters(hit.collider.gameObject.name, '_', '_');
            }
        }

        return -1;
    }

    /// <summary>
    /// Forces every section fully shown at once, skipping the fade, and turns all colliders on.
    /// </summary>
    public void SetAllSectionsActive()
    {
        for (int i = 0; i < m_sections.Count; i++)
        { 
            m_sections[i].SetVisible(true, true);
            m_sections[i].SetCollidersActive(true);
        }
    }

    public int GetCurrentSection()
    {
        return m_curVisibleSection;
    }

    /// <summary>
    /// Shows the sections within one place of the given index and hides the rest, but the
    /// visibility flags change only when the index differs from the last call; colliders are set on
    /// every call. Example with 10 sections: index 4 shows 3, 4 and 5.
    /// </summary>
    public void SetSectionVisible(int nSectionIndex, bool force)
    {
        if (nSectionIndex < 0)
            return;

        // set whether this section is visible or not
        for(int i = 0; i < m_sections.Count; i++)
        {
            // A negative index returns before this point, and an index beyond the list just leaves
            // every section hidden.
            bool isVisible = Mathf.Abs(nSectionIndex - i) <= ACTIVE_NEIGHBOURS_SECTIONS;

            if(m_curVisibleSection != nSectionIndex)
                m_sections[i].SetVisible(isVisible, force);

            // Sections that are shown always get their colliders. In a tournament, a hidden
            // section within one place of the rival's last section keeps its colliders, so the
            // rival never drives off into a hole.
            if (isVisible)
                m_sections[i].SetCollidersActive(true);
            else if ( GameManager.Instance.PlayMode != ePlayMode.playmode_tournament || Mathf.Abs(i - m_lastColSection) > ACTIVE_NEIGHBOURS_COLLISIONS)
                m_sections[i].SetCollidersActive(false);
        }

        // Section 0 keeps its colliders in every game state ordered before GamePaused.
        if (GameController.GetInstance() != null && GameController.GetInstance().GameCurrentState < GameState.GamePaused && m_sections.Count > 0)
            m_sections[0].SetCollidersActive(true);

        m_curVisibleSection = nSectionIndex;
    }

    /// <summary>
    /// Only turns colliders on, for the given section and its neighbours, with indices clamped to
    /// the list. Turning them off again is left to SetSectionVisible.
    /// </summary>
    public void SetSectionCollisionActive(int nSectionIndex)
    {
        for (int i = -ACTIVE_NEIGHBOURS_COLLISIONS; i <= ACTIVE_NEIGHBOURS_COLLISIONS; i++)
        {
            if( nSectionIndex + i >= 0 && nSectionIndex + i < m_sections.Count )
                m_sections[nSectionIndex + i].SetCollidersActive(true);
        }
    }

    #endregion

    #region UPDATES
    /// <summary>
    /// Fades move every frame so they stay smooth, but the raycasts and visibility choices run only
    /// once every FRAME_SKIP frames.
    /// </summary>
    void Update()
    {
        // early return if not init yet
        if (!m_isInit || GameController.GetInstance() == null)
            return;

        // update each section for fade in/out visibility
        foreach ( EnvironmentSection section in m_sections)
            section.Update();

        // frame skip
        if( (++m_curFrameSkip % FRAME_SKIP) != 0 )
            return;

        // update the occlusion based on the player position
        if( m_arIsAutoOccludedGameState[(int) GameController.GetInstance().GameCurrentState] )
        {
            // Subtracting one converts the 1-based number from the collider name into a 0-based
            // list index: ground_0005_col gives index 4. A miss returns -1 and so becomes -2,
            // which SetSectionVisible rejects as negative.
            int nCurSection = GetSectionUnder(m_refObject) - 1;

            if (nCurSection != -1)
                SetSectionVisible(nCurSection, false);

            if (m_refObjectCol != null)
            {
                // The rival's section is found the same way, and the index is kept so that
                // SetSectionVisible leaves its colliders on.
                nCurSection = GetSectionUnder(m_refObjectCol) - 1;

                if (nCurSection >= 0)
                {
                    SetSectionCollisionActive(nCurSection);
                    m_lastColSection = nCurSection;
                }
            }
        }
    }

    /// <summary>
    /// The component has to sit on the object named "environment". Sections are read in order from
    /// section_01 until the first missing number, so a gap in the numbering ends the list there.
    /// </summary>
    bool ParseEnvironment()
    {
        if (gameObject.name == ENVIRONMENT_NAME)
        {
            m_environment = gameObject;
        }
        else
        {
            Debug.LogError(string.Format("Cannot find [{0}] in attached game object named [{1}]", ENVIRONMENT_NAME, gameObject.name), gameObject);
            Destroy(this);
            return false;
        }

        int iSectionIdx = 0;
        Transform section = null;

        do
        {
            section = m_environment.transform.FindChild(string.Format(SECTION_NAME, iSectionIdx + 1));

            if (section != null)
            {
                EnvironmentSection newSection = new EnvironmentSection();
                newSection.section = section.gameObject;

                // GameObject.Find searches the whole scene and only returns active objects, so
                // both collider objects must be active when parsing runs.
                if (GameObject.Find(string.Format(SECTIONGROUND_NAME, iSectionIdx + 1)) != null)
                {
                    newSection.groundCol = GameObject.Find(string.Format(SECTIONGROUND_NAME, iSectionIdx + 1)).GetComponent<MeshCollider>();
                }
                else
                {
                    Debug.LogWarning("Cannot find " + string.Format(SECTIONGROUND_NAME, iSectionIdx + 1));
                    Destroy(this);
                    return false;
                }

                if (GameObject.Find(string.Format(SECTIONWALL_NAME, iSectionIdx + 1)) != null)
                {
                    newSection.wallCol = GameObject.Find(string.Format(SECTIONWALL_NAME, iSectionIdx + 1)).GetComponent<MeshCollider>();
                }
                else
                { 
                    Debug.LogWarning("Cannot find " + string.Format(SECTIONWALL_NAME, iSectionIdx + 1));
                    Destroy(this);
                    return false;
                }

                // the first position for each sections will bethe center of each sections mesh renderer's bounds
                newSection.centerPositions.Add(GameUtil.GetGameObjectCenterPosition(section.gameObject));

                m_sections.Add(newSection);
            }

            iSectionIdx++;
        } while (section != null);

        // With no sections, Update would have no work, so the component removes itself and parsing
        // reports failure.
        if (m_sections.Count == 0)
        {
            Debug.LogWarning("Environment has no sections to occlude!", gameObject);
            Destroy(this);
            return false;
        }

        // parse markers for each sections (if defined)
        foreach (EnvironmentSection sec in m_sections)
        {
            Transform marker = null;
            int       iMarkerIdx = 0;

            do
            {
                // A section's markers are named from its own name, such as "section_01_marker_01",
                // and are looked up under the environment's parent, so the environment needs a
                // parent; reading stops at the first missing marker number.
                string markerName = sec.section.name + string.Format(SECTIONMARKER_NAME, iMarkerIdx + 1);

                marker = m_environment.transform.parent.FindChild(markerName);

                if (marker != null)
                {
                    sec.centerPositions.Add(marker.position);
                }

                iMarkerIdx++;
            } while (marker != null);
        }

        return true;
    }

    /// <summary>
    /// Each section's distance is the smallest distance from the player to any of its points
    /// (bounds centre first, then markers) and is stored in currentDistance. Ties keep the lower
    /// index, and 0 is returned when no section beats the start value.
    /// </summary>
    int GetClosestSectionIndex()     
    {
        // find which section is the closest one
        float       minDist     = 100000000;
        int         minIdx      = 0;

        for (int i = 0; i < m_sections.Count; i++)
        {
            m_sections[i].currentDistance = 9999999;

            foreach (Vector3 pos in m_sections[i].centerPositions)
            {
                m_sections[i].currentDistance = Mathf.Min(Vector3.Distance(m_refObject.transform.position, pos), m_sections[i].currentDistance);
            }

            if (m_sections[i].currentDistance < minDist)
            {
                minDist = m_sections[i].currentDistance;
                minIdx = i;
            }
        }

        return minIdx;
    }
    #endregion
}
