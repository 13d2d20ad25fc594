/*
 * Keeps a circular minimap in step with the player's car. Start builds the hierarchy once: it
 * loads the track image into the mask material, creates pivot roots at the container's center and
 * reparents the map and both markers under them. LateUpdate then works only every few frames,
 * picks up the player and opponent transforms once they exist, and calls UpdateMap before
 * UpdateOpponent, which uses the scale UpdateMap has just set. The two locator objects bound the
 * world area the texture covers; without both, the map only zooms and rotates.
 */
using UnityEngine;

public class maskMapController : MonoBehaviour
{
	private const float c_minCarSpeed = 0.0f;
	private const float c_maxCarSpeed = 100.0f;
	/// <summary>
	/// LateUpdate works on every m_frameSkip-th call, so with 3 it runs on calls 3, 6, 9; a value
	/// of 0 or 1 means every frame.
	/// </summary>
	private int m_frameSkip;
	private int m_curFrameSkip;

	private UIButton   m_miniMap;
	private UIButton   m_mapContainer;
	private GameObject m_mapRoot;

	private GameObject m_positionMarker;
	private GameObject m_positionRoot;

	private UIButton                   m_opponentBtn;
	private GameObject                 m_opponentMarker;
	private GameObject                 m_opponentRoot;
	private Vector3                    m_opponentInitPos = Vector3.zero;
	/// <summary>
	/// After Start this holds a squared distance, compared against sqrMagnitude in UpdateOpponent.
	/// </summary>
	private float                      m_opponentMaxOffset = 2;

	private Transform m_locatorNW;
	private Transform m_locatorSE;
	private float     m_mapWidth;
	private float     m_mapHeight;

	/// <summary>
	/// Zoom range: the texture tiling is the reciprocal of a value in this range, so 8 shows an
	/// eighth of the map and 3 a third.
	/// </summary>
	private float m_minMapScale = 3f;
	private float m_maxMapScale = 8f;
	private float m_mapScale = 3f;

	public float MAGIC = 1100f;

	private carBase    m_car = null;
	private Transform  m_carTransform = null;
	
	//opponent state	
	private Transform  m_opponentTransform = null;

