/*
 * Pairs a snapShot with a timestamp and exposes its position and rotation. Instances come only
 * from the two factory methods.
 */
using UnityEngine;

public class NetworkTransform
{
    private NetworkTransform()
    {
    }

    public snapShot SnapShot { get; set; }

    public double TimeStamp { get; set; }

    /// <summary>
    /// Reads the current SnapShot on each access, so replacing SnapShot changes the result.
    /// </summary>
    public Vector3 Position
    {
        get { return SnapShot.pos(); }
    }

    public Quaternion Rotation
    {
        get { return SnapShot.rot(); }
    }

    public static NetworkTransform FromSnapShot(snapShot snap, double timeStamp)
    {
        return new NetworkTransform { SnapShot = snap, TimeStamp = timeStamp };
    }

    /// <summary>
    /// Builds a fresh snapShot and fills it from the JSON text through DeserializedJSON before
    /// storing it.
    /// </summary>
    public static NetworkTransform FromJSONString(string json, double timeStamp)
    {
        NetworkTransform ret = new NetworkTransform();
        snapShot snap = new snapShot();
        snap.DeserializedJSON( json );
        ret.SnapShot = snap;
        ret.TimeStamp = timeStamp;
        return ret;
    }
}
