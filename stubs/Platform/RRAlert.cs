// Stands in for the device's native alert box: the alert is logged.
using UnityEngine;

namespace RRPlugin
{
    public class RRAlert
    {
        public void showAlertWithTitleMessageAndButton(string aTitle, string aMessage, string aButton)
        {
            Debug.Log("RRAlert: " + aTitle + ": " + aMessage + " [" + aButton + "]");
        }
    }
}
