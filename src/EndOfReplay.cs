/*
 * Ends a replay when any key is pressed or Skip is called. It may start recording when the
 * component starts.
 */
using UnityEngine;
using RRPlugin;

public class EndOfReplay : MonoBehaviour
{
    public GameObject               targetListener = null;
    public string                   targetMessage = string.Empty;
    bool                            m_hasSkipped = false;
    
    protected void Start()
    {
        // Recording starts only when QUALITY_SPECS.HasKamcord() holds and the recorder is both
        // supported and enabled. The replay time multiplier is then set to 1.
        if( QUALITY_SPECS.HasKamcord() )
        {
            if( RRPlugins.GetInstance().Recorder.IsSupported() && RRPlugins.GetInstance().Recorder.Enabled )
            {
                SESSION.KAMCORD_BEGIN_TIME = Time.time;
                RRPlugins.GetInstance().Recorder.StartRecording();
                GameController.GetInstance().SetReplayTimeMult( 1f );
            }
        }
    }
      
    protected void Update()
    {
        if( Input.anyKey || RRInput.Instance.AnyKey() )
        {
            Skip();
        }
    }
     
    /// <summary>
    /// m_hasSkipped makes this run once. Destroy only takes effect at the end of the frame, so
    /// without the flag a second call in the same frame could send the request and message twice.
    /// </summary>
    public void Skip()
    {
        if( m_hasSkipped )
        {
            return;
        }
        
        m_hasSkipped = true;
            
        // In multiplayer the game controller is told the replay is done before the local listener
        // is notified.
        if ( GameManager.Instance.PlayMode == ePlayMode.playmode_multiplayer )
        {
            GameController.GetInstance().SendReplayDoneRequest();
        }
        
        if( targetListener )
        {
            targetListener.SendMessage( targetMessage );
        }
        
        Destroy( this );
    }
}