	void Start()
	{
		GameObject minimap = gameObject.transform.Find( "HUD_MINIMAP" ).gameObject;
		
		if (minimap == null)
		{
			Debug.LogError("Cannot find minimap in scene!");
			return;
		}

		m_frameSkip = QUALITY_SPECS.GetCurrentMaskMapFrameSkip();
		m_curFrameSkip = 0;

		// minimap
		m_miniMap              = minimap.transform.Find( "MM_MASK" ).GetComponent<UIButton>();
		m_miniMap.controlIsEnabled = false;
		m_miniMap.useNormalizedUVs2 = true;
		m_miniMap.UpdateUVs();

		string minimapPathFull = string.Empty;
		if (QUALITY_SPECS.HasMaskMapFullSize())
		{
			// The {0:00} format pads the track number to two digits, so track 7 loads
			// "...TRACK07".
			minimapPathFull = string.Format( "_SHARED/Textures/MiniMaps/HUD_MINIMAP_TRACK{0:00}", TRACKS.GetCurrentNumberInTrackName() );
		}
		else
		{
			minimapPathFull = string.Format( "_SHARED/Textures/MiniMaps_halfsize/HUD_MINIMAP_TRACK{0:00}", TRACKS.GetCurrentNumberInTrackName() );
		}

		// Track 13 narrows the range to 1..3, so it shows between a third and all of its map.
		if ( TRACKS.GetCurrentNumberInTrackName() == 13)
		{
			m_minMapScale = 1f;
			m_maxMapScale = 3f;
		}

		Texture minimapFullTexture = Resources.Load( minimapPathFull, typeof(Texture) ) as Texture;

		// The image goes into _MapTex, while UpdateMap sets the scale and offset of _MainTex on
		// the same material.
		m_miniMap.GetComponent<Renderer>().material.SetTexture( "_MapTex", minimapFullTexture );

		//position
		m_mapContainer = minimap.transform.Find( "MM_CONTAINER" ).GetComponent<UIButton>();

		// A root at the container's center, so rotating it turns the map about the middle of the
		// circle.
		m_mapRoot                   = new GameObject( "MM_MASK_ROOT" );
		m_mapRoot.transform.parent   = minimap.transform;
		m_mapRoot.transform.localPosition = m_mapContainer.GetCenterPoint();

		m_miniMap.anchor = SpriteRoot.ANCHOR_METHOD.MIDDLE_CENTER;
		m_miniMap.transform.parent       = m_mapRoot.transform;
		m_miniMap.transform.localPosition = new Vector3( 0, 0, -1 );

		m_miniMap.CalcSize();

		//player position
		m_positionMarker = minimap.transform.Find( "MM_PLAYER" ).gameObject;

		// create a root based on the same center as the minimap
		m_positionRoot                   = new GameObject( "MM_POSITION_ROOT" );
		m_positionRoot.transform.parent   = minimap.transform;
		m_positionRoot.transform.localPosition = m_positionMarker.GetComponent<UIButton>().GetCenterPoint();

		// then reparent the marker over it
		m_positionMarker.transform.parent       = m_positionRoot.transform;
		
		// Moving the root after reparenting carries the marker with it to the container center,
		// turned by a fixed 90 degrees.
		m_positionRoot.transform.localPosition = m_mapContainer.GetCenterPoint();
		m_positionRoot.transform.eulerAngles = new Vector3(0.0f, 0.0f, 90.0f);
		
		
		//opponent position
		m_opponentMarker = minimap.transform.Find( "MM_OPPONENT" ).gameObject;
		m_opponentBtn = m_opponentMarker.GetComponent<UIButton>();

		// create a root based on the same center as the minimap
		m_opponentRoot                   = new GameObject( "MM_OPPONENT_ROOT" );
		m_opponentRoot.transform.parent   = minimap.transform;
		m_opponentRoot.transform.localPosition = m_opponentBtn.GetCenterPoint();

		// then reparent the marker over it
		m_opponentMarker.transform.parent = m_opponentRoot.transform;

		m_opponentRoot.transform.localPosition = m_mapContainer.GetCenterPoint();
		m_opponentRoot.transform.eulerAngles = new Vector3(0.0f, 0.0f, 90.0f);

		// Under the map root, the opponent marker turns with the map; its start position is then
		// stored in that root's space.
		m_opponentRoot.transform.parent = m_mapRoot.transform;
		m_opponentInitPos = m_opponentRoot.transform.localPosition;
		m_opponentMaxOffset = m_mapContainer.width/2;
		// Square of three quarters of the half width times the half width: a width of 200 gives
		// 100 * 75 = 7500.
		m_opponentMaxOffset *= m_opponentMaxOffset * 0.75f;
		 
		m_opponentBtn.CalcSize();

		// Both markers stay hidden until LateUpdate finds the matching car.
		m_positionMarker.SetActive(false);
		m_opponentMarker.SetActive(false);

		GameObject temp = GameObject.Find( "locator_nw");
		if( temp ) m_locatorNW = temp.transform;
		 
		temp = GameObject.Find( "locator_se");
		if( temp ) m_locatorSE = temp.transform;

		if( m_locatorNW != null && m_locatorSE != null )
		{
			m_mapWidth  = Mathf.Abs( m_locatorSE.position.x - m_locatorNW.position.x );
			m_mapHeight = Mathf.Abs( m_locatorSE.position.z - m_locatorNW.position.z );
		}
		
		//remove the material collider
		Destroy( m_miniMap.GetComponent<Collider>() );
	}

	void LateUpdate()
	{
		//skip some frames
		if( ++m_curFrameSkip < m_frameSkip )
			return;

		m_curFrameSkip = 0;
		
		// The player car is looked up each pass until GameController returns one, then kept.
		if( !m_carTransform && GameController.GetInstance() && GameController.GetInstance().GetPlayer() )
		{
			m_car = GameController.GetInstance().GetPlayer();
			m_carTransform = m_car.transform;

			m_positionMarker.SetActive(true);
		}

		if( !m_carTransform )
			return;

		UpdateMap();
		
		//Monitor opponent status
		if(GameManager.Instance.IsPlaymodeWithOpponent()) {
			// An AI car is taken before a remote car.
			if(!m_opponentTransform && GameController.GetInstance()) {
				if(GameController.GetInstance().GetAI()) {
					m_opponentTransform = GameController.GetInstance().GetAI().transform;
				} else if(GameController.GetInstance().GetRemoteCar()) {
					m_opponentTransform = GameController.GetInstance().GetRemoteCar().transform;
				}
				m_opponentMarker.SetActive(m_opponentTransform != null);
			}
			
			if(m_opponentTransform)
				UpdateOpponent();
		} else {
			if(m_opponentMarker.activeInHierarchy) {
				m_opponentMarker.SetActive(false);
			}
		}

	}

