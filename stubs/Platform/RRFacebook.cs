// Stands in for Facebook: sign-in is refused, so there is no session and no e-mail to fetch.
using System;
using UnityEngine;

namespace RRPlugin
{
    public class RRFacebook
    {
        public static event Action OnFacebookLoginSuccessfulEvent;
        public static event Action OnFacebookLoginFailedEvent;
        public static event Action<string> OnFacebookRetrieveEmailSuccessfulEvent;

        public bool IsSessionValid()
        {
            return false;
        }

        public void LoginWithReadPermissions(string[] aPermissions)
        {
            Debug.Log("RRFacebook: sign-in refused");
            if (OnFacebookLoginFailedEvent != null)
            {
                OnFacebookLoginFailedEvent();
            }
        }

        public void Logout()
        {
        }

        public void RetrieveFacebookEmail()
        {
            Debug.Log("RRFacebook: no session, no e-mail");
        }
    }
}
