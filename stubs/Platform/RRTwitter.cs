// Stands in for Twitter: sign-in is refused and so are posts.
using System;
using UnityEngine;

namespace RRPlugin
{
    public class RRTwitter
    {
        public static event Action<string> OnLoginSucceededEvent;
        public static event Action<string> OnLoginFailedEvent;
        public static event Action<object> OnRequestDidFinishEvent;
        public static event Action<string> OnRequestDidFailEvent;

        public void Init(string aConsumerKey, string aConsumerSecret)
        {
            Debug.Log("RRTwitter: init");
        }

        public bool IsLoggedIn()
        {
            return false;
        }

        public void Login()
        {
            Debug.Log("RRTwitter: sign-in refused");
            if (OnLoginFailedEvent != null)
            {
                OnLoginFailedEvent("Twitter is not available");
            }
        }

        public void Logout()
        {
        }

        public void PostStatusUpdate(string aStatus)
        {
            RefusePost();
        }

        public void PerformImagePostRequest(string aStatus, string aImagePath)
        {
            RefusePost();
        }

        private void RefusePost()
        {
            Debug.Log("RRTwitter: post refused");
            if (OnRequestDidFailEvent != null)
            {
                OnRequestDidFailEvent("Twitter is not available");
            }
        }
    }
}
