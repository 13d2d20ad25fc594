// Stands in for the device's mail composer: there is none, so every share fails.
using System;
using UnityEngine;

namespace RRPlugin
{
    public class RRMail
    {
        public static event Action OnEmailSharedSucceededEvent;
        public static event Action<string> OnEmailSharedFailedEvent;

        public void SharePost(string aSubject, string aBody)
        {
            RefuseShare();
        }

        public void ShareImagePost(string aSubject, string aBody, string aImagePath, string aRecipient)
        {
            RefuseShare();
        }

        private void RefuseShare()
        {
            Debug.Log("RRMail: no mail composer");
            if (OnEmailSharedFailedEvent != null)
            {
                OnEmailSharedFailedEvent("Mail is not available");
            }
        }
    }
}
