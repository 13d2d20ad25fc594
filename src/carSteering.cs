/*
 * Base steering model that stores a horizontal value set through SetSteering and read through
 * SteerValue, with an empty Update for subclasses to override. It also provides an epsilon float
 * comparison and an exponential low-pass filter for accelerometer vectors.
 */
using UnityEngine;
using Time = UnityEngine.Time;

public class carSteering {

    protected static float ACCELEROMRTER_DEAD_ZONE = 0.05f;
    protected carBase m_playerRef;

    protected float m_horizontal;

    protected static float AccelerometerUpdateInterval = 1.0f / 60.0f;
    protected static float LowPassKernelWidthInSeconds = 1.0f;
    /// <summary>
    /// With a 1/60 s interval and a 1 s kernel, each filter call moves lowPassValue about 1/60 of
    /// the way toward the new sample.
    /// </summary>
    private float LowPassFilterFactor = AccelerometerUpdateInterval / LowPassKernelWidthInSeconds;
    private Vector3 lowPassValue = Vector3.zero;

    public carSteering()
    {

    }

    public virtual void SetSteering(float value)
    {
        m_horizontal = value;
    }

    public virtual float SteerValue
    {
        get
        {
            return m_horizontal;
        }
    }

    public virtual void Update()
    {

    }

    protected bool isEqual(float a , float b)
    {
        if (a >= (b - Mathf.Epsilon) && a <= (b + Mathf.Epsilon))
            return true;

        return false;
    }


    protected Vector3 LowPassFilterAccelerometer(Vector3 acceleration) {
        lowPassValue = Vector3.Lerp(lowPassValue, acceleration, LowPassFilterFactor);
        return lowPassValue;
    }
}
