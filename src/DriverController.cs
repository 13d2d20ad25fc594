/*
 * Turns a steering-wheel child around its right axis each frame to follow the steering value of
 * the carBase two levels up.
 */
using UnityEngine;

public class DriverController : MonoBehaviour
{
	carBase		    m_car		        = null;
	Transform	    m_steerTransform    = null;
    Quaternion      m_initRotation      = Quaternion.identity;

	public void Start()
	{
		// Needs the component to sit exactly two levels below the car and to have a child named
		// steeringwheel_rotation. Otherwise the component removes itself.
		m_car = transform.parent.parent.GetComponent<carBase>();
        GameObject steer = GameUtil.FindChildByName( this.gameObject, "steeringwheel_rotation" );
        m_steerTransform = steer != null ? steer.transform : null;
        
		if( m_car == null || m_steerTransform == null )
		{
			Debug.LogError( "Cannot find car or steer." );
			Destroy( this );
            return;
		}
        m_initRotation = m_steerTransform.localRotation;
	}
    
	public void LateUpdate()
	{
        // The rotation is rebuilt from the starting rotation each frame, so turns do not add up
        // over frames.
        m_steerTransform.localRotation = m_initRotation;
        // Steer is clamped to -1..1 and scaled by PI/3, so full lock gives PI/3 and a Steer of 0.5
        // gives PI/6.
        float steer = Mathf.Clamp( m_car.Steer, -1f, 1f ) * ( Mathf.PI / 3f );
        
        m_steerTransform.RotateAround( m_steerTransform.right, -steer );          
    }
}
