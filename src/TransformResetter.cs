/*
 * Records the object's local rotation and position at Start and restores them in ResetTransform,
 * putting any attached Rigidbody to sleep on reset and whenever the component is enabled.
 */
using UnityEngine;

public class TransformResetter : MonoBehaviour {

    private Quaternion m_initRot;
    private Vector3 m_initPos;

    private void Start() {
        m_initRot = gameObject.transform.localRotation;
        m_initPos = gameObject.transform.localPosition;
    }

    private void OnEnable() {
        if (gameObject.GetComponent<Rigidbody>() != null) {
            gameObject.GetComponent<Rigidbody>().Sleep();
        }
    }

    public void ResetTransform() {
        gameObject.transform.localRotation = m_initRot;
        gameObject.transform.localPosition = m_initPos;
        Rigidbody body = gameObject.GetComponent<Rigidbody>();
        if (body != null) {
            body.Sleep();
        }
    }
}
