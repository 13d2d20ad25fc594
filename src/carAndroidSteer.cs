/*
 * Produces an Android steering value each Update from one of three sources. On detected TV
 * devices, the first controller axis is used directly. Otherwise an active controller supplies
 * that axis, or the two action keys give full left or right steering. Without a controller,
 * sideways tilt drives the car, read from gyroscope gravity while the gyroscope works. Once
 * gravity reads zero or stops changing, the accelerometer is used for good.
 */
using System;
using UnityEngine;
using RRPlugin;
using Time = UnityEngine.Time;



public class carAndroidSteer : carSteering {
	
    private bool	  m_GryoEneable		= false;
    private Vector3   m_lastGyroValue   = Vector3.zero;
	private bool 	  isTV				= false;

    public carAndroidSteer(carBase carRef) {
        m_playerRef = carRef;
        m_GryoEneable = SystemInfo.supportsGyroscope;
        // Tries to switch the gyroscope on and keeps using the accelerometer if it stays disabled.
        if(m_GryoEneable && !Input.gyro.enabled) {
            Input.gyro.enabled = true;
            if (!Input.gyro.enabled)
                m_GryoEneable = false;
        }
		isTV = RREtcetera.IsAmazonFireTV() || RREtcetera.IsGoogleTV();
    }

    public override void SetSteering(float value)
    {
        base.SetSteering(value);
    }

    public override float SteerValue
    {
        get
        {
            return m_horizontal;
        }
    }

    public override void Update() {
		if (isTV)
        {
            SetSteering(RRInput.Instance.GetAxis(RRInput.eAxis.Axis0));
        }
        else
        {       
            m_horizontal			= 0f;
            if (RRInput.AnyActiveController())
            {
                if (Math.Abs(RRInput.Instance.GetAxis(RRInput.eAxis.Axis0)) > 0)
                    SetSteering(RRInput.Instance.GetAxis(RRInput.eAxis.Axis0));
                else if (RRInput.Instance.GetKey(RRInput.eKey.Action5))
                    SetSteering(-1);
                else if (RRInput.Instance.GetKey(RRInput.eKey.Action6))
                    SetSteering(1);
                else
                    SetSteering(0);
            }
            else
            {
                m_horizontal = 0f;
                Vector3 acceleration = getAcceleration();
                // Tilt inside the dead zone gives zero steering; otherwise x is scaled, so 0.3
                // becomes 0.3 times TILT_FACTOR.
                if(Mathf.Abs(acceleration.x) > ACCELEROMRTER_DEAD_ZONE) {
                    m_horizontal            += acceleration.x;
                    m_horizontal            *= CONST.TILT_FACTOR;
                }
            }
        }
    }

    private Vector3 getAcceleration() {
        Vector3 result = Input.acceleration;

        if(m_GryoEneable && SystemInfo.supportsGyroscope) {
            result = Input.gyro.gravity;
            Vector3 diff = result-m_lastGyroValue;
            // A zero reading, or one identical to the previous read, is taken as a stuck sensor,
            // and later reads use the accelerometer.
            if(result.sqrMagnitude <= 0 || diff.sqrMagnitude <= 0) {
                Debug.Log(" Falling back to accelerometer! ");
                m_GryoEneable = false;
            }
            m_lastGyroValue = result;
        }
        return result;
    }
}
