/*
 * Drives one HUD bonus text through a hide, slide-in, show and fade cycle. Setting State runs the
 * matching Init method before the new state is stored, and Update then runs the per-frame method
 * for the current state. Each state advances itself: SlidingIn moves to Active once its timer
 * completes, and Fade returns to None. Callers start a cycle with State = SlidingIn and end it
 * with State = Fade or ForceClear. All instances share one static hidden-position distance based
 * on the widest text seen so far. When QUALITY_SPECS reports no sliding effect, every change is an
 * instant show or hide.
 */
using UnityEngine;

public class ComboSlider
{
    /// <summary>
    /// qty is the count of real sides, not a side. GetNonePosition treats it like Left.
    /// </summary>
    public enum eSide
    {
        Left = 0,
        Right,
        qty,
    }

    /// <summary>
    /// qty is the count of real states. The State setter and Update ignore it.
    /// </summary>
    public enum eState
    {
        None = 0,
        SlidingIn,
        Active,
        Fade,
        qty,
    }
    
    const float c_leftOffsetMult = 2f;
    const float c_slideInTime = 0.2f;
    const float c_fadeTime = 0.2f;
    
    eState                          m_state = eState.None;
    eSide                           m_side = eSide.Left;
    SpriteText                      m_text = null;
    RRTextController                m_rrtext = null;
    Vector3                         m_initPosition = Vector3.zero;
    Vector3                         m_forcedOffset = Vector3.zero;
    /// <summary>
    /// Shared by every instance. It holds the largest TotalWidth of any text passed to a
    /// constructor, so all sliders hide the same distance off their rest positions.
    /// </summary>
    static float                    s_maxWidth = 0;
    float                           m_timeCnt;
    bool                            m_canSlide = true;
    public float                    LastActiveInit;
    public float                    LastActiveTime;
    
    /// <summary>
    /// CONST.WIDTH_RATIO as it was at construction. Later x positions are scaled by the current
    /// ratio divided by this one.
    /// </summary>
    float                           m_initRatio = 1f;
            
    /// <summary>
    /// Stores the text's current world position as its rest position, so the text must already be
    /// placed there when the constructor runs.
    /// </summary>
    public ComboSlider( SpriteText text, eSide side, bool canSlide )
    {
        m_text = text;
        m_side = side;
        m_canSlide = canSlide;
        m_initPosition = m_text.transform.position;
        m_initRatio = CONST.WIDTH_RATIO;
        s_maxWidth = Mathf.Max( s_maxWidth, m_text.TotalWidth );
        
        m_rrtext = text.gameObject.GetComponent<RRTextController>();
    }
    
    ~ComboSlider()
    {
        
    }
    
    /// <summary>
    /// Write-only. The new offset is used only the next time a position is computed on entering
    /// None, during a slide, or on entering Active. It does not move the text straight away.
    /// </summary>
    public Vector3 ForcedOffset
    {
        set 
        {
           m_forcedOffset = value;
        }
    }
    
    /// <summary>
    /// The Init method runs before m_state is updated, so InitSlidingIn and InitFade can compare
    /// against the previous state. Setting the same state again runs its Init method again.
    /// </summary>
    public eState State
    {
        get
        {
            return m_state;
        }
        set
        {
            switch( value )
            {
            case eState.None:
                InitNone();
                break;
            case eState.SlidingIn:
                InitSlidingIn();
                break;
            case eState.Active:
                InitActive();
                break;
            case eState.Fade:
                InitFade();
                break;
            }
            m_state = value;
        }
    }
    
    /// <summary>
    /// From SlidingIn it passes through Active first, so the text snaps to its rest position and
    /// InitFade does not log its warning. None and Fade are left unchanged.
    /// </summary>
    public void ForceClear()
    {
        switch( m_state )
        {
        case eState.Active:
            State = eState.Fade;
            break;
        case eState.SlidingIn:
            State = eState.Active;
            State = eState.Fade;
            break;
        }
    }
    
    public void Update()
    {
        // Skipping frames while paused also keeps the slide and fade timers from dividing by a
        // zero timeScale.
        if( Time.timeScale == 0f )
        {
            return;
        }
        switch( m_state )
        {
        case eState.None:
            UpdateNone();
            break;
        case eState.SlidingIn:
            UpdateSlidingIn();
            break;
        case eState.Active:
            UpdateActive();
            break;
        case eState.Fade:
            UpdateFade();
            break;
        }
    }
    
    void OnScreenResize()
    {
        UpdateNone();
    }
    
    /// <summary>
    /// Puts the hidden position at twice s_maxWidth beyond the rest position on the chosen side.
    /// For example, with s_maxWidth 100 a Left slider hides 200 units to the left, plus the forced
    /// offset.
    /// </summary>
    Vector3 GetNonePosition()
    {
        switch( m_side )
        {
        case eSide.Left:
            return m_initPosition - new Vector3( s_maxWidth * c_leftOffsetMult, 0f, 0f ) + m_forcedOffset;
        case eSide.Right:
            return m_initPosition + new Vector3( s_maxWidth * c_leftOffsetMult, 0f, 0f ) + m_forcedOffset;
        }
        
        return m_initPosition - new Vector3( s_maxWidth * c_leftOffsetMult, 0f, 0f ) + m_forcedOffset;
    }
    