	private void UpdateMap() 
	{
		// Speed maps to 0..1 over 0..100, then blends the zoom: at 50 it gives 0.5*3 + 0.5*8 =
		// 5.5, so the tiling is 1/5.5, about 0.18; at rest it is 1/8.
		float fact = Mathf.Clamp01((m_car.GetComponent<Rigidbody> ().velocity.magnitude - c_minCarSpeed) / (c_maxCarSpeed - c_minCarSpeed));
		m_mapScale = fact * m_minMapScale + (1 - fact) * m_maxMapScale;
		m_mapScale = 1.0f / m_mapScale;
		m_miniMap.GetComponent<Renderer>().material.SetTextureScale( "_MainTex",new Vector2( m_mapScale, m_mapScale ) );

		float carAngle = m_carTransform.eulerAngles.y;
		// The map root's z rotation follows the car's yaw, so the map turns with the heading.
		m_mapRoot.transform.localEulerAngles = new Vector3(0.0f, 0.0f, carAngle);
		
		m_miniMap.CalcSize();

		//update texture offset
		if( m_locatorNW != null && m_locatorSE != null )
		{
			// Distance from the NW locator, then divided by the map size and shifted by 0.5 to run
			// from -0.5 to 0.5.
			var curPosX = Mathf.Abs( m_carTransform.position.x - m_locatorNW.position.x );
			var curPosY = Mathf.Abs( m_carTransform.position.z - m_locatorNW.position.z );

			m_mapWidth  = Mathf.Abs( m_locatorSE.position.x - m_locatorNW.position.x );
			m_mapHeight = Mathf.Abs( m_locatorSE.position.z - m_locatorNW.position.z );

			curPosX /= m_mapWidth;
			curPosY /= m_mapHeight;

			curPosX -= 0.5f;
			curPosY -= 0.5f;

			var vNewOff = new Vector2( 0, 0 );

			// (1 - scale) / 2 centers the visible window: with scale 0.125 it starts at 0.4375,
			// which is the offset when the car is at the map's middle.
			vNewOff.x = (1-m_mapScale) / 2;
			vNewOff.y = (1-m_mapScale) / 2;

			vNewOff.x += curPosX;
			// y is subtracted, so distance along z moves the window the other way from x.
			vNewOff.y -= curPosY;

			m_miniMap.GetComponent<Renderer>().material.SetTextureOffset( "_MainTex", vNewOff );
		}
	}
	
	private void UpdateOpponent() {
		Vector3 diffPos = m_opponentTransform.position - m_carTransform.position;
		// Dividing by the current map scale makes the marker's distance follow the zoom.
		diffPos /= MAGIC * m_mapScale * CONST.DELTA_RATIO;

		// Comparing squared values skips a square root; the marker hides once the opponent is out
		// of range.
		m_opponentRoot.SetActive(diffPos.sqrMagnitude < m_opponentMaxOffset);
		if(m_opponentRoot.activeInHierarchy) {
			// World z becomes the marker's y, scaled by CONST.WIDTH_RATIO; 0.25 is a fixed depth.
			m_opponentRoot.transform.localPosition = m_opponentInitPos + new Vector3(diffPos.x, diffPos.z * CONST.WIDTH_RATIO, 0.25f);

			float opponentAngle = m_opponentTransform.eulerAngles.y;
			// The marker angle is 90 degrees minus the opponent's yaw.
			m_opponentRoot.transform.localEulerAngles = new Vector3(0.0f, 0.0f, - opponentAngle + 90.0f);
			m_opponentBtn.CalcSize();
		}
	}
}
