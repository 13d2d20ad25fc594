// Stands in for the device's busy indicator: shown and hidden in the log only.
using UnityEngine;

namespace RRPlugin
{
    public class RRActivityView
    {
        public void SetActivityViewEnabled(bool aEnabled, float aTimeout = 0f)
        {
            Debug.Log("RRActivityView: " + (aEnabled ? "shown for at most " + aTimeout + " s" : "hidden"));
        }
    }
}