    void InitNone()
    {
        // Only the sliding path moves the text off-screen and resets its color to white, which
        // undoes the zero alpha left by a finished fade. In both paths the object is deactivated.
        if( QUALITY_SPECS.HasHUDBonusSlidingEffect() )
        {
            if( m_canSlide )
            {
                m_text.transform.position = GetNonePosition();
                RepositionAlignAfterLabel();
            }
            SetColor( Color.white );
        }
        else
        {
            m_text.transform.position = m_initPosition + m_forcedOffset;
        }
        
        m_text.gameObject.SetActive( false );
    }
    
    void UpdateNone()
    {
        
    }
    
    void InitSlidingIn()
    {
        if( m_state != eState.None )
        {
            Debug.LogWarning( "How can it slide without being none?" );
        }
        // Resets the timer that UpdateSlidingIn adds to.
        m_timeCnt = 0f;
    }
    
    void UpdateSlidingIn()
    {
        if( QUALITY_SPECS.HasHUDBonusSlidingEffect() )
        {
            // m_timeCnt adds up scaled time, and the limit is scaled by the same timeScale, so the
            // slide takes about 0.2 real seconds. For example, at timeScale 0.5 it ends at 0.1
            // scaled seconds.
            m_timeCnt += Time.deltaTime;
            float progress = m_timeCnt / ( c_slideInTime * Time.timeScale );
            
            if( progress >= 1f )
            {
                State = eState.Active;
            }
            else if( m_canSlide )
            {
                // The hidden position already includes m_forcedOffset, so the (1 - progress) and
                // progress shares add up to the full offset at every step. Only the base point
                // moves from hidden to rest.
                m_text.transform.position = ( ( 1f - progress ) * GetNonePosition() )
                                            + ( m_initPosition * progress )
                                            + ( m_forcedOffset * progress );
                                            
                // Scales x by how much WIDTH_RATIO has changed since construction. With an initial
                // ratio of 1 and a current ratio of 1.5, x is multiplied by 1.5.
                m_text.transform.position = new Vector3( m_text.transform.position.x * ( CONST.WIDTH_RATIO / m_initRatio ), m_text.transform.position.y, m_text.transform.position.z );
                
            }
            else
            {
                RepositionAlignAfterLabel();    
            }
            
            // This runs after the position is set, so the first visible frame already shows the
            // text in place. It also runs on the frame that switches to Active.
            m_text.gameObject.SetActive( true );
        }
        else
        {
            State = eState.Active;
        }
    }

    /// <summary>
    /// Does nothing if the text has no AlignAfterLabel component.
    /// </summary>
    void RepositionAlignAfterLabel()
    {
        if( m_text.GetComponent<AlignAfterLabel>() )
        {
            m_text.GetComponent<AlignAfterLabel>().Reposition();
        }
    }
    
    /// <summary>
    /// On the sliding path, enters from the last step of the slide and snaps to the exact rest
    /// position, because the slide stops before progress reaches 1. On the plain path, only shows
    /// the object.
    /// </summary>
    void InitActive()
    {   
        if( QUALITY_SPECS.HasHUDBonusSlidingEffect() )
        {
            SetColor( Color.white );
            if( m_canSlide )
            {
                m_text.transform.position = m_initPosition + m_forcedOffset;
                m_text.transform.position = new Vector3( m_text.transform.position.x * ( CONST.WIDTH_RATIO / m_initRatio ), m_text.transform.position.y, m_text.transform.position.z );
            }
        }
        else
        {
            m_text.gameObject.SetActive( true );
        }
        
    }
    
    void UpdateActive()
    {
        // A text that does not slide is placed by AlignAfterLabel instead, so it is repositioned
        // every frame while shown.
        if( !m_canSlide )
        {
            RepositionAlignAfterLabel();    
        }
    }
    
    void InitFade()
    {
        if( m_state != eState.Active )
        {
            Debug.LogWarning( "How can it fade without being active?" );
        }
        if( !m_canSlide )
        {
            RepositionAlignAfterLabel();    
        }
        m_timeCnt = 0f;
    }
    
    void UpdateFade()
    {
        if( QUALITY_SPECS.HasHUDBonusSlidingEffect() )
        {
            m_timeCnt += Time.deltaTime;
            // Alpha falls in a straight line from 1 to 0. At 0.1 scaled seconds and timeScale 1,
            // progress is 0.5 and alpha is 0.5.
            float progress = m_timeCnt / ( c_fadeTime * Time.timeScale );
            
            if( progress >= 1f )
            {
                SetColor( new Color( 1f, 1f, 1f, 0f ) );
                // Entering None hides the object. On the sliding path it also puts the color back
                // to white for the next cycle.
                State = eState.None;
            }
            else
            {
                SetColor( new Color( 1f, 1f, 1f, 1f - progress ) );
            }
        }
        else
        {
            m_text.gameObject.SetActive( false );
            State = eState.None;
        }
    }
    
    void SetColor( Color color )
    {
        // Sets the color on the renderer's shared material, so it applies to every object that
        // uses that material. A linked RRTextController gets the same color.
        m_text.GetComponent<Renderer>().sharedMaterial.SetColor( "_Color", color );
        if( m_rrtext != null )
        {
            m_rrtext.SetColor( color );
        }
    }
}
